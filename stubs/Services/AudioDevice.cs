// Stand-in for the audio device: keeps what plays (effects, music, looping sounds); makes no sound.
using System.Collections.Generic;
using BrataRen.ALDATIA;

namespace BrataRen.Framework.Services.AudioService;

public class AudioDevice : IProvider
{
    public readonly List<string> effects = new List<string>();
    public readonly List<string> loops = new List<string>();
    public bool musicPlaying, loopsPaused;

    public void Awake() { }
    public void Start() { }
    public void Destroy() { }

    public void PlayEffect(string name) { PlayEffect(name, 1f, 1f, false); }

    public void PlayEffect(string name, float volume, float pitch, bool loop)
    {
        effects.Add(name);
        if (loop) loops.Add(name);
    }

    public void SetMusic(Music value) { }
    public void PlayMusic() { musicPlaying = true; }
    public void PlayMusic(float fade) { musicPlaying = true; }
    public void PauseMusic() { musicPlaying = false; }
    public void PauseLoopingSounds() { loopsPaused = true; }
    public void UnpauseLoopingSounds() { loopsPaused = false; }
}

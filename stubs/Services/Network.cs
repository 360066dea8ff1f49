// Part of the service stand-ins: delivers a server's answer on the next frame, as a network call would.
using System;
using System.Collections;
using BrataRen.Framework.SceneAttach;

namespace BrataRen.Framework.Services;

public static class Network
{
    public static void Later(Action answer) { SceneAttachment.AttachCoroutine(NextFrame(answer)); }

    static IEnumerator NextFrame(Action answer)
    {
        yield return null;
        answer();
    }
}

/*
 * Keeps the current score and a high score stored in the game database under "highscore". Awake
 * must run before GetHighScore returns the stored value.
 */
using UnityEngine;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;

public class ScoreManager:IProvider
{
    private int score;

    private int highscore;

    private string HIGHSCORE_KEY = "highscore";

    #region IGameService

    public void Awake()
    {
        highscore = GameServices.GetDB().GetInt(HIGHSCORE_KEY, 0);

    }

    public void SetScore(int newScore)
    {
        score = newScore;
        ControlHighScore(newScore);
    }

    public int GetHighScore()
    {
        return highscore;
    }

    /// <summary>
    /// Writes unconditionally, so a lower value passed here replaces the stored high score.
    /// </summary>
    public void SetHighScore(int newHighScore)
    {
        highscore = newHighScore;
        GameServices.GetDB().SetInt(HIGHSCORE_KEY, newHighScore, true);
    }

    /// <summary>
    /// Only a strictly higher score is saved. With a high score of 50, a score of 50 changes
    /// nothing and 51 is written.
    /// </summary>
    public void ControlHighScore(int score)
    {
        if (score > highscore)
        {
            SetHighScore(score);
        }
    }

    public void Destroy()
    {
    }

    public void Start()
    {
    }      
    #endregion
}

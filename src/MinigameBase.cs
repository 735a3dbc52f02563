using UnityEngine;

public class MinigameBase : MonoBehaviour
{
    // position of minigame control buttons
    public Vector2 ButtonsPos;      // position in percentage of width and height

    /// <summary>
    /// Static, so one completion flag is shared by every minigame instance.
    /// </summary>
    public static bool _completed;
    public bool _skipped;

    /// <summary>
    /// Start
    /// </summary>
    public virtual void ReloadFromData(int level)
    {

    }

    /// <summary>
    /// Restart
    /// </summary>
    public virtual void RestartMinigame()
    {

    }

    /// <summary>
    /// Skip
    /// </summary>
    public virtual void SkipMinigame()
    {
        _skipped = true;
    }

    /// <summary>
    /// Will send message to parent that minigame is won
    /// </summary>
    public void OnWinMinigame()
    {
        _completed = true;
        if (!_skipped)
        {
            MusicManager.playSound("minigame_completed");
        }
        else
        {
            MusicManager.playSound("minigame_skipped");
        }
        // The parent must handle OnWinMinigame; SendMessage uses its default options here, which
        // require a receiver.
        transform.parent.SendMessage("OnWinMinigame", this);
    }
    
    public virtual void OnClose() 
    {

    }
}

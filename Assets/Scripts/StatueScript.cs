using UnityEngine;

/// <summary>
/// The statue the beam must reach.
/// </summary>
public class StatueScript : MonoBehaviour
{
    // Saves the progress and goes back to the menu.
    public void FinishLevel()
    {
        int level = ApplicationModel.level;
        // The next level is unlocked; progress is never lowered and ends at level 12.
        PlayerPrefs.SetInt("lastUnlockedLevel", Mathf.Max(PlayerPrefs.GetInt("lastUnlockedLevel", 1), Mathf.Min(level + 1, 12)));
        PlayerPrefs.SetInt("lastPlayedLevel", level);
        if (level == 12)
        {
            PlayerPrefs.SetInt("gameCompleted", 1);
        }
        PlayerPrefs.Save();
        ApplicationModel.levelCompleted = true;
        Application.LoadLevel(0);
    }
}

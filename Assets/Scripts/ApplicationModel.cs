using UnityEngine;

/// <summary>
/// What the scenes share: the level being played, whether it was just won, and the scene's sounds.
/// </summary>
public static class ApplicationModel
{
    public static int level;
    public static bool levelCompleted;

    // Plays the n-th AudioSource of the scene's sound object.
    public static void PlaySound(int n)
    {
        GameObject.FindGameObjectWithTag("Sounds").GetComponents<AudioSource>()[n].Play();
    }
}

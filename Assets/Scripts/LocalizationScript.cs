using UnityEngine;

/// <summary>
/// The game's strings, one a line of the Strings data file; line 0 is the first tutorial text.
/// </summary>
public class LocalizationScript : MonoBehaviour
{
    public string[] Current;

    private void Awake()
    {
        Current = Resources.Load<TextAsset>("Strings").text.Split('\n');
    }
}

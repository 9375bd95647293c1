using DG.Tweening;
using UnityEngine;
using VRStandardAssets.Utils;

/// <summary>
/// A hidden object of the menu room, numbered 1 to 6: once found it shows as found.
/// </summary>
public class HiddenObjectScript : MonoBehaviour
{
    public int number;
    public MenuController menuController;

    // Makes it findable: selecting it by gaze records it as found, with its reveal still to play.
    public void ActivateInLevel()
    {
        VRInteractiveItem interactiveItem = GetComponent<VRInteractiveItem>();
        interactiveItem.OnGazeInput += Found;
        interactiveItem.OnClick += Found;
    }

    private void Found()
    {
        PlayerPrefs.SetInt("hiddenobject" + number + "found", 1);
        PlayerPrefs.SetInt("hiddenobject" + number + "animationShouldBePlayed", 1);
        PlayerPrefs.Save();
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        GetComponent<MeshRenderer>().sharedMaterial = menuController.hiddenObjectsActiveMaterial[number];
    }

    // It grows from nothing and ends shown as found.
    public void PlayRevealAnimation()
    {
        Activate();
        transform.localScale = Vector3.zero;
        transform.DOScale(1f, 1f);
    }
}

using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A black panel before the eyes that fades a scene in.
/// </summary>
public class FadePanelScript : MonoBehaviour
{
    public float fadeTime = 1f;

    // From black to clear over fadeTime, then the panel is hidden.
    public void FadeOut()
    {
        StartCoroutine(Fading());
    }

    private IEnumerator Fading()
    {
        Material material = GetComponent<MeshRenderer>().sharedMaterial;
        material.color = Color.black;
        material.DOFade(0f, fadeTime);
        yield return new WaitForSeconds(fadeTime);
        gameObject.SetActive(false);
    }
}

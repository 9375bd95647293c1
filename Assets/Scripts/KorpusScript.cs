/*
 * When enabled, puts the shared material in render queue 10 and assigns it to this mesh.
 */
using DG.Tweening;
using UnityEngine;

public class KorpusScript : MonoBehaviour {

    private MeshRenderer mesh;
    public Material thisMaterial;

    private void OnEnable()
    {
        mesh = GetComponent<MeshRenderer>();
        thisMaterial.renderQueue = 10;
        mesh.sharedMaterial = thisMaterial;
    }
}

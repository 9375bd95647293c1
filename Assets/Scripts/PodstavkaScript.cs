using DG.Tweening;
using UnityEngine;

/// <summary>
/// The visible stand: turns to the z part of the mirror's targets.
/// </summary>
public class PodstavkaScript : MonoBehaviour
{
    private int currentPos = 0;

    // Steps through the targets as GraphicsMirrorScript does: 0 to 1 to 2 and back to 0.
    public void StartRotation()
    {
        GraphicsMirrorScript graphicsMirror = GetComponentInParent<GraphicsMirrorScript>();
        currentPos = (currentPos + 1) % 3;
        transform.DOLocalRotate(new Vector3(0f, 0f, graphicsMirror.targetPosition[currentPos].z), 1f);
    }

    public void RotationToZero()
    {
        transform.DOLocalRotate(Vector3.zero, 1f);
    }
}

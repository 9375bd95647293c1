using DG.Tweening;
using UnityEngine;

/// <summary>
/// The visible mirror: turns to the x part of the mirror's targets and glows while a beam hits it.
/// </summary>
public class RealMirrorScript : MonoBehaviour
{
    public GameObject blesk;
    private int currentPos = 0;

    // Steps through the targets as GraphicsMirrorScript does: 0 to 1 to 2 and back to 0.
    public void StartRotation()
    {
        GraphicsMirrorScript graphicsMirror = GetComponentInParent<GraphicsMirrorScript>();
        currentPos = (currentPos + 1) % 3;
        transform.DOLocalRotate(new Vector3(graphicsMirror.targetPosition[currentPos].x, 0f, 0f), 1f);
    }

    public void RotationToZero()
    {
        transform.DOLocalRotate(Vector3.zero, 1f);
    }

    public void TurnOnBlesk()
    {
        blesk.SetActive(true);
    }

    public void TurnOffBlesk()
    {
        blesk.SetActive(false);
    }
}

using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using VRStandardAssets.Utils;

/// <summary>
/// A block on layer 25 that moves between its two positions when selected by gaze; a beam resting
/// on it follows it between StartMoving and StopMoving.
/// </summary>
public class PileScript : MonoBehaviour
{
    public Vector3 otherPosition;
    public event Action StartMoving;
    public event Action StopMoving;

    private VRInteractiveItem m_InteractiveItem;

    void OnEnable()
    {
        m_InteractiveItem = GetComponent<VRInteractiveItem>();
        m_InteractiveItem.OnGazeInput += Move;
        m_InteractiveItem.OnClick += Move;
    }

    void OnDisable()
    {
        m_InteractiveItem.OnGazeInput -= Move;
        m_InteractiveItem.OnClick -= Move;
    }

    public void Move()
    {
        StartCoroutine(Moving());
    }

    private IEnumerator Moving()
    {
        if (StartMoving != null)
            StartMoving();
        Vector3 position = transform.position;
        transform.DOMove(otherPosition, 1f);
        otherPosition = position;

        yield return new WaitForSeconds(1f);

        if (StopMoving != null)
            StopMoving();
    }
}

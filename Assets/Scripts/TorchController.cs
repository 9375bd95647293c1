using UnityEngine;

/// <summary>
/// A torch that a beam lights.
/// </summary>
public class TorchController : MonoBehaviour
{
    public GameObject fire;

    public void Hit()
    {
        fire.SetActive(true);
    }
}

using UnityEngine;

/// <summary>
/// On a mirror's root: turns the physics stand and, under it, the physics mirror that beams hit.
/// </summary>
public class MirrorScript : MonoBehaviour
{
    public Transform physicsStand, physicsMirror;

    // At once, so a recount on StartMoving already sees the new angle.
    public void ChangePhysicsMirrorRotation(Vector3 standRotation, Vector3 mirrorRotation)
    {
        physicsStand.localEulerAngles = standRotation;
        physicsMirror.localEulerAngles = mirrorRotation;
    }
}

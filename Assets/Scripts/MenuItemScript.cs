using UnityEngine;
using VRStandardAssets.Utils;

/// <summary>
/// A level's button: selecting it by gaze selects the level's tile. Its collider stays off while the
/// level is locked, so the gaze cannot reach it.
/// </summary>
public class MenuItemScript : MonoBehaviour
{
    public BoxCollider box;
    public TileScript tile;

    private VRInteractiveItem m_InteractiveItem;

    void OnEnable()
    {
        m_InteractiveItem = GetComponent<VRInteractiveItem>();
        m_InteractiveItem.OnGazeInput += tile.SelectButtonTile;
        m_InteractiveItem.OnClick += tile.SelectButtonTile;
    }

    void OnDisable()
    {
        m_InteractiveItem.OnGazeInput -= tile.SelectButtonTile;
        m_InteractiveItem.OnClick -= tile.SelectButtonTile;
    }
}

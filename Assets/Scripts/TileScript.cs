using System.Collections;
using UnityEngine;

/// <summary>
/// A level's tile in the menu room: selecting it makes its level the chosen one.
/// </summary>
public class TileScript : MonoBehaviour
{
    public int level;
    public MenuController menuController;

    public void SelectButtonTile()
    {
        menuController.previos.sharedMaterial = menuController.normal;
        menuController.Meshes[level].sharedMaterial = menuController.selected;
        menuController.previos = menuController.Meshes[level];
        ApplicationModel.level = level;
    }

    // After this level was won: a moment later the next level's tile is selected.
    public void MenuRoutinLaunch()
    {
        StartCoroutine(MenuRoutine());
    }

    private IEnumerator MenuRoutine()
    {
        ApplicationModel.levelCompleted = false;
        yield return new WaitForSeconds(1f);
        menuController.TileScripts[Mathf.Min(level + 1, 12)].SelectButtonTile();
    }
}

using UnityEngine;

/// <summary>
/// Runs a level: reads the mirrors' targets from the level table, holds what the laser segments
/// share, and hands the beam from a segment that hits a mirror on to the next segment.
/// </summary>
public class GameController : MonoBehaviour
{
    public int currentLevel;
    // [level, mirror number]: the mirror's three targets, "(x,y,z):(x,y,z):(x,y,z)".
    public string[,] LevelMirrorsPositions = new string[13, 100];

    public GameObject[] lasersParents;
    public LaserLineScript[] laserLineScript;
    public Vector3[] ParentLaserStartPoints, RayDirection, RayLength;
    public GameObject[] mirrors;
    public GraphicsMirrorScript[] raycastedMirror;
    public int currentUsedLasersCount;
    public GameObject blesk;
    public GameObject[] tutorialHints;      // one hint a tutorial step

    private LaserScript[] lasers;

    private void Awake()
    {
        currentLevel = ApplicationModel.level;
        // One line a mirror: "level mirror targets".
        foreach (string line in Resources.Load<TextAsset>("LevelMirrorsPositions").text.Split('\n'))
        {
            string[] cells = line.Trim().Split(' ');
            if (cells.Length == 3)
                LevelMirrorsPositions[int.Parse(cells[0]), int.Parse(cells[1])] = cells[2];
        }

        int count = lasersParents.Length;
        ParentLaserStartPoints = new Vector3[count];
        RayDirection = new Vector3[count];
        RayLength = new Vector3[count];
        mirrors = new GameObject[count];
        raycastedMirror = new GraphicsMirrorScript[count];
        lasers = new LaserScript[count];
        for (int i = 0; i < count; i++)
        {
            int next = i + 1;
            lasers[i] = lasersParents[i].GetComponent<LaserScript>();
            lasers[i].DetectMirror += () => StartNextLaser(next);
        }
    }

    private void Start()
    {
        lasersParents[0].SetActive(true);
        currentUsedLasersCount = 1;
        lasers[0].StartFindLaser();
    }

    // The segment before 'next' hit a mirror: the next one starts at the hit point along the
    // reflection.
    private void StartNextLaser(int next)
    {
        lasersParents[next].transform.position = ParentLaserStartPoints[next];
        lasersParents[next].transform.LookAt(RayDirection[next]);
        lasersParents[next].SetActive(true);
        lasers[next].thisLaserCount = next;
        currentUsedLasersCount = next + 1;
        lasers[next].StartFindLaser();
    }

    // Switches off the segments from 'from' on and the glow of the mirrors that no longer reflect,
    // so that the next FindLaser switches on segment from - 1.
    public void CleanAllLasers(int from)
    {
        for (int i = from; i < lasersParents.Length; i++)
        {
            if (!lasersParents[i].activeSelf) continue;
            lasers[i].UnsubscribeFromNextMirror();
            lasers[i].UnsubscribeFromPreviousMirror();
            lasersParents[i].SetActive(false);
        }
        for (int i = from - 1; i < raycastedMirror.Length; i++)
        {
            if (raycastedMirror[i] != null) raycastedMirror[i].TurnOffMirror();
            raycastedMirror[i] = null;
            mirrors[i] = null;
        }
        currentUsedLasersCount = from - 1;
    }

    public void FirstMirrorRotation()
    {
        ShowHint(0);
    }

    public void SecondMirrorRotation()
    {
        ShowHint(1);
    }

    public void ThirdMirrorRotation()
    {
        ShowHint(2);
    }

    private void ShowHint(int step)
    {
        for (int i = 0; i < tutorialHints.Length; i++)
            tutorialHints[i].SetActive(i == step);
    }
}

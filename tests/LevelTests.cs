/*
 * Tests drive the level scene end to end: each one boots on a new preference file, opens the menu
 * with a given unlocked count, follows the menu's chosen level into the game scene, then selects
 * objects by name and advances engine time through the host. Assertions read state off scene
 * objects: mirror rotations split between stand and mirror parts, tutorial hints, laser segments
 * in lasersParents, torch fire, and saved progress after a win. The assembly attribute turns off
 * parallel runs, so tests sharing static state such as ApplicationModel, PlayerPrefs and the
 * current culture do not interleave.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VRStandardAssets.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh with its own PlayerPrefs file and plays it through the host.
public class LevelTests
{
    /// <summary>
    /// A new GUID per call gives a path nothing has written yet, which is why
    /// InstallIdStaysTheSameAcrossCallsAndRestarts expects a different id after this boot.
    /// </summary>
    internal static void Boot() => Host.Boot(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));

    // From the menu into the level it chooses: the newest unlocked one.
    private static GameController Play(int unlocked)
    {
        // Open sets lastUnlockedLevel before the menu scene opens, so ApplicationModel.level holds
        // the menu's pick, for example 3 when 3 are unlocked.
        MenuTests.Open(unlocked);
        Host.Open(ApplicationModel.level);
        return GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    /// <summary>
    /// The mirror graphics sit below the named object, so the search goes into children;
    /// GetComponentInChildren also checks the object itself.
    /// </summary>
    private static GraphicsMirrorScript Mirror(string name) => GameObject.Find(name).GetComponentInChildren<GraphicsMirrorScript>();
    /// <summary>
    /// A mirror counts as glowing when the blesk object of its RealMirrorScript is active in
    /// itself, whatever its parents' state.
    /// </summary>
    private static bool Glows(string name) => GameObject.Find(name).GetComponentInChildren<RealMirrorScript>().blesk.activeSelf;
    /// <summary>
    /// Local +Z turned into world space, giving the direction a segment points.
    /// </summary>
    private static Vector3 Forward(GameObject segment) => segment.transform.TransformDirection(new Vector3(0f, 0f, 1f));
    /// <summary>
    /// Position 1 is the far end of the segment's line; only its z is compared.
    /// </summary>
    private static float LineEnd(GameController game, int segment) => game.lasersParents[segment].GetComponent<LineRenderer>().GetPosition(1).z;

    [Fact]
    public void MirrorReadsItsNumberAndItsTargetsForTheLevel()
    {
        Play(1);
        GraphicsMirrorScript mirror = Mirror("Mirr33");
        Assert.Equal(33, mirror.mirrornumber);
        Assert.Equal(new[] { new Vector3(0f, 0f, 45f), new Vector3(0f, 0f, 135f), new Vector3(0f, 0f, 90f) }, mirror.targetPosition);
        // Under de-DE the comma is the decimal separator, so this checks that getVector3 still
        // reads "0.5" as one half.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Assert.Equal(new Vector3(0.5f, 0f, 0f), mirror.getVector3("(0.5,0,0)"));
    }

    [Fact]
    public void GazeTurnsTheMirrorThroughItsThreeTargetsSplitIntoStandZAndMirrorX()
    {
        Play(1);
        GraphicsMirrorScript mirror = Mirror("Mirr8");
        MirrorScript physics = GameObject.Find("Mirr8").GetComponent<MirrorScript>();
        int started = 0, stopped = 0;
        mirror.StartMoving += () => started++;
        mirror.StopMoving += () => stopped++;
        // These are the rotations Mirr8 is expected to reach on its first, second and third
        // selection.
        foreach (Vector3 target in new[] { new Vector3(0f, 0f, 135f), new Vector3(10f, 0f, 120f), Vector3.zero })
        {
            Host.Select("Mirr8");
            // The z part of a target goes to the stand, physically and in the PodstavkaScript
            // graphic, and the x part to the mirror.
            Assert.Equal(new Vector3(0f, 0f, target.z), physics.physicsStand.localEulerAngles);
            Assert.Equal(new Vector3(0f, 0f, target.z), mirror.GetComponentInChildren<PodstavkaScript>().transform.localEulerAngles);
            Assert.Equal(new Vector3(target.x, 0f, 0f), physics.physicsMirror.localEulerAngles);
            Assert.Equal(new Vector3(target.x, 0f, 0f), mirror.GetComponentInChildren<RealMirrorScript>().transform.localEulerAngles);
            Assert.True(mirror.GetComponent<AudioSource>().isPlaying);
            // While turning, StartMoving has fired once more than StopMoving and the sound plays.
            Assert.Equal(started - 1, stopped);
            // One second is enough for the turn to end and StopMoving to catch up.
            Engine.Run(1f);
            Assert.Equal(started, stopped);
        }
    }

    [Fact]
    public void Level1TutorialFollowsMirrors8And33AndGazeStaysOnATurningMirror()
    {
        GameController game = Play(1);
        Func<bool[]> hints = () => game.tutorialHints.Select(h => h.activeSelf).ToArray();
        Host.Select("Mirr8");
        // In level 1, gaze right after a turn still returns the VRInteractiveItem above Mirr8's
        // graphics.
        Assert.Equal(Mirror("Mirr8").GetComponentInParent<VRInteractiveItem>(), Host.Gaze(GameObject.Find("Mirr8").transform.position));
        // Hints go on one at a time: after Mirr8 turns, after the first Mirr33 turn, then after
        // the second.
        Assert.Equal(new[] { true, false, false }, hints());
        Host.Select("Mirr33");
        Assert.Equal(new[] { false, true, false }, hints());
        Host.Select("Mirr33");
        Assert.Equal(new[] { false, false, true }, hints());
    }

    [Fact]
    public void OutsideLevel1NoTutorialAndATurningMirrorIsOutOfGazeForASecond()
    {
        GameController game = Play(2);
        Vector3 mirror8 = GameObject.Find("Mirr8").transform.position;
        Host.Select("Mirr8");
        // Outside level 1, gaze finds nothing at the turning mirror until a second has passed.
        Assert.Null(Host.Gaze(mirror8));
        Engine.Run(1f);
        Assert.NotNull(Host.Gaze(mirror8));
        Host.Select("Mirr33");
        Assert.DoesNotContain(game.tutorialHints, h => h.activeSelf);
    }

    [Fact]
    public void GazeOverAMirrorShowsItsRadialAndGazeAwayHidesIt()
    {
        Play(1);
        SelectionRadial radial = Mirror("Mirr8").GetComponentInChildren<SelectionRadial>();
        Host.Gaze(GameObject.Find("Mirr8").transform.position);
        // Gaze over Mirr8 shows its radial; moving gaze to Mirr33 hides Mirr8's radial.
        Assert.True(radial.IsShown);
        Host.Gaze(GameObject.Find("Mirr33").transform.position);
        Assert.False(radial.IsShown);
    }

    [Fact]
    public void BeamReflectsOffTheMirrorItHitsIntoTheNextSegment()
    {
        GameController game = Play(1);
        // Before any input the beam already hits Mirr8, which becomes mirrors[0] and starts
        // segment 1, counted as laser 1 and pointing along -X.
        Assert.True(Glows("Mirr8"));
        Assert.Equal(GameObject.Find("Mirr8"), game.mirrors[0]);
        Assert.Equal(1, game.lasersParents[1].GetComponent<LaserScript>().thisLaserCount);
        Assert.Equal(new Vector3(9.95f, 0f, 0f), game.lasersParents[1].transform.position);
        Assert.Equal(new Vector3(-1f, 0f, 0f), Forward(game.lasersParents[1]));
    }

    [Fact]
    public void TurningAMirrorRebuildsTheChainAndCutsItWhereASegmentHitsNothing()
    {
        GameController game = Play(1);
        Host.Select("Mirr8");
        // 1.2 seconds covers the turn, after which the chain reaches Mirr33 and switches segment 2
        // on.
        Engine.Run(1.2f);
        Assert.True(Glows("Mirr33"));
        Assert.True(game.lasersParents[2].activeSelf);
        Assert.Equal(new Vector3(-1f, 0f, 0f), Forward(game.lasersParents[2]));

        // A second turn sends segment 1 into nothing, so segment 2 and Mirr33's glow go off while
        // Mirr8 keeps glowing.
        Host.Select("Mirr8");
        Engine.Run(1.2f);
        Assert.False(game.lasersParents[2].activeSelf);
        Assert.False(Glows("Mirr33"));
        Assert.True(Glows("Mirr8"));
        // The last argument is decimal precision: segment 0 must end at 9.9 to two places, and
        // segment 1, hitting nothing, at 50.
        Assert.Equal(9.9f, LineEnd(game, 0), 2);
        Assert.Equal(50f, LineEnd(game, 1));
    }

    [Fact]
    public void SegmentsGrowInWithTheirSoundAndShrinkWhenOff()
    {
        GameController game = Play(1);
        Host.Select("Mirr8");
        Engine.Run(1.2f);
        // A segment switched on has grown to unit scale with its sound playing by 1.2 seconds, but
        // drops to zero scale at once when cut off.
        Assert.Equal(Vector3.one, game.lasersParents[2].transform.localScale);
        Assert.True(game.lasersParents[2].GetComponent<AudioSource>().isPlaying);
        Host.Select("Mirr8");
        Assert.Equal(Vector3.zero, game.lasersParents[2].transform.localScale);
    }

    [Fact]
    public void BeamLengthFollowsABlockMovedUnderIt()
    {
        GameController game = Play(1);
        Host.Select("Block");
        Engine.Run(1.2f);
        // Selecting Block slides it to (-3,0,0) and segment 1's end follows to 12.45.
        Assert.Equal(new Vector3(-3f, 0f, 0f), GameObject.Find("Block").transform.position);
        Assert.Equal(12.45f, LineEnd(game, 1), 2);

        foreach (string mirror in new[] { "Mirr8", "Mirr8", "Mirr8", "Mirr33" }) Host.Select(mirror);
        // After four mirror turns, PileScript's private StopMoving delegate, read by reflection,
        // must hold exactly one handler rather than one per selection.
        Assert.Single(((Action)typeof(PileScript).GetField("StopMoving", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(GameObject.Find("Block").GetComponent<PileScript>())).GetInvocationList());
    }

    [Fact]
    public void BeamOnATorchLightsIt()
    {
        Play(1);
        TorchController torch = GameObject.FindGameObjectWithTag("Torch").GetComponent<TorchController>();
        // The torch is found by tag; its fire stays off until the beam reaches it after Mirr8
        // turns.
        Assert.False(torch.fire.activeSelf);
        Host.Select("Mirr8");
        Engine.Run(1.2f);
        Assert.True(torch.fire.activeSelf);
    }

    [Fact]
    public void BeamResting1Point5SecondsOnTheStatueWinsAndTheMenuRunsTheWonLevelsRoutine()
    {
        GameController game = Play(1);
        // Turning Mirr8 then Mirr33 aims the beam at the statue.
        Host.Select("Mirr8");
        Host.Select("Mirr33");
        Engine.Run(1.3f);
        // After 1.3 seconds blesk is on but level 1 is still loaded; 1.5 more seconds return to
        // scene 0.
        Assert.True(game.blesk.activeSelf);
        Assert.Equal(1, Application.loadedLevel);
        Engine.Run(1.5f);
        Assert.Equal(0, Application.loadedLevel);
        PlayerPrefs.Load();
        // The win saves lastUnlockedLevel 2 and lastPlayedLevel 1, read after Load.
        Assert.Equal((2, 1), (PlayerPrefs.GetInt("lastUnlockedLevel"), PlayerPrefs.GetInt("lastPlayedLevel")));

        MenuController menu = GameObject.Find("Menu").GetComponent<MenuController>();
        // levelCompleted is already cleared, and a second later the menu marks level 2's button
        // selected and level 1's normal.
        Assert.False(ApplicationModel.levelCompleted);
        Engine.Run(1f);
        Assert.Equal(menu.selected, menu.Meshes[2].sharedMaterial);
        Assert.Equal(menu.normal, menu.Meshes[1].sharedMaterial);
    }

    [Fact]
    public void BeamLeavingTheStatueBefore1Point5SecondsResetsTheLock()
    {
        Play(1);
        Host.Select("Mirr8");
        Host.Select("Mirr33");
        // The second Mirr33 turn moves the beam off the statue, so three seconds pass without a
        // win or a saved lastPlayedLevel.
        Host.Select("Mirr33");
        Engine.Run(3f);
        Assert.Equal(1, Application.loadedLevel);
        Assert.False(PlayerPrefs.HasKey("lastPlayedLevel"));
    }

    [Fact]
    public void KorpusPutsItsSharedMaterialInRenderQueue10()
    {
        Play(1);
        KorpusScript body = GameObject.Find("Korpus").GetComponent<KorpusScript>();
        Assert.Equal(10, body.thisMaterial.renderQueue);
        // Same object as the shared material, so the queue of 10 is set on the shared material
        // rather than on a copy.
        Assert.Same(body.thisMaterial, body.GetComponent<MeshRenderer>().sharedMaterial);
    }

    [Fact]
    public void RotationToZeroTurnsStandVisibleAndPhysicsMirrorBack()
    {
        Play(1);
        Host.Select("Mirr8");
        Host.Select("Mirr8");
        GraphicsMirrorScript mirror = Mirror("Mirr8");
        // RotationToZero is expected to reset all four transforms at once, without running engine
        // time.
        mirror.RotationToZero();
        MirrorScript physics = GameObject.Find("Mirr8").GetComponent<MirrorScript>();
        Assert.All(new[] { physics.physicsStand, physics.physicsMirror, mirror.GetComponentInChildren<PodstavkaScript>().transform,
            mirror.GetComponentInChildren<RealMirrorScript>().transform }, t => Assert.Equal(Vector3.zero, t.localEulerAngles));
    }
}

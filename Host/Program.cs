// The start, in Unity's place: the scenes' layouts, the player's gaze, and in Main one round from
// the menu through level 1 and back.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using VRStandardAssets.Utils;

public static class Host
{
    /// <summary>
    /// Mirror gaze holders sit on this layer and every laser segment's mask leaves it out, so beams
    /// pass through the gaze spheres, while Gaze, which casts on all layers, still hits them.
    /// </summary>
    private const int GazeLayer = 5;
    /// <summary>
    /// The item under the gaze after the last Gaze call, kept across calls so that Out and Over are
    /// sent only when the gazed item changes.
    /// </summary>
    private static VRInteractiveItem gazed;

    public static void Main(string[] args)
    {
        // With no argument and no PLAYERPREFS_FILE set, Boot gets null, and PlayerPrefs falls back
        // to its file under the user's folder.
        Boot(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
        Open(0);
        PrintMenu();
        // The buttons are built with their colliders off, and Gaze's raycast skips disabled
        // colliders, so this reaches Button1 only if the menu enabled its box; TileScript then
        // sets ApplicationModel.level to 1.
        Select("Button1");
        // The chosen level is used as the scene index, and Boot registers builders only for scenes
        // 0 to 2, so a higher level makes Load throw KeyNotFoundException.
        Open(ApplicationModel.level);
        Console.WriteLine("Gazed at button 1; level " + ApplicationModel.level + ":");
        PrintBeam();
        foreach (string mirror in new[] { "Mirr8", "Mirr33" })
        {
            Select(mirror);
            // Select has already waited for the selection; these 30 more frames of 0.05 s let
            // coroutines waiting up to 1.5 s resume before the beam is printed.
            Engine.Run(1.5f);
            Console.WriteLine("Gazed at " + mirror + ", which turned:");
            PrintBeam();
        }
        // If FinishLevel runs in these 60 frames, its LoadLevel(0) is carried out at the end of
        // that frame, so the scene printed is 0. From fresh preferences after level 1,
        // lastUnlockedLevel = max(1, min(2, 12)) = 2 and lastPlayedLevel = 1.
        Engine.Run(3f);
        Console.WriteLine("The beam rested on the statue; now in scene " + Application.loadedLevel + ", saved lastUnlockedLevel="
            + PlayerPrefs.GetInt("lastUnlockedLevel") + ", lastPlayedLevel=" + PlayerPrefs.GetInt("lastPlayedLevel") + ".");
        PrintMenu();
        Console.WriteLine("Install id: " + DeviceUtils.GetIFA());
        PlayerPrefs.Save();
    }

    // A fresh start of the game, with the preferences saved in the given file.
    public static void Boot(string prefsFile)
    {
        // PlayerPrefs reads this variable for its path at each Load and Save, so it must be set
        // before Load; a null value removes it.
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        PlayerPrefs.Load();
        ApplicationModel.levelCompleted = false;
        Application.scenes[0] = Menu;
        Application.scenes[1] = Level;
        Application.scenes[2] = Level;
    }

    // Loads the scene, then plays the frame that starts its scripts.
    public static void Open(int scene)
    {
        // LoadLevel only records the index. The first Step builds the scene at the end of its
        // frame and gives its behaviours Awake and OnEnable; the second gives them Start and a
        // first Update. Time.time goes up by 0.1 s.
        Application.LoadLevel(scene);
        Engine.Step();
        Engine.Step();
    }

    // The player looks at a point: Out on the item the gaze left, Over on the one it hits now.
    public static VRInteractiveItem Gaze(Vector3 point)
    {
        Vector3 eye = Camera.main.transform.position;
        RaycastHit hit;
        // No layer mask, so every layer counts, and the item is looked up from the hit collider
        // upward. At Mirr8 from the level camera at (10, 5, -20), the ray enters the gaze sphere
        // about 1.5 before the root, ahead of the physics mirror box at about 1.03, so the sphere
        // is hit.
        VRInteractiveItem item = Physics.Raycast(eye, point - eye, out hit, Mathf.Infinity) ? hit.collider.GetComponentInParent<VRInteractiveItem>() : null;
        // Out goes to the item just left, then Over to the new one; gazing again at the same item,
        // or at nothing twice, sends neither.
        if (item != gazed)
        {
            if (gazed != null) gazed.Out();
            if (item != null) item.Over();
            gazed = item;
        }
        return item;
    }

    // Looks at the named object until the gaze selects it.
    public static void Select(string name)
    {
        VRInteractiveItem item = Gaze(GameObject.Find(name).transform.position);
        // For a mirror, the item sits on its Gaze object with GraphicsMirrorScript on the Graphics
        // child below, so the wait is that mirror's gazeTime; buttons and the block wait 1.5 s.
        GraphicsMirrorScript mirror = item.GetComponentInChildren<GraphicsMirrorScript>();
        Engine.Run(mirror != null ? mirror.gazeTime : 1.5f);
        item.GazeInput();
    }

    // Scene 0, the menu room: a button and tile a level, the hidden objects, texts and prize.
    public static void Menu()
    {
        GameObject camera = Make("Camera", Vector3.zero);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject localization = Make("Localization", Vector3.zero);
        localization.tag = "Localization";
        localization.AddComponent<LocalizationScript>();
        GameObject sounds = Make("Sounds", Vector3.zero);
        sounds.tag = "Sounds";
        sounds.AddComponent<AudioSource>();

        MenuController menu = Make("Menu", Vector3.zero).AddComponent<MenuController>();
        menu.normal = new Material();
        menu.selected = new Material();
        menu.transparent = new Material();
        // Thirteen slots, so that indices 1 to 12 are level numbers; slot 0 stays null, and
        // TileScript's Min(level + 1, 12) never goes past 12.
        menu.Buttons = new GameObject[13];
        menu.Meshes = new MeshRenderer[13];
        menu.TileScripts = new TileScript[13];
        menu.meuItemScripts = new MenuItemScript[13];
        for (int i = 1; i <= 12; i++)
        {
            GameObject button = Box("Button" + i, new Vector3(i - 6.5f, 0f, 10f), Vector3.one);
            button.AddComponent<MeshRenderer>().sharedMaterial = menu.transparent;
            button.AddComponent<VRInteractiveItem>();
            TileScript tile = button.AddComponent<TileScript>();
            tile.level = i;
            tile.menuController = menu;
            // Awake and OnEnable are held back until Load has built the whole scene, so
            // MenuItemScript.OnEnable subscribes with tile already set two lines below.
            MenuItemScript item = button.AddComponent<MenuItemScript>();
            item.box = button.GetComponent<BoxCollider>();
            item.box.enabled = false;
            item.tile = tile;
            menu.Buttons[i] = button;
            menu.TileScripts[i] = tile;
            menu.meuItemScripts[i] = item;
        }
        menu.hiddenObjects = new HiddenObjectScript[7];
        for (int i = 1; i <= 6; i++)
        {
            GameObject hidden = Box("Hidden" + i, new Vector3(i - 3.5f, 3f, 10f), Vector3.one);
            hidden.AddComponent<MeshRenderer>();
            hidden.AddComponent<VRInteractiveItem>();
            menu.hiddenObjects[i] = hidden.AddComponent<HiddenObjectScript>();
            menu.hiddenObjects[i].number = i;
            menu.hiddenObjects[i].menuController = menu;
            menu.hiddenObjectsActiveMaterial[i] = new Material();
        }
        menu.TutorialText1 = Make("TutorialText1", Vector3.zero).AddComponent<TextMeshPro>();
        menu.welcomeText = Hidden("WelcomeText", null);
        menu.tutText1 = Hidden("TutText1", null);
        menu.entrance = Box("Entrance", new Vector3(0f, -1f, 3f), Vector3.one).GetComponent<BoxCollider>();
        menu.prize = Hidden("Prize", null);
        GameObject panel = Make("FadePanel", Vector3.zero);
        panel.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        menu.fadePanel = panel.AddComponent<FadePanelScript>();
    }

    // Scenes 1 and 2, the level room: the beam starts at the origin along x towards mirror 8, which
    // can send it up to mirror 33, which can send it on to the statue or back to the torch.
    public static void Level()
    {
        GameObject camera = Make("Camera", new Vector3(10f, 5f, -20f));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject controller = Make("GameController", Vector3.zero);
        controller.tag = "GameController";
        GameController game = controller.AddComponent<GameController>();
        game.blesk = Hidden("Blesk", controller.transform);
        game.tutorialHints = new[] { Hidden("Hint1", null), Hidden("Hint2", null), Hidden("Hint3", null) };
        // StartNextLaser indexes lasersParents[next], so the chain holds segment 0 and at most
        // five reflected segments.
        game.lasersParents = new GameObject[6];
        game.laserLineScript = new LaserLineScript[6];
        for (int i = 0; i < 6; i++)
        {
            GameObject segment = Make("Laser" + i, Vector3.zero);
            segment.AddComponent<AudioSource>();
            // All layers but the gaze layer: segments hit the physics mirrors (31), the block
            // (25), and the statue and torch (0).
            segment.AddComponent<LaserScript>().reactOnEverything1 = ~(1 << GazeLayer);
            segment.AddComponent<LineRenderer>().SetPosition(1, new Vector3(0f, 0f, 50f));
            game.laserLineScript[i] = segment.AddComponent<LaserLineScript>();
            game.lasersParents[i] = segment;
            segment.SetActive(i == 0);
            segment.transform.localScale = Vector3.one * (i == 0 ? 1f : 0f);
        }
        // Turning local forward (0, 0, 1) by 90° about y gives (1, 0, 0), so segment 0 runs along
        // +x from the origin and enters Mirr8's physics mirror at x = 9.95.
        game.lasersParents[0].transform.localEulerAngles = new Vector3(0f, 90f, 0f);

        Mirror("Mirr8", new Vector3(10f, 0f, 0f), 0f);
        // At 45° about z, a beam rising along +y meets the face normal (-0.71, -0.71, 0);
        // mirroring (0, 1, 0) about it gives (-1, 0, 0), toward the torch at (0, 10, 0), while the
        // statue lies along +x.
        Mirror("Mirr33", new Vector3(10f, 10f, 0f), 45f);
        GameObject statue = Box("Statue", new Vector3(20f, 10f, 0f), new Vector3(1f, 2f, 2f));
        statue.tag = "Statue";
        statue.AddComponent<StatueScript>();
        GameObject torch = Box("Torch", new Vector3(0f, 10f, 0f), new Vector3(1f, 2f, 2f));
        torch.tag = "Torch";
        torch.AddComponent<TorchController>().fire = Hidden("Fire", torch.transform);
        // At x = -8, behind the origin, only a beam going along -x meets it, such as one coming
        // straight back from Mirr8 at stand angle 0; a gaze moves it to (-3, 0, 0).
        GameObject block = Box("Block", new Vector3(-8f, 0f, 0f), Vector3.one);
        block.layer = 25;
        block.AddComponent<VRInteractiveItem>();
        block.AddComponent<PileScript>().otherPosition = new Vector3(-3f, 0f, 0f);
        GameObject body = Make("Korpus", new Vector3(10f, -3f, 0f));
        body.AddComponent<MeshRenderer>();
        body.AddComponent<KorpusScript>().thisMaterial = new Material();
    }

    // Root (MirrorScript) with the physics stand and mirror, and the gaze holder with the visible
    // mirror under GraphicsMirrorScript. The physics mirror's face is across local x.
    private static void Mirror(string name, Vector3 position, float standAngle)
    {
        GameObject root = Make(name, position);
        MirrorScript mirror = root.AddComponent<MirrorScript>();
        mirror.physicsStand = Make("PhysicsStand", Vector3.zero, root.transform).transform;
        mirror.physicsStand.localEulerAngles = new Vector3(0f, 0f, standAngle);
        GameObject physicsMirror = Box("PhysicsMirror", Vector3.zero, new Vector3(0.1f, 2f, 2f), mirror.physicsStand);
        // Bit 31 is the sign bit, so this layer lies both in -1 and in ~(1 << 5).
        physicsMirror.layer = 31;
        mirror.physicsMirror = physicsMirror.transform;

        GameObject gaze = Make("Gaze", Vector3.zero, root.transform);
        gaze.layer = GazeLayer;
        gaze.AddComponent<VRInteractiveItem>();
        // The mirror box's corners lie about 1.42 from its centre, so this sphere encloses it, and
        // a gaze ray from outside meets the sphere first.
        gaze.AddComponent<SphereCollider>().radius = 1.5f;
        GameObject graphics = Make("Graphics", Vector3.zero, gaze.transform);
        graphics.AddComponent<AudioSource>();
        GraphicsMirrorScript graphicsMirror = graphics.AddComponent<GraphicsMirrorScript>();
        // The field is private, so reflection sets it; if it is renamed, GetField returns null and
        // SetValue throws NullReferenceException.
        typeof(GraphicsMirrorScript).GetField("m_SelectionRadial", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(graphicsMirror, Make("Radial", Vector3.zero, graphics.transform).AddComponent<SelectionRadial>());
        Make("Stand", Vector3.zero, graphics.transform).AddComponent<PodstavkaScript>();
        GameObject visibleMirror = Make("VisibleMirror", Vector3.zero, graphics.transform);
        visibleMirror.AddComponent<RealMirrorScript>().blesk = Hidden("Blesk", visibleMirror.transform);
        Make("Mirror", Vector3.zero, graphics.transform);
    }

    private static GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        GameObject o = new GameObject(name);
        o.transform.parent = parent;
        o.transform.localPosition = position;
        return o;
    }

    private static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
    {
        GameObject o = Make(name, position, parent);
        o.AddComponent<BoxCollider>().size = size;
        return o;
    }

    private static GameObject Hidden(string name, Transform parent)
    {
        GameObject o = Make(name, Vector3.zero, parent);
        // Because this is deactivated while the scene is being built, Load never wakes its
        // behaviours, and Find no longer sees it, so it is reached through fields.
        o.SetActive(false);
        return o;
    }

    private static void PrintMenu()
    {
        MenuController menu = GameObject.Find("Menu").GetComponent<MenuController>();
        Console.WriteLine("Menu: welcome text " + (menu.welcomeText.activeSelf ? "shown" : "hidden") + ", tutorial text \"" + menu.TutorialText1.text
            + "\", reachable buttons " + string.Join(" ", Enumerable.Range(1, 12).Where(i => menu.meuItemScripts[i].box.enabled))
            + ", chosen level " + ApplicationModel.level + ", prize " + (menu.prize.activeSelf ? "shown" : "hidden") + ".");
    }

    private static void PrintBeam()
    {
        GameController game = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        foreach (LaserScript laser in game.lasersParents.Where(s => s.activeSelf).Select(s => s.GetComponent<LaserScript>()))
        {
            RaycastHit hit;
            bool hits = Physics.Raycast(laser.transform.position, laser.transform.TransformDirection(new Vector3(0f, 0f, 1f)), out hit, Mathf.Infinity, laser.reactOnEverything1);
            Console.WriteLine("  segment " + laser.thisLaserCount + " from " + laser.transform.position + " hits "
                + (hits ? (hit.collider.GetComponentInParent<MirrorScript>() ?? (Component)hit.collider).name : "nothing"));
        }
        Console.WriteLine("  mirrors glowing: " + string.Join(" ", new[] { "Mirr8", "Mirr33" }.Where(m => GameObject.Find(m).GetComponentInChildren<RealMirrorScript>().blesk.activeSelf))
            + "; torch " + (GameObject.FindGameObjectWithTag("Torch").GetComponent<TorchController>().fire.activeSelf ? "lit" : "unlit"));
    }
}

/*
 * Builds the level-select menu from progress saved in PlayerPrefs. OnEnable runs first: it reads
 * the last unlocked level and the completion flag, caches the button renderers and starts the
 * welcome handling. Start then reads the last played level, unlocks buttons, restores hidden
 * objects and either selects or animates a level tile. Buttons, meshes, tiles and hidden objects
 * are all indexed from 1.
 */
using UnityEngine;
using VRStandardAssets.Utils;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class MenuController : MonoBehaviour {


    public GameObject[] Buttons;
        public Material normal, selected, transparent;
        private LocalizationScript locale;
        public MeshRenderer[] Meshes; 
        public TileScript[] TileScripts;
        public MenuItemScript[] meuItemScripts;
        public TextMeshPro TutorialText1, HOtext;
        public string[] hotext;
        public HiddenObjectScript[] hiddenObjects;
        public HiddenObjectScript currentActiveHO;
        public int LastUnlockedLevel, prevLevel;
        private int LastOpenedLevel;
        public GameObject welcomeText, tutText1;
        public BoxCollider entrance;
        public MeshRenderer previos;
        private int gamecompleted;
        public GameObject prize;
        public FadePanelScript fadePanel;

        int[] hiddenObjectsRevealed = new int[7];
        public Material[] hiddenObjectsActiveMaterial = new Material[7];
        int[] hiddenObjectsAnimationShouldPlay = new int[7];

      

        private void OnEnable()
        {
  
            entrance.enabled = false;
        locale = GameObject.FindGameObjectWithTag("Localization").GetComponent<LocalizationScript>();
        // The prize shows once StatueScript.FinishLevel has stored that level 12 was won.
        LastUnlockedLevel = PlayerPrefs.GetInt("lastUnlockedLevel", 1);
        gamecompleted = PlayerPrefs.GetInt("gameCompleted", 0);
        if (gamecompleted == 1)
        {
            prize.SetActive(true);
        }
        GetMeshRenderers();
            // Level 1 plays the welcome sequence and level 2 sets tutorialCompleted2 to 1; higher
            // levels skip both.
            if (LastUnlockedLevel == 1)
            {
                Welcome();
            }
            else if (LastUnlockedLevel == 2)
            {
                  Welcome2();  
                PlayerPrefs.SetInt("tutorialCompleted2", 1);
            }

        }

    void Start() {

        // Defaults to 1 when nothing is saved. It indexes Meshes and TileScripts, and Meshes is
        // filled only for indexes 1 to 12.
        LastOpenedLevel = PlayerPrefs.GetInt("lastPlayedLevel", 1);
        PrepareButtons();
        PrepareHiddenObjects();



        // After a completed level, the last played tile runs its menu routine; otherwise the last
        // unlocked tile is selected.
        if (ApplicationModel.levelCompleted) { TileScripts[LastOpenedLevel].MenuRoutinLaunch(); }
            else { TileScripts[LastUnlockedLevel].SelectButtonTile(); }

            ApplicationModel.level = LastUnlockedLevel;
            prevLevel = LastUnlockedLevel;

        // The fade runs only in build scene 0.
        if (Application.loadedLevel == 0) { fadePanel.FadeOut(); }

        TutorialText1.text = locale.Current[0];
    }

        //Start with changing a Welcome-congratulation text 
    void Welcome()
    {
        StartCoroutine(WelcomeCoroutine());
    }
    /// <summary>
    /// Timeline: the welcome text shows at once, sound 0 plays at 1 s, the text hides at 4 s and
    /// the tutorial text appears at 4.5 s.
    /// </summary>
    IEnumerator WelcomeCoroutine()
    {
        welcomeText.SetActive(true);
        yield return new WaitForSeconds(1f);
        ApplicationModel.PlaySound(0);

        yield return new WaitForSeconds(3f);
        welcomeText.SetActive(false);
        yield return new WaitForSeconds(.5f);
        tutText1.SetActive(true);

    }

    void Welcome2()
    {
        StartCoroutine(WelcomeCoroutine2());
    }
    /// <summary>
    /// Only waits half a second and yields nothing else.
    /// </summary>
    IEnumerator WelcomeCoroutine2()
    {
        yield return new WaitForSeconds(.5f);
    }

    void GetMeshRenderers()
    {
        // Fills slots 1 to 12, so Buttons and Meshes need at least 13 elements; slot 0 is left
        // unset.
        for (int i = 1; i <= 12; i++)
        {
            Meshes[i] = Buttons[i].GetComponent<MeshRenderer>();
        }
    } 

    void PrepareButtons()
    {
        // Levels 1 through LastUnlockedLevel get the normal material and an enabled box collider;
        // later buttons keep whatever they already have.
        for (int i = 1; i <= LastUnlockedLevel; i++)
        {
            Meshes[i].sharedMaterial = normal;
            meuItemScripts[i].box.enabled = true;
        }
        previos = Meshes[LastOpenedLevel];
    }

    void PrepareHiddenObjects()
    {
        // Hidden objects 1 to 5 are activated in the level; object 6 is not.
        hiddenObjects[1].ActivateInLevel();
        hiddenObjects[2].ActivateInLevel();
        hiddenObjects[3].ActivateInLevel();
        hiddenObjects[4].ActivateInLevel();
        hiddenObjects[5].ActivateInLevel();

        // The size-7 arrays are used from index 1 to 6. A found object with no pending animation
        // is activated directly; a pending animation plays once and its flag is cleared so it does
        // not replay.
        for (int i = 1; i <= 6; i++)
        {
            hiddenObjectsRevealed[i] = PlayerPrefs.GetInt("hiddenobject" + i + "found", 0);
            hiddenObjectsAnimationShouldPlay[i] = PlayerPrefs.GetInt("hiddenobject" + i + "animationShouldBePlayed", 0);
            if (hiddenObjectsRevealed[i] > 0 && hiddenObjectsAnimationShouldPlay[i] == 0)
            {
                hiddenObjects[i].Activate();
            }
            if (hiddenObjectsAnimationShouldPlay[i] > 0)
            {
                hiddenObjects[i].PlayRevealAnimation();
                PlayerPrefs.SetInt("hiddenobject" + i + "animationShouldBePlayed", 0);
            }
        }
    }    
}

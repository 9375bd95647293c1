/*
 * Tests open the menu scene on a fresh preference file and check button states, the first-run
 * welcome and tutorial texts, hidden-object finds, the prize, gaze selection and the install id.
 * Open is also how LevelTests reaches a level, since the menu writes its choice into
 * ApplicationModel.level. Timed behaviour is checked by advancing Engine time and reading active
 * flags.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    internal static MenuController Open(int unlocked)
    {
        LevelTests.Boot();
        // Set after booting and before scene 0 opens, so the menu sees it when it starts.
        PlayerPrefs.SetInt("lastUnlockedLevel", unlocked);
        Host.Open(0);
        return GameObject.Find("Menu").GetComponent<MenuController>();
    }

    [Fact]
    public void UnlockedButtonsAreNormalAndReachableAndTheEntranceIsOff()
    {
        MenuController menu = Open(3);
        // Skip(1).Take(4) checks the buttons for levels 1 to 4; with 3 unlocked, level 4 is
        // transparent and has its box off, and the newest unlocked one is selected.
        Assert.Equal(new[] { true, true, true, false }, menu.meuItemScripts.Skip(1).Take(4).Select(m => m.box.enabled));
        Assert.Equal(new[] { menu.normal, menu.normal, menu.selected, menu.transparent }, menu.Meshes.Skip(1).Take(4).Select(m => m.sharedMaterial));
        Assert.False(menu.entrance.enabled);
    }

    [Fact]
    public void FirstRunWelcomesThenShowsTheTutorialAndLevel2MarksTheSecondTutorialDone()
    {
        MenuController menu = Open(1);
        AudioSource sound = GameObject.FindGameObjectWithTag("Sounds").GetComponent<AudioSource>();
        // On a first run the welcome shows, sound starts after one second, and by 4.5 seconds the
        // welcome gives way to tutText1.
        Assert.True(menu.welcomeText.activeSelf);
        Assert.False(sound.isPlaying);
        Engine.Run(1f);
        Assert.True(sound.isPlaying);
        Assert.False(menu.tutText1.activeSelf);
        Engine.Run(3.5f);
        Assert.False(menu.welcomeText.activeSelf);
        Assert.True(menu.tutText1.activeSelf);
        Assert.False(PlayerPrefs.HasKey("tutorialCompleted2"));

        // Reopening with 2 unlocked skips the welcome and stores tutorialCompleted2 as 1.
        menu = Open(2);
        Assert.False(menu.welcomeText.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialCompleted2"));
    }

    [Fact]
    public void WithoutAWinTheNewestLevelIsChosenTheSceneFadesInAndTheTutorialTextIsLocalized()
    {
        MenuController menu = Open(3);
        Assert.Equal(3, ApplicationModel.level);
        Assert.Equal(menu.selected, menu.Meshes[3].sharedMaterial);
        // The tutorial text is expected to be the first string of the current localization.
        Assert.Equal(GameObject.FindGameObjectWithTag("Localization").GetComponent<LocalizationScript>().Current[0], menu.TutorialText1.text);
        Assert.True(menu.fadePanel.gameObject.activeSelf);
        Engine.Run(1f);
        Assert.False(menu.fadePanel.gameObject.activeSelf);
    }

    [Fact]
    public void HiddenObjectsShowAsFoundPlayAPendingRevealOnceAndOnly1To5AreFindable()
    {
        LevelTests.Boot();
        // Keys are built per object number; found objects use the active material, and a pending
        // reveal flag is reset to 0 once the menu opens.
        PlayerPrefs.SetInt("hiddenobject2found", 1);
        PlayerPrefs.SetInt("hiddenobject3found", 1);
        PlayerPrefs.SetInt("hiddenobject3animationShouldBePlayed", 1);
        Host.Open(0);
        MenuController menu = GameObject.Find("Menu").GetComponent<MenuController>();
        Assert.Equal(menu.hiddenObjectsActiveMaterial[2], menu.hiddenObjects[2].GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(menu.hiddenObjectsActiveMaterial[3], menu.hiddenObjects[3].GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(0, PlayerPrefs.GetInt("hiddenobject3animationShouldBePlayed"));

        Host.Select("Hidden1");
        // Hidden1 saves its found and reveal flags and hides itself; Hidden6 saves nothing.
        Host.Select("Hidden6");
        PlayerPrefs.Load();
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("hiddenobject1found"), PlayerPrefs.GetInt("hiddenobject1animationShouldBePlayed")));
        Assert.False(menu.hiddenObjects[1].gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("hiddenobject6found"));
    }

    [Fact]
    public void ThePrizeShowsOnlyOnceLevel12IsWon()
    {
        Assert.False(Open(1).prize.activeSelf);
        // Opens the level scene directly with level forced to 12, so the win counts as level 12
        // and the menu then shows the prize.
        Host.Open(1);
        ApplicationModel.level = 12;
        Host.Select("Mirr8");
        Host.Select("Mirr33");
        Engine.Run(4f);
        Assert.True(GameObject.Find("Menu").GetComponent<MenuController>().prize.activeSelf);
        Assert.Equal(12, PlayerPrefs.GetInt("lastUnlockedLevel"));
    }

    [Fact]
    public void GazingAtAnUnlockedButtonChoosesItsLevelAndALockedOneIsOutOfReach()
    {
        MenuController menu = Open(2);
        Host.Select("Button1");
        Assert.Equal(1, ApplicationModel.level);
        Assert.Equal(new[] { menu.selected, menu.normal }, menu.Meshes.Skip(1).Take(2).Select(m => m.sharedMaterial));
        // Button3 is locked with 2 unlocked, so gaze finds no item there.
        Assert.Null(Host.Gaze(GameObject.Find("Button3").transform.position));
    }

    [Fact]
    public void InstallIdStaysTheSameAcrossCallsAndRestarts()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        // Booting the same file twice keeps the id; a new file from LevelTests.Boot gives another.
        Host.Boot(file);
        string id = DeviceUtils.GetIFA();
        Assert.Equal(id, DeviceUtils.GetIFA());
        Host.Boot(file);
        Assert.Equal(id, DeviceUtils.GetIFA());
        LevelTests.Boot();
        Assert.NotEqual(id, DeviceUtils.GetIFA());
    }
}

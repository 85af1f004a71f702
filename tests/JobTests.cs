/*
 * Tests the menu, settings, level selection, promo tile, minimap, sound manager and enemy AI. Each
 * test builds scenes through Host and advances simulated time with Engine.Run or Engine.Frame. It
 * then checks which objects are active, the stored PlayerPrefs values and the text captured from
 * the console. The constructor gives every test a fresh engine and its own prefs file. Because
 * that state is static, the assembly attribute keeps tests from running in parallel.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// Receives everything the scripts write to Console. Tests search it for substrings such as
    /// opened URLs, loaded scenes and interstitial calls.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        // Path.GetTempFileName creates a new empty file, so each test starts with its own prefs
        // file.
        NewRun(Path.GetTempFileName());
        // Console is redirected after NewRun, so output from earlier tests never reaches this log.
        Console.SetOut(log);
    }

    /// <summary>
    /// Resets the engine objects, clears the SoundManager singleton and creates a new ConsoliAds
    /// whose userConsent starts null. Calling it again with the same prefs path works like an app
    /// restart: everything is reset except the stored prefs.
    /// </summary>
    static void NewRun(string prefsFile)
    {
        Engine.Reset();
        SoundManager.instance = null;
        ConsoliAds.Instance = new ConsoliAds();
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
    }

    /// <summary>
    /// Returns the first component of type T on any engine object, or null if there is none.
    /// </summary>
    static T Find<T>() where T : class => Engine.objects.SelectMany(g => g.GetComponents<T>()).FirstOrDefault();

    /// <summary>
    /// First throws if no object has that name.
    /// </summary>
    static Transform Named(string name) => Engine.objects.First(g => g.name == name).transform;

    /// <summary>
    /// Half a second is enough for the opening fade, which the first test shows is finished by 0.35
    /// s.
    /// </summary>
    static MainMenu StartMenu()
    {
        Host.BuildMenu();
        Engine.Run(0.5f);
        return Find<MainMenu>();
    }

    [Fact]
    public void MenuStartWritesTheFirstRunDefaultsFadesInAndAsksForConsent()
    {
        // Sets V2M before the menu starts. The check below expects it to still be 1 while the
        // other keys take their first-run values.
        PlayerPrefs.SetInt("V2M", 1);
        Host.BuildMenu();
        var menu = Find<MainMenu>();
        // At 0.25 s the black screen is still up. By 0.35 s it is hidden with alpha 0.
        Engine.Run(0.25f);
        Assert.True(menu.BlackScreen.activeSelf);
        Engine.Run(0.1f);
        Assert.False(menu.BlackScreen.activeSelf);
        Assert.Equal(0, menu.BlackScreen.GetComponent<Image>().color.a);
        var keys = new[] { "PlayerCoin", "V1M", "V2M", "V7M", "lock", "V0L", "V7L", "SM", "SV", "Control", "Sound" };
        Assert.Equal(new[] { 100, 1, 1, 0, 0, 1, 0, 0, 0, 0, 0 }, keys.Select(PlayerPrefs.GetInt));
        Assert.True(keys.All(PlayerPrefs.HasKey));
        // Sound was stored as 0, so the volume is 1. The sound test shows that a stored 1 mutes to
        // volume 0.
        Assert.Equal(1, AudioListener.volume);
        Assert.True(menu.privacyPopup.activeSelf);
        Assert.Null(ConsoliAds.Instance.userConsent);
    }

    /// <summary>
    /// Choice 0 stores personalised consent (true) and choice 1 stores false.
    /// </summary>
    [Theory]
    [InlineData(0, true)]
    [InlineData(1, false)]
    public void ConsentIsStoredAndRememberedAtTheNextStart(int choice, bool personalised)
    {
        StartMenu().SetUserConsent(choice);
        Assert.False(Find<MainMenu>().privacyPopup.activeSelf);
        Assert.Equal(personalised, ConsoliAds.Instance.userConsent);
        // Restarts with the same prefs file, so the second menu must take consent from the stored
        // prefs and leave the popup hidden.
        NewRun(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"));
        Assert.False(StartMenu().privacyPopup.activeSelf);
        Assert.Equal(personalised, ConsoliAds.Instance.userConsent);
    }

    [Fact]
    public void MenuButtonsSwitchThePanels()
    {
        var menu = StartMenu();
        var exitBox = menu.exitPanel.transform.GetChild(0);
        // OnClickNo closes the exit panel over time. At 0.25 s it is still active at scale 0. By
        // 0.35 s it is hidden, its scale is back to 1 and its first child has scale 2.
        menu.OnClickExit();
        menu.OnClickNo();
        Engine.Run(0.25f);
        Assert.True(menu.exitPanel.activeSelf);
        Assert.Equal(0, menu.exitPanel.transform.localScale.x);
        Engine.Run(0.1f);
        Assert.False(menu.exitPanel.activeSelf);
        Assert.Equal((1f, 2f), (menu.exitPanel.transform.localScale.x, exitBox.localScale.x));
        var quit = false;
        // Hooks Application.quitting to observe that OnClickYes quits.
        Application.quitting = () => quit = true;
        menu.OnClickYes();
        Assert.True(quit);

        menu.OnClickSetting();
        Assert.True(menu.settingPanel.activeSelf);
        menu.OnClickSettingClose();
        Engine.Run(0.35f);
        Assert.False(menu.settingPanel.activeSelf);

        menu.OnClickPlay();
        // Going to play fades to black first: at 0.15 s the menu is still active with alpha 1, and
        // by 0.25 s weapon selection has replaced it.
        Engine.Run(0.15f);
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal(1, menu.BlackScreen.GetComponent<Image>().color.a);
        Engine.Run(0.1f);
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(menu.weaponSelection.activeSelf);
        menu.OnClickSelectEnv(1);
        Assert.Equal(1, PlayerPrefs.GetInt("Env"));
        Assert.True(menu.levelSelection.activeSelf);
        menu.OnClickBack();
        Assert.False(menu.envSelection.activeSelf);
        Assert.True(menu.weaponSelection.activeSelf);
        // Splitting on the text gives one more piece than there are occurrences. Subtracting one
        // therefore counts interstitial calls, and two are expected in this sequence.
        Assert.Equal(2, log.ToString().Split("ShowInterstitial(2)").Length - 1);
    }

    [Fact]
    public void MenuSoundButtonsMuteAndUnmute()
    {
        PlayerPrefs.SetInt("Sound", 1);
        var menu = StartMenu();
        Assert.Equal(0, AudioListener.volume);
        Assert.True(menu.soundOffButton.activeSelf);
        // With Sound stored as 1, onClickSoundOff stores 0, restores volume 1 and swaps which
        // button is shown. onClickSoundOn reverses all three.
        menu.onClickSoundOff();
        Assert.Equal((0, 1f, true, false), (PlayerPrefs.GetInt("Sound"), AudioListener.volume, menu.soundOnButton.activeSelf, menu.soundOffButton.activeSelf));
        menu.onClickSoundOn();
        Assert.Equal((1, 0f, false, true), (PlayerPrefs.GetInt("Sound"), AudioListener.volume, menu.soundOnButton.activeSelf, menu.soundOffButton.activeSelf));
    }

    [Fact]
    public void LinkButtonsOpenTheirPages()
    {
        var menu = StartMenu();
        menu.OnClickRateUs();
        menu.OnClickMoreGames();
        menu.OnClickFacebook();
        // The rate link is built from Application.identifier. The other two are fixed addresses.
        foreach (var url in new[] { "market://details?id=" + Application.identifier, "https://play.google.com/store/apps/developer?id=", "https://www.facebook.com/" })
            Assert.Contains("Application.OpenURL " + url, log.ToString());
    }

    [Theory]
    [InlineData(0, "militaryEnv")]
    [InlineData(2, "desertEnv")]
    public void LevelSelectionOpensUpToTheUnlockedLevelAndLoadsTheEnvironment(int env, string scene)
    {
        // With the stored value 1, buttons 0 and 1 become interactable. Buttons 2 and 3 stay
        // locked and show their second child.
        PlayerPrefs.SetInt("LevelsUnlocked" + env, 1);
        var menu = StartMenu();
        menu.OnClickSelectEnv(env);
        var levels = Find<LevelSelection>();
        Assert.Equal(new[] { true, true, false, false }, levels.levelButtons.Select(b => b.interactable));
        Assert.Equal(new[] { false, false, true, true }, levels.levelButtons.Select(b => b.transform.GetChild(1).gameObject.activeSelf));
        levels.OnClickBack();
        Assert.True(menu.envSelection.activeSelf);
        Assert.Contains("ShowInterstitial(2)", log.ToString());

        menu.OnClickSelectEnv(env);
        levels.OnClickLevel(1);
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLevel"));
        Assert.True(levels.loadingPanel.activeSelf);
        // After one frame the progress bar reads 0.3. By 0.1 s later the environment scene has
        // loaded and contains an enemy.
        Engine.Frame();
        Assert.Equal(0.3f, levels.progressBar.fillAmount);
        Engine.Run(0.1f);
        Assert.Contains("Loaded scene " + scene, log.ToString());
        Assert.NotNull(Find<StatePatternEnemy>());
    }

    /// <summary>
    /// Packs the buttons, tilt and steering highlights with the stored Control value. The settings
    /// test maps 0, 1 and 2 to buttons, tilt and steering.
    /// </summary>
    static (bool, bool, bool, int) Choice(Setting setting) => (setting.GreenButtons.activeSelf, setting.GreenTilt.activeSelf, setting.GreenSterring.activeSelf, PlayerPrefs.GetInt("Control"));

    [Fact]
    public void SettingsRestoreTheStoredChoicesAndStoreNewOnes()
    {
        PlayerPrefs.SetInt("Control", 1);
        PlayerPrefs.SetInt("Sound", 1);
        var menu = StartMenu();
        menu.OnClickSetting();
        // One frame runs before the Setting is found and checked.
        Engine.Frame();
        var setting = Find<Setting>();
        Assert.Equal((false, true, false, 1), Choice(setting));
        Assert.Equal((true, false, 0f), (setting.SoundOn.activeSelf, setting.SoundOf.activeSelf, AudioListener.volume));
        setting.OnclickSterring();
        Assert.Equal((false, false, true, 2), Choice(setting));
        setting.OnclickButtons();
        Assert.Equal((true, false, false, 0), Choice(setting));
        setting.OnClickSoundOn();
        Assert.Equal((false, true, 0, 1f), (setting.SoundOn.activeSelf, setting.SoundOf.activeSelf, PlayerPrefs.GetInt("Sound"), AudioListener.volume));
        setting.OnclickCloseSetting(menu.settingPanel);
        Assert.False(menu.settingPanel.activeSelf);
    }

    [Fact]
    public void AnUnknownControlLeavesTheHighlightsAsTheyAre()
    {
        // 5 matches none of the three controls, so all three highlights keep their active state
        // and the stored value stays 5.
        PlayerPrefs.SetInt("Control", 5);
        StartMenu().OnClickSetting();
        Engine.Frame();
        Assert.Equal((true, true, true, 5), Choice(Find<Setting>()));
    }

    [Fact]
    public void PromoTileShowsTheChosenAppAndOpensOnlyALink()
    {
        StartMenu();
        var tile = Find<JSONDemo>();
        var image = tile.GetComponent<Image>();
        // With the initial num the tile shows app "11", and its sprite rect is 128 by 64.
        Assert.True(tile.flag);
        Assert.Equal("11", tile.data.id);
        Assert.True(image.enabled);
        Assert.Equal((128f, 64f), (image.sprite.rect.width, image.sprite.rect.height));
        Assert.True(tile.transform.GetChild(0).gameObject.activeSelf);
        tile.ButtonClick();
        Assert.Contains("Application.OpenURL https://example.com/apps/tank-rally", log.ToString());

        tile.Close();
        Assert.False(tile.gameObject.activeSelf);
        // Setting num to 1 and reactivating the tile loads app "12". Its click must not open a
        // link, so the log holds a single OpenURL line overall.
        tile.num = 1;
        tile.flag = false;
        tile.gameObject.SetActive(true);
        Engine.Run(0.1f);
        Assert.Equal("12", tile.data.id);
        tile.ButtonClick();
        Assert.Single(log.ToString().Split('\n'), l => l.StartsWith("Application.OpenURL"));

        var online = WWW.client;
        // Routes requests through an unreachable local proxy so the download fails. WWW catches
        // the error, the tile's flag stays false and no exception text is logged.
        WWW.client = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { Proxy = new System.Net.WebProxy("http://127.0.0.1:9") });
        tile.Close();
        tile.flag = false;
        tile.gameObject.SetActive(true);
        Engine.Run(0.1f);
        // Restores the shared client before the assertions so that a failure cannot leave it in
        // place.
        WWW.client = online;
        Assert.False(tile.flag);
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void MiniMapFollowsThePlayerThirtyUnitsAbove()
    {
        Host.BuildLevel("desertEnv");
        // After one frame the camera copies x and z and adds 30 to y: (5, 2, -7) becomes (5, 32,
        // -7).
        Named("Player").position = new Vector3(5, 2, -7);
        Engine.Frame();
        Assert.Equal(new Vector3(5, 32, -7), Find<MiniMapCam>().transform.position);
    }

    [Fact]
    public void TheFirstSoundManagerSurvivesSceneLoadsAndCopiesGo()
    {
        var menu = StartMenu();
        var first = SoundManager.instance;
        SceneManager.LoadSceneAsync("desertEnv");
        Engine.Run(0.2f);
        // The menu evaluates false after the scene load. Exactly one SoundManager remains, and it
        // is the one the menu started with.
        Assert.False(menu);
        Assert.Same(first, Assert.Single(Engine.objects.SelectMany(g => g.GetComponents<SoundManager>())));
    }

    [Fact]
    public void EnemyPatrolsShootsThePlayerItSeesAndGivesUpBehindTheWall()
    {
        Host.BuildLevel("militaryEnv");
        var enemy = Find<StatePatternEnemy>();
        // Spread is zeroed before the run, and the hit line below is then asserted.
        enemy.ShootSpread = 0;
        // After 10.85 s of patrolling the enemy stands with x between -3.6 and -3.3.
        Engine.Run(10.85f);
        Assert.IsType<PatrolState>(enemy.currentState);
        Assert.InRange(enemy.transform.position.x, -3.6f, -3.3f);

        // A visible player triggers attack within 2.5 s: the agent stops, Shoot reaches at least 2
        // and a hit on Player is logged.
        Named("Player").position = new Vector3(-14, 3, 0);
        Engine.Run(2.5f);
        Assert.IsType<AttackState>(enemy.currentState);
        Assert.True(enemy.navMeshAgent.isStopped);
        Assert.True(enemy.animator.parameters["Shoot"] >= 2);
        Assert.Contains("Enemy shot hit Player", log.ToString());

        // Behind the wall the enemy turns to alert within 0.5 s and moves again. It stays alert
        // 3.9 s in total and is patrolling by 4.1 s.
        Named("Player").position = new Vector3(-22, 3, 16);
        Engine.Run(0.5f);
        Assert.IsType<AlertState>(enemy.currentState);
        Assert.False(enemy.navMeshAgent.isStopped);
        Engine.Run(3.4f);
        Assert.IsType<AlertState>(enemy.currentState);
        Engine.Run(0.2f);
        Assert.IsType<PatrolState>(enemy.currentState);
    }
}

/*
 * Tests the instructions, scan and video screens by loading levels through SceneManager.GotoLevel.
 * Start installs Build as the host's level builder: loading level 3 creates the scan scene
 * objects, level 10 creates a VideoSceneScript, and other levels get nothing. Open starts the
 * level coroutine and runs three frames before reading ScanSceneScript.instance. The online flag,
 * the players and the UserID set before Open decide what the ranking shows.
 */
using System.Linq;
using Assets.Scripts;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class ScanTests
{
    private static SceneManager Start(bool online)
    {
        SceneManager started = Scene.Start(online);
        EngineHost.LevelBuilder = Build;
        return started;
    }

    private static void Build(int level)
    {
        if (level == 10) Scene.Obj<VideoSceneScript>("VideoScene");
        if (level != 3) return;
        Scene.Obj("ARCamera", null, typeof(VuforiaBehaviour));
        CloudRecoBehaviour reco = Scene.Obj<CloudRecoBehaviour>("CloudRecognition");
        // Recognition starts enabled, and the scan screen is expected to switch it off when it
        // opens.
        reco.CloudRecoEnabled = true;
        Scene.Obj<Button>("Video");
        GameObject panel = Scene.Obj("Ranking");
        panel.SetActive(false);
        Text[] Rows(string name) => new[] { 0, 1, 2 }.Select(i => Scene.Obj<Text>(name + i, panel)).ToArray();
        Scene.Script<ScanSceneScript>("ScanScene", s =>
        {
            s.CloudScanner = reco;
            s.rankingPanel = panel;
            s.rankingText = Scene.Obj<Text>("Place", panel);
            s.rankingNames = Rows("Name");
            s.rankingScores = Rows("Score");
        });
    }

    private static ScanSceneScript Open(int level)
    {
        SceneManager.instance.StartCoroutine(SceneManager.instance.GotoLevel(level));
        EngineHost.Frames(3);
        return ScanSceneScript.instance;
    }

    [Fact]
    public void InstructionsStayFiveSecondsShrinkForOneThenOpenTheScanScreen()
    {
        Start(false);
        GameObject panel = Scene.Obj("InstructionesPanel");
        Scene.Script<InstructionsSceneScript>("Instructions", s => s.InstructionesPanel = panel);
        EngineHost.RunFor(5);
        // The panel keeps full scale for five seconds. By 5.9 s it is shrinking on level 2, and by
        // 6.1 s level 3 is loaded.
        Assert.Equal(Vector3.one, panel.transform.localScale);
        EngineHost.RunFor(0.9f);
        Assert.InRange(panel.transform.localScale.x, 0.01f, 0.99f);
        Assert.Equal(2, Application.loadedLevel);
        EngineHost.RunFor(0.2f);
        Assert.Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void TheScanScreenHandsOnTheVuforiaKeysWithScanningOff()
    {
        SceneManager manager = Start(true);
        SceneManager.AppData = JSON.Parse("{\"Vuforia\":{\"LicenseKey\":\"L\",\"SecretKey\":\"S\",\"AccessKey\":\"A\"}}");
        Open(3);
        CloudRecoBehaviour reco = manager.CloudScanner;
        string Keys() => $"{manager.Vuforia.AppLicenseKey} {reco.SecretKey} {reco.AccessKey} {reco.CloudRecoEnabled}";
        Assert.Equal("L S A False", Keys());
        // Clearing all three keys and calling SetVuforiaKeys again restores them from AppData.
        manager.Vuforia.SetAppLicenseKey(reco.SecretKey = reco.AccessKey = "");
        manager.SetVuforiaKeys();
        Assert.Equal("L S A False", Keys());
    }

    [Fact]
    public void OnlineTheRankingShowsRowsAndThePlayersPlace()
    {
        Start(true);
        Scene.Player("Luis", 80);
        Scene.Player("Eva", 70);
        Scene.Player("Leo", 60);
        PlayerPrefs.SetInt("UserID", Scene.Player("Ana", 50));
        ScanSceneScript scan = Open(3);
        Assert.Equal(new[] { "Luis", "Eva", "Leo" }, scan.rankingNames.Select(t => t.text));
        Assert.Equal(new[] { "80", "70", "60" }, scan.rankingScores.Select(t => t.text));
        // The player registered with 50 is fourth of four.
        Assert.Equal("Tu puesto es 4 de 4", scan.rankingText.text);
        Assert.True(GameObject.Find("Video").GetComponent<Button>().interactable);
        scan.ShowPanel();
        Assert.True(scan.rankingPanel.activeSelf);
        scan.ShowPanel();
        Assert.False(scan.rankingPanel.activeSelf);
        scan.OpenURL();
        Assert.Contains("OpenURL https://www.facebook.com/SamplePage/?fref=ts", EngineHost.Log);
    }

    [Fact]
    public void AnUnrankedPlayerOrAMissingConnectionIsToldSo()
    {
        string unranked = "Aun no estas en el ranking de este juego";
        Start(true);
        Assert.Equal(unranked, Open(3).rankingText.text);
        Scene.Player("Luis", 80);
        PlayerPrefs.SetInt("UserID", 99);
        // A UserID that matches no registered player is treated as unranked.
        Assert.Equal(unranked, Open(3).rankingText.text);
        Start(false);
        Assert.Equal("Conexion a internet no disponible", Open(3).rankingText.text);
        Assert.False(GameObject.Find("Video").GetComponent<Button>().interactable);
    }

    [Fact]
    public void OnlineAGameOptionArmsScanningAndASecondClickDisarmsIt()
    {
        SceneManager manager = Start(true);
        ScanSceneScript scan = Open(3);
        string State() => $"{scan.CloudScanner.CloudRecoEnabled} {scan.gameToFind} {manager.gameToFind}";
        scan.OnAnyGameOptionClick(3);
        // Option 3 arms scanning for Neon on the scan script, and picking it again disarms it. The
        // manager's option 4 sets its own gameToFind to Memory and leaves the script's at None.
        Assert.Equal("True Neon None", State());
        scan.OnAnyGameOptionClick(3);
        Assert.Equal("False None None", State());
        manager.OnAnyGameOptionClick(4);
        Assert.Equal("True None Memory", State());
        manager.OnAnyGameOptionClick(4);
        Assert.Equal("False None None", State());
    }

    [Fact]
    public void OfflineAGameOptionOpensItsLevelAtOnce()
    {
        Start(false);
        // Pairs of option number and the level it opens when offline.
        foreach ((int game, int level) in new[] { (1, 4), (2, 9), (3, 5), (5, 6), (4, 7), (6, 8), (7, 3) })
        {
            Open(3).OnAnyGameOptionClick(game);
            EngineHost.Frame();
            Assert.Equal(level, Application.loadedLevel);
        }
    }

    [Fact]
    public void ATriviaTargetOpensTheArmedGameAnUnknownOneNothing()
    {
        Start(true);
        ScanSceneScript scan = Open(3);
        void Show(int game, string target) { scan.OnAnyGameOptionClick(game); scan.CloudScanner.ShowTarget(target); }
        // Neither a trivia target shown with option 7 nor an unknown target opens a level. Option
        // 6 with poster1 turns recognition off and loads level 8.
        Show(7, "poster1");
        Show(6, "unknown");
        EngineHost.Frames(3);
        Assert.Equal(3, Application.loadedLevel);
        Show(6, "poster1");
        Assert.False(scan.CloudScanner.CloudRecoEnabled);
        EngineHost.Frame();
        Assert.Equal(8, Application.loadedLevel);
    }

    [Fact]
    public void AVideoTargetResolvesItsUrlAndOpensTheVideoScreen()
    {
        SceneManager manager = Start(true);
        Open(3).OnAnyGameOptionClick(7);
        manager.CloudScanner.ShowTarget("poster2");
        EngineHost.Frame();
        Assert.Equal(10, Application.loadedLevel);
        // Option 7 with poster2 stores the target's video URL, loads level 10 and leaves time
        // running.
        Assert.Equal("http://video.example/videoplayback?id=video000001", manager.VideoToPlay);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheVideoScreenPlaysFullScreenThenGoesBackToScanning()
    {
        SceneManager manager = Start(false);
        manager.VideoToPlay = "movie.mp4";
        Open(10);
        // The video screen plays the stored file full screen, clears VideoToPlay and returns to
        // level 3.
        Assert.Contains("PlayFullScreenMovie movie.mp4", EngineHost.Log);
        Assert.Equal("", manager.VideoToPlay);
        Assert.Equal(3, Application.loadedLevel);
    }
}

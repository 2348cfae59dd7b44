using System.Collections.Generic;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SignUpTests
{
    /// <summary>
    /// Resets the host, plugs the server with the given app data and stores a user id only when
    /// storedUser is positive, so 0 means no stored user. It then builds the first scene and runs
    /// it to the next level.
    /// </summary>
    private static SceneManager StartRemote(string appData, int storedUser)
    {
        EngineHost.Reset();
        GameServer.Plug(appData);
        if (storedUser > 0)
            PlayerPrefs.SetInt("UserID", storedUser);
        SceneManager manager = Program.BuildFirstScene(false);
        Program.RunToNextLevel();
        return manager;
    }

    [Fact]
    public void AppDataComesFromTheServerOrFallsBackToTheLocalJsonOffline()
    {
        SceneManager online = StartRemote("{\"Trivia\":{\"Targets\":[{\"Name\":\"server\"}]}}", 0);
        Assert.Equal("server", SceneManager.AppData["Trivia"]["Targets"][0]["Name"].Value);
        Assert.True(online.InternetAccess);
        Assert.Equal(SceneManager.DataPhase.Loaded, online.jsonStatus);

        // The server's target name "server" is no longer returned, so "poster1" and the logged
        // exception show that the local JSON was loaded instead.
        SceneManager offline = Scene.Start(false);
        Assert.Equal("poster1", SceneManager.AppData["Trivia"]["Targets"][0]["Name"].Value);
        Assert.False(offline.InternetAccess);
        Assert.Contains("UnityException: Couldnt load json", EngineHost.Log);
    }

    [Fact]
    public void StoredUsersAndOfflineUsersGoToInstructionsNewOnlineUsersToSignUp()
    {
        SceneManager stored = StartRemote("{}", 7);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Same(stored, SceneManager.instance);
        // Unity's bool conversion is true while the object is alive.
        Assert.True(stored);

        Scene.Start(false);
        Assert.Equal(2, Application.loadedLevel);

        SceneManager first = Scene.Start(true);
        Assert.Equal(1, Application.loadedLevel);
        // A second manager is built while one already exists. After two frames it has been
        // destroyed, and the first one stays as the instance.
        SceneManager second = Program.BuildFirstScene(true);
        EngineHost.Frames(2);
        Assert.False(second);
        Assert.True(first);
        Assert.Same(first, SceneManager.instance);
        Assert.Equal(1, Application.loadedLevel);
    }

    /// <summary>The server answers sign-ups only over https.</summary>
    private static void HttpsOnly()
    {
        var net = EngineHost.Network;
        // Keeps the previous handler so that https requests still reach it, while every other URL
        // gets null.
        EngineHost.Network = (url, form) => url.StartsWith("https:") ? net(url, form) : null;
    }

    private static Dictionary<string, string> FacebookSignUp(string name)
    {
        SceneManager manager = Scene.Start(true);
        HttpsOnly();
        FB.Profile = new Dictionary<string, string> { { "id", "fb42" }, { "name", name }, { "email", "ana@mail.example" } };
        // The empty setup lambda leaves the button as built, and its click listener is wired by
        // hand.
        FBLoginButton login = Scene.Script<FBLoginButton>("FBLogin", b => { });
        login.GetComponent<Button>().onClick.AddListener(login.LoginToFacebook);
        // A cancelled login registers no one and stays on sign-up.
        FB.CancelNextLogin = true;
        EngineHost.Click(login.gameObject);
        EngineHost.Frame();
        Assert.True(Application.loadedLevel == 1 && GameServer.Users.Count == 0);
        EngineHost.Click(login.gameObject);
        EngineHost.Frame();
        Assert.Equal(2, Application.loadedLevel);
        // The first registered user gets id 1, and that id is also saved to PlayerPrefs.
        Assert.Equal(1, manager.UserID);
        Assert.Equal(1, PlayerPrefs.GetInt("UserID"));
        // Returns the only stored user so callers can check its fields.
        return Assert.Single(GameServer.Users);
    }

    [Fact]
    public void FacebookSignUpStoresTheUserFromTheProfileAndOpensInstructions()
    {
        Dictionary<string, string> user = FacebookSignUp("Ana Perez Gil");
        // "Ana Perez Gil" gives "Ana" as nombres and "Perez" as apellidos.
        Assert.Equal("Ana", user["nombres"]);
        Assert.Equal("Perez", user["apellidos"]);
        Assert.Equal("ana@mail.example", user["email"]);
        Assert.Equal("fb42", user["fbid"]);

        // A one-word name leaves apellidos empty. The helper runs again on a fresh scene, and its
        // own checks expect the server to be empty again.
        Assert.Equal("", FacebookSignUp("Ana")["apellidos"]);
    }

    [Fact]
    public void FormSignUpStoresTheAnsweredIdAndOpensInstructions()
    {
        SceneManager manager = Scene.Start(true);
        Scene.Player("Someone", 5);
        HttpsOnly();
        WWWForm form = new WWWForm();
        form.AddField("op", "add");
        form.AddField("nombres", "Luis");
        manager.SendSignUpData(form);
        EngineHost.Frame();
        // The user added by Scene.Player takes index 0, so "Luis" lands at index 1 with the
        // answered id 2.
        Assert.Equal("Luis", GameServer.Users[1]["nombres"]);
        Assert.Equal(2, manager.UserID);
        Assert.Equal(2, PlayerPrefs.GetInt("UserID"));
        Assert.Equal(2, Application.loadedLevel);
        // A failed request leaves the stored id as it was.
        EngineHost.Network = null;
        manager.SendSignUpData(form);
        EngineHost.Frame();
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("FormatException"));
        // No FormatException is logged, so the null response is never parsed as an id.
        Assert.Equal(2, manager.UserID);
    }

    [Fact]
    public void EachSoundPutsItsClipOnTheAudioSourceAndPlaysIt()
    {
        SceneManager manager = Scene.Start(true);
        AudioSource source = manager.GetComponent<AudioSource>();
        // All three sounds share one AudioSource, and each call swaps its clip before playing.
        manager.PlayBtnSound();
        Assert.Same(manager.BtnSound, source.clip);
        Assert.True(source.isPlaying);
        manager.PlayWinSound();
        Assert.Same(manager.WinSound, source.clip);
        manager.PlayLoseSound();
        Assert.Same(manager.LoseSound, source.clip);
    }

    [Fact]
    public void PointsGoToTheStoredUserOnlyWithInternetAccess()
    {
        SceneManager manager = Scene.Start(true);
        PlayerPrefs.SetInt("UserID", 9);
        manager.SendUserPointsAcquired(30, "MEM");
        manager.SendUserPointsAcquired(12, "MEM");
        // Points add up for the same user and code: 30 + 12 = 42 under (9, "MEM").
        Assert.Equal(42, GameServer.Points[System.Tuple.Create(9, "MEM")]);

        manager = Scene.Start(false);
        // Even with the server plugged, a manager without internet access records nothing.
        GameServer.Plug("{}");
        PlayerPrefs.SetInt("UserID", 9);
        manager.SendUserPointsAcquired(30, "MEM");
        Assert.Empty(GameServer.Points);
    }
}

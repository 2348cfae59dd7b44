// The start. Unity would load the first scene, whose one object is the SceneManager; this does the
// engine's part and no more: it builds that object as the scene holds it, runs frames until the
// app loads its next level, and prints the app data loaded and the level chosen.
// --server plugs in the game's server stand-in first; --remote turns LoadLocalJson off, so the app
// data comes from that server.
using System;
using System.Linq;
using Assets.Scripts;
using UnityEngine;

public static class Program
{
    public static SceneManager BuildFirstScene(bool loadLocalJson)
    {
        GameObject holder = new GameObject("SceneManager", typeof(AudioSource));
        holder.SetActive(false);
        SceneManager manager = holder.AddComponent<SceneManager>();
        manager.LocalJson = (TextAsset)Resources.Load("JSON/AppData");
        manager.LoadLocalJson = loadLocalJson;
        manager.BtnSound = new AudioClip { name = "BtnSound" };
        manager.WinSound = new AudioClip { name = "WinSound" };
        manager.LoseSound = new AudioClip { name = "LoseSound" };
        holder.SetActive(true);
        return manager;
    }

    /// <summary>Runs frames until the app leaves level 0, a hundred at most.</summary>
    public static void RunToNextLevel()
    {
        for (int i = 0; i < 100 && Application.loadedLevel == 0; i++)
            EngineHost.Frame();
    }

    public static void Main(string[] args)
    {
        if (args.Contains("--server"))
            GameServer.Plug(((TextAsset)Resources.Load("JSON/AppData")).text);
        SceneManager manager = BuildFirstScene(!args.Contains("--remote"));
        RunToNextLevel();
        Console.WriteLine("App data loaded: " + SceneManager.AppData);
        Console.WriteLine("Internet access: " + manager.InternetAccess);
        Console.WriteLine("Next level: " + Application.loadedLevel);
    }
}

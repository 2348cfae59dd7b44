// The shared test helper: starts the app as the example does and builds scene objects the way a
// scene holds them (inactive while their fields are set, then activated).
using System;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Scene
{
    /// <summary>A fresh run of the first scene, with the game's server plugged in or not.</summary>
    public static SceneManager Start(bool online)
    {
        EngineHost.Reset();
        if (online)
            GameServer.Plug(((TextAsset)Resources.Load("JSON/AppData")).text);
        SceneManager manager = Program.BuildFirstScene(false);
        Program.RunToNextLevel();
        return manager;
    }

    public static GameObject Obj(string name, GameObject parent = null, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static T Obj<T>(string name, GameObject parent = null) where T : Component
    {
        return Obj(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>A script on a new object, its fields set by setup before the object wakes.</summary>
    public static T Script<T>(string name, Action<T> setup, GameObject parent = null) where T : Component
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        T script = go.AddComponent<T>();
        setup(script);
        go.SetActive(true);
        return script;
    }

    public static Sprite Picture(int width, int height, Color color)
    {
        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels(new Color[width * height].Select(c => color).ToArray());
        return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    public static Sprite[] Pics(int n, int size = 2) => Enumerable.Range(0, n).Select(i => Picture(size, size, Color.white)).ToArray();

    /// <summary>A player registered on the server stand-in with points in the global game.</summary>
    public static int Player(string nombres, int puntaje)
    {
        WWWForm user = new WWWForm();
        user.AddField("op", "add");
        user.AddField("nombres", nombres);
        int id = int.Parse(new WWW("http://backend.example/app/ws/usuarios.php", user).text);
        WWWForm points = new WWWForm();
        points.AddField("op", "add");
        points.AddField("id_usuarios", id);
        points.AddField("puntaje", puntaje);
        points.AddField("juego", "GLB");
        new WWW("http://ranking.example/ws/ranking.php", points);
        return id;
    }
}

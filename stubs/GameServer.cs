// Stand-in for the game's server, in memory: usuarios.php, ranking.php, Json/AppData2.json and the
// images, answered under the host names that the scripts use once Plug() puts it on the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

public static class GameServer
{
    private static readonly string[] Hosts = { "backend.example", "ranking.example", "ranking-server.example" };
    /// <summary>The registered users, each with its fields and its "id".</summary>
    public static readonly List<Dictionary<string, string>> Users = new List<Dictionary<string, string>>();
    /// <summary>Each user's total per game: (user id, game code) to points.</summary>
    public static readonly Dictionary<Tuple<int, string>, int> Points = new Dictionary<Tuple<int, string>, int>();
    /// <summary>What Json/AppData2.json answers.</summary>
    public static string AppData = "{}";

    public static void Plug(string appData)
    {
        Users.Clear();
        Points.Clear();
        AppData = appData;
        EngineHost.Network = Answer;
    }

    private static byte[] Answer(string url, WWWForm form)
    {
        Uri uri = new Uri(url);
        if (!Hosts.Contains(uri.Host)) return null;
        string path = uri.AbsolutePath;
        Dictionary<string, string> f = form.fields;
        string text = null;
        if (path.EndsWith("/usuarios.php") && f["op"] == "add")
        {
            Dictionary<string, string> user = new Dictionary<string, string>(f);
            user.Remove("op");
            user["id"] = (Users.Count + 1).ToString();
            Users.Add(user);
            text = user["id"];
        }
        else if (path.EndsWith("/ranking.php")) text = Ranking(f);
        else if (path.EndsWith("/Json/AppData2.json")) text = AppData;
        else if (path.EndsWith(".png") || path.EndsWith(".jpg")) return new Texture2D(64, 32).EncodeToPNG();
        return text == null ? null : Encoding.UTF8.GetBytes(text);
    }

    private static string Ranking(Dictionary<string, string> f)
    {
        switch (f["op"])
        {
            case "add":
                Tuple<int, string> key = Tuple.Create(int.Parse(f["id_usuarios"]), f["juego"]);
                Points[key] = (Points.TryGetValue(key, out int total) ? total : 0) + int.Parse(f["puntaje"]);
                return "1";
            case "getbygame":
                var rows = Points.Where(p => p.Key.Item2 == f["juego"]).OrderByDescending(p => p.Value).Select(p => new
                {
                    id_usuarios = new { id = p.Key.Item1.ToString(), nombres = Users.Where(u => u["id"] == p.Key.Item1.ToString()).Select(u => u["nombres"]).FirstOrDefault() ?? "" },
                    puntaje = p.Value.ToString()
                }).ToList();
                return rows.Count == 0 ? "0" : JsonSerializer.Serialize(rows);
            case "getbyusergame":
                return Points.TryGetValue(Tuple.Create(int.Parse(f["id_usuarios"]), f["juego"]), out int points) ? "{\"puntaje\":\"" + points + "\"}" : "0";
        }
        return null;
    }
}

/*
 * Drives the slider-puzzle game end to end on the engine host. Build starts the first scene online
 * or offline and can register a player with points. It sets up a 1000×1000 screen, a camera one
 * world unit tall, a 90×90 picture, SliderMain with its DemoSlide, and a SliderPuzzleScript whose
 * two result panels come from Panel. Each test then runs frames or seconds, taps screen cells or
 * calls the script's buttons. It checks the board, texts, server points, sounds and loaded level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PuzzleTests
{
    static GameObject puzzle;
    static SliderMain main;
    static MeshRenderer grid;
    static AudioSource music;
    static string Sound => SceneManager.instance.GetComponent<AudioSource>().clip.name;

    static SliderPuzzleScript Build(bool online, int points = 0)
    {
        Scene.Start(online);
        // Only a positive score registers a player and stores its id as UserID; with 0 no id is
        // stored.
        if (points > 0) PlayerPrefs.SetInt("UserID", Scene.Player("Bea", points));
        Screen.width = Screen.height = 1000;
        var cam = Scene.Obj<Camera>("Camera");
        (cam.orthographicSize, cam.tag) = (0.5f, "MainCamera");
        (music = Scene.Obj<AudioSource>("Canvas")).Play();
        grid = Scene.Obj<MeshRenderer>("grid", puzzle = Scene.Obj("puzzle"));
        var picture = Scene.Picture(90, 90, Color.white).texture;
        // Blanks the 30×30 top-left block (x 0–29, y 60–89) with all-zero pixels, so the first
        // piece's slice can be told apart from the white rest.
        picture.SetPixels32(0, 60, 30, 30, new Color32[900]);
        main = Scene.Script<SliderMain>("Slider", m => (m.puzzle, m.grid) = (new Material { mainTexture = picture }, new Material()));
        main.gameObject.AddComponent<DemoSlide>().puzzle = puzzle;
        return Scene.Script<SliderPuzzleScript>("Game", s => (s.puzzleController, s.TimeText, s.txtPoints, s.PuzzlePreview, s.BgWin, s.BgLose) =
            (main.GetComponent<DemoSlide>(), Scene.Obj<Text>("Time"), Scene.Obj<Text>("Points"), Scene.Obj<RawImage>("Preview").gameObject, Panel(), Panel()));
    }

    static GameObject Panel()
    {
        var p = Scene.Obj<Image>("Panel").gameObject;
        Scene.Obj<Text>("CurrentPoints", p);
        Scene.Obj<Text>("CurrentRank", p);
        return p;
    }

    // Image, points and rank; null where hidden.
    static string[] Shown(GameObject p) => new[] { p.GetComponent<Image>().enabled ? "" : null }
        .Concat(new[] { 0, 1 }.Select(i => p.transform.GetChild(i).GetComponent<Text>()).Select(t => t.enabled ? t.text : null)).ToArray();

    [Fact]
    public void StartReadsRankAndPointsOrTellsWhyNot()
    {
        // 120 ranks the registered player first of one, 0 runs online with nobody registered, and
        // -1 runs offline; the score shown is clamped to 0.
        foreach (var (points, rank) in new[] { (120, "Eres 1 de 1"), (0, "Aun no estas en el ranking de este juego"), (-1, "Conexion a internet no disponible") })
        {
            var game = Build(points >= 0, points);
            Assert.False(game.PuzzlePreview.activeSelf);
            // Before any frame both panels are fully hidden, three nulls each.
            Assert.Equal(new string[6], Shown(game.BgWin).Concat(Shown(game.BgLose)));
            EngineHost.Frames(2);
            game.GameFinished(true);
            Assert.Equal(new[] { "", "Puntaje: " + Math.Max(points, 0), rank }, Shown(game.BgLose));
        }
    }

    [Fact]
    public void TapsBesideTheGapSolveTheShuffledPicture()
    {
        var game = Build(false);
        EngineHost.Frame();
        Assert.Same(main.grid, grid.material);
        var b = "888888888".ToCharArray();
        for (int i = 0; i < 8; i++)
        {
            var t = puzzle.transform.Find("pieza" + i);
            // Pieces sit a third of a unit apart, so 3x is the column offset and -9y three times
            // the row offset: top-left (-1/3, 1/3) gives 4 - 1 - 3 = 0 and bottom-right gives 8.
            // The cell no piece fills keeps '8', the gap.
            b[(int)Math.Round(4 + 3 * t.localPosition.x - 9 * t.localPosition.y)] = (char)('0' + i);
            // Pixel 899 is the top-right of a 30×30 tile; only piece 0, cut from the blanked
            // corner, reads red 0.
            Assert.Equal(i == 0 ? 0 : 1, ((Texture2D)t.GetComponent<MeshRenderer>().material.mainTexture).GetPixels()[899].r);
        }
        void Tap(int c)
        {
            // Cell centres in screen pixels with rows counted from the top, so cell 0 is at
            // (166.7, 833.3).
            EngineHost.Tap(new Vector2((c % 3 + 0.5f) * 1000 / 3, (2.5f - c / 3) * 1000 / 3));
            EngineHost.Frame();
        }
        string goal = "012345678", start = new string(b);
        // Taps the gap, then its mirror through the centre, which is never beside the gap
        // (distance 0, 2 or 4). The solve below starts from the board read before these taps, so
        // it relies on them moving nothing.
        Tap(start.IndexOf('8'));
        Tap(8 - start.IndexOf('8'));
        // Breadth-first from the solved board (cell to tile, 8 the gap).
        var next = new Dictionary<string, string> { [goal] = null };
        // next maps each reached board to its neighbour one step nearer the goal, and the search
        // stops once the start is reached. A start that cannot be reached from the goal would
        // empty the queue and make Dequeue throw.
        for (var queue = new Queue<string>(new[] { goal }); !next.ContainsKey(start);)
        {
            string s = queue.Dequeue(), n;
            int g = s.IndexOf('8');
            // A cell at Manhattan distance 1 from the gap can slide. The three Replace calls swap
            // the gap and that tile through '_', which works because each digit appears once, and
            // TryAdd keeps only the first, shortest path.
            for (int c = 0; c < 9; c++)
                if (Math.Abs(c / 3 - g / 3) + Math.Abs(c % 3 - g % 3) == 1 && next.TryAdd(n = s.Replace('8', '_').Replace(s[c], '8').Replace('_', s[c]), s))
                    queue.Enqueue(n);
        }
        // In next[s] the gap sits where the moving tile was in s, so tapping that cell makes the
        // one slide that follows the path.
        for (string s = start; s != goal; s = next[s]) Tap(next[s].IndexOf('8'));
        Assert.Equal(2, game.Nivel);
    }

    [Fact]
    public void SolvesCutBiggerBoardsWithLessTimeAndAddPoints()
    {
        var game = Build(false);
        // Level n shows (n+2)² children, its pieces plus the grid, and adds 50n points. For n = 2
        // the expected line is "16 Puntaje: 100 04 : 14", which is 254 seconds left.
        for (int n = 2, points = 0, left; n <= 5; n++)
        {
            EngineHost.RunFor(10);
            game.SS();
            EngineHost.Frames(2);
            points += 50 * n;
            left = 344 - 45 * n;
            Assert.Equal($"{(n + 2) * (n + 2)} Puntaje: {points} {left / 60:00} : {left % 60:00}", $"{puzzle.transform.childCount} {game.txtPoints.text} {game.TimeText.text}");
        }
    }

    [Fact]
    public void TimeOutLosesLevelFiveWinsAndPointsAreSent()
    {
        foreach (bool lose in new[] { true, false })
        {
            var game = Build(true, 120);
            EngineHost.Frames(2);
            for (int i = 0; i < (lose ? 1 : 5); i++) { game.SS(); EngineHost.Frame(); }
            if (lose) EngineHost.RunFor(256);
            // Win: 120 + 50·(2+3+4+5+6) = 1120 after five solves. Lose: one solve gives 120 + 100
            // = 220, and 256 seconds outlast the 254 that level 2 shows in the test above.
            int total = lose ? 220 : 1120;
            // Id 1 is the one player Build registered; GLB is the game that Scene.Player scores.
            Assert.Equal(total, GameServer.Points[Tuple.Create(1, "GLB")]);
            Assert.False(grid.enabled || music.isPlaying);
            Assert.Equal(lose ? "LoseSound" : "WinSound", Sound);
            Assert.Equal(new[] { "", "Puntaje: " + total, "Eres 1 de 1" }, Shown(lose ? game.BgLose : game.BgWin));
        }
    }

    [Fact]
    public void PreviewGridButtonSoundAndMenu()
    {
        var game = Build(false);
        EngineHost.Frame();
        game.ShowPreview();
        game.HideGrid();
        Assert.True(game.PuzzlePreview.activeSelf && !grid.enabled);
        Assert.Same(main.puzzle.mainTexture, game.PuzzlePreview.GetComponent<RawImage>().texture);
        game.ShowGrid();
        game.PlayBtnSound();
        Assert.True(grid.enabled && Sound == "BtnSound");
        game.ReturnToMenu();
        EngineHost.Frame();
        // Returning to the menu loads level 3 after one frame.
        Assert.Equal(3, Application.loadedLevel);
    }
}

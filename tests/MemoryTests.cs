/*
 * Plays the two memory games through the scene host. MemoryGame tests build a face-down card
 * prefab and a grid through Memory, then click cards, running 32 frames after each so the flip
 * completes. MemoriaScript tests wire an AppController with six card objects, each with a face
 * image as its first child, and tap those with MouseDown. Online runs register two players, the
 * current one at 600 points, so results are checked against GameServer.Points and the rank text.
 * The static app field holds the last AppController built and is read by Tap and Lit.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

public class MemoryTests
{
    static AppController app;

    static GameObject Start(bool online)
    {
        Scene.Start(online);
        // The current player is stored under UserID with 600 points, above the other player's 500,
        // so a win ranks first of two.
        if (online) { Scene.Player("Ana", 500); PlayerPrefs.SetInt("UserID", Scene.Player("Me", 600)); }
        return Scene.Obj("Canvas", null, typeof(AudioSource));
    }

    static MemoryGame Memory(bool online)
    {
        GameObject c = Start(online), card = Prefab("Card", typeof(Image), typeof(Button), typeof(CardScript));
        card.GetComponent<CardScript>().phase = CardScript.CardPhase.back;
        // Builds an end panel whose first two children are the points and rank texts that Panel
        // reads by index.
        GameObject End() { GameObject p = Scene.Obj("Bg", c); Scene.Obj<Text>("CurrentPoints", p); Scene.Obj<Text>("CurrentRank", p); return p; }
        MemoryGame g = Scene.Script<MemoryGame>("Game", m =>
        {
            m.cardPrefab = card; m.CardsBack = Scene.Pics(1)[0];
            m.CardImages = Scene.Pics(6);
            m.CardsPanel = Scene.Obj("P", c, typeof(GridLayoutGroup));
            m.PointsField = T(c); m.TimeField = T(c); m.LevelField = T(c);
            m.ComodinButton = Scene.Obj<Button>("Comodin", c); m.bgWin = End(); m.bgLose = End();
        }, c);
        // The helper button is wired to useComodin here, so clicking it in the tests reaches the
        // game.
        g.ComodinButton.onClick.AddListener(g.useComodin);
        Frames(2);
        return g;
    }

    /// <summary>
    /// Cards still face down, optionally limited to one cardID; the default of -1 means any id.
    /// </summary>
    static CardScript[] Down(MemoryGame g, int id = -1) => g.cards.Select(c => c.GetComponent<CardScript>()).Where(c => c.phase == CardScript.CardPhase.back && (id < 0 || c.cardID == id)).ToArray();

    static void Flip(Component c) { Click(c.gameObject); Frames(32); }

    /// <summary>
    /// Concatenates activeSelf with the panel's two texts, giving, for example, "TruePuntaje: 0…".
    /// </summary>
    static string Panel(GameObject p) => p.activeSelf + p.transform.GetChild(0).GetComponent<Text>().text + p.transform.GetChild(1).GetComponent<Text>().text;

    static string Sound() { AudioSource s = SceneManager.instance.GetComponent<AudioSource>(); return s.isPlaying + s.clip.name; }

    static int Sent() => GameServer.Points[System.Tuple.Create(2, "GLB")];

    static Text T(GameObject c) => Scene.Obj<Text>("T", c);

    [Fact]
    public void MemoryGameDealsEachLevelFaceDownInShuffledPlaces()
    {
        MemoryGame g = Memory(false);
        // Level 1 deals three pairs, ids 0 to 2.
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 2 }, Down(g).Select(c => c.cardID).OrderBy(i => i));
        Assert.All(g.cards, c => Assert.Same(g.CardsBack, c.GetComponent<Image>().sprite));
        // The cards list and the panel's child order differ, so the places are shuffled.
        Assert.NotEqual(g.cards, g.CardsPanel.transform.Cast<Transform>().Select(t => t.gameObject));
        Assert.Equal("60Puntaje: 0Nivel: 1", g.secondsForLevel + g.PointsField.text + g.LevelField.text);
        // Each row is level, face-down count, seconds and panel child count: level 4 gives 10
        // cards and 30 s, and level 5 gives 12 cards and 25 s.
        foreach (int[] l in new[] { new[] { 4, 10, 30, 11 }, new[] { 5, 12, 25, 12 } })
        {
            g.level = l[0]; g.InitLevel(); Frame();
            Assert.Equal(l.Skip(1), new[] { Down(g).Length, g.secondsForLevel, g.CardsPanel.transform.childCount });
        }
    }

    [Fact]
    public void MemoryGameClickFlipsACardWithASoundAndTheSecondFlipJudgesThePair()
    {
        MemoryGame g = Memory(false);
        CardScript a = Down(g, 0)[0], b = Down(g, 1)[0];
        Click(a.gameObject); RunFor(0.6f);
        // While a card flips, every card is locked.
        Assert.All(g.cards, c => Assert.False(c.GetComponent<Button>().interactable));
        Assert.Same(a.front, a.GetComponent<Image>().sprite);
        Assert.Equal("TrueBtnSound", Sound());
        Frames(20); Flip(b); Flip(b);
        Assert.Equal(6, Down(g).Length);
        Flip(a); Flip(Down(g, 0)[0]);
        // Matching the two id-0 cards scores 30 and leaves 4 face down.
        Assert.Equal("4Puntaje: 30", Down(g).Length + g.PointsField.text);
    }

    [Fact]
    public void MemoryGameMatchedPairStaysLockedAndScoresOnce()
    {
        MemoryGame g = Memory(false);
        CardScript[] pair = Down(g, 0);
        Flip(pair[0]); Flip(pair[1]); Flip(Down(g)[0]);
        Assert.All(pair, c => Assert.False(c.GetComponent<Button>().interactable));
        Flip(pair[0]);
        // Clicking a matched card again leaves it face up, and the score stays at 30.
        Assert.Equal("frontPuntaje: 30", pair[0].phase + g.PointsField.text);
    }

    [Fact]
    public void MemoryGameClearedByClicksWinsWithTheHelperOnceOnLevelsFourAndFive()
    {
        MemoryGame g = Memory(true);
        string helped = "";
        // Uses the helper whenever it is enabled, and otherwise flips every face-down card of the
        // first card's id. The helper removes exactly one pair, and "45" shows it is offered once
        // on level 4 and once on level 5.
        while (g.gamePhase == MemoryGame.MemoryPhase.playing)
        {
            int down = Down(g).Length;
            if (g.ComodinButton.interactable)
            { helped += g.level; Flip(g.ComodinButton); Assert.Equal(down - 2, Down(g).Length); }
            else foreach (CardScript c in Down(g, Down(g)[0].cardID)) Flip(c);
        }
        Assert.Equal("45", helped);
        // The final 2790 ranks first of two, ahead of the 500.
        Assert.Equal("TruePuntaje: 2790Eres 1 de 2", Panel(g.bgWin));
        Assert.Equal(2790, Sent());
        Assert.Equal("TrueWinSound", Sound());
    }

    [Fact]
    public void MemoryGameRunningOutOfTimeLosesThenReturnsToTheMenu()
    {
        MemoryGame g = Memory(false);
        // Level 1 allows 60 seconds, and offline the rank line reports no connection.
        RunFor(60);
        Assert.Equal("TruePuntaje: 0Conexion a internet no disponible", Panel(g.bgLose));
        Assert.Equal("TrueLoseSound", Sound());
        g.ReturnToMenu(); Frame();
        Assert.Equal(3, Application.loadedLevel);
    }

    static MemoriaScript Memoria(bool online)
    {
        GameObject c = Start(online), stars = Scene.Obj("Stars", c);
        GameObject[] cards = Enumerable.Range(0, 6).Select(i => Scene.Obj("F", c)).ToArray();
        Sprite[] pics = Scene.Pics(3);
        // Card i shows pics[i / 2], so cards 0–1, 2–3 and 4–5 are pairs; card 3, for example, gets
        // pics[1].
        for (int i = 0; i < 6; i++) Scene.Obj("Anverso", cards[i], typeof(Image), typeof(AnversoController)).GetComponent<Image>().sprite = pics[i / 2];
        GameObject Off() { GameObject g = Scene.Obj("Bg", c); g.SetActive(false); return g; }
        app = Scene.Script<AppController>("AppController", a => { a.Fichas = cards; a.Puntaje = T(c); a.Nivel = T(c); a.Tiempo = T(c); a.FondoGanar = Off(); a.FondoPerder = Off(); });
        for (int i = 0; i < 3; i++) Scene.Obj<Image>("starActive" + i, stars).enabled = false;
        MemoriaScript m = Scene.Script<MemoriaScript>("M", s => { s.appController = app; s.Stars = stars; s.TxtTime = T(c); s.WinTxt = T(c); s.LoseTxt = T(c); s.RankWinTxt = T(c); s.RankLoseTxt = T(c); });
        Frame();
        return m;
    }

    static void Tap(params int[] cards)
    {
        foreach (int i in cards) MouseDown(app.Fichas[i].transform.GetChild(0).gameObject);
        Frame();
    }

    /// <summary>
    /// Nine digits: the six card faces, then the three stars, with 1 where the image is enabled.
    /// </summary>
    static string Lit(MemoriaScript m) => string.Concat(app.Fichas.Select(f => f.transform.GetChild(0)).Concat(m.Stars.transform.Cast<Transform>()).Select(x => x.GetComponent<Image>().enabled ? 1 : 0));

    [Fact]
    public void MemoriaPlaysPairsAndLevelsWithStarsAndTimeToAWin()
    {
        MemoriaScript m = Memoria(false);
        Tap(0, 2);
        // Cards 0 and 2 are no pair. Both faces show, and after 1.5 s they are hidden again, with
        // one second gone from the clock.
        Assert.Equal("101000000", Lit(m));
        RunFor(1.5f);
        Assert.Equal("000000000 00:59", Lit(m) + " " + m.TxtTime.text);
        Tap(0, 1); Tap(2, 3);
        // Two pairs keep four faces lit and two stars on, for 20 points. The third pair starts
        // level 2 and clears everything.
        Assert.Equal("111100110 20", Lit(m) + " " + app.Puntaje.text);
        Tap(4, 5);
        Assert.Equal("000000000 2", Lit(m) + " " + app.Nivel.text);
        for (int l = 0; l < 2; l++) { Tap(0, 1); Tap(2, 3); Tap(4, 5); }
        Assert.Equal("Puntaje: 180Aun no estas en el ranking de este juego", m.WinTxt.text + m.RankWinTxt.text);
        Assert.True(app.FondoGanar.activeSelf && !app.Fichas.Any(f => f.activeSelf));
        Assert.Equal("TrueWinSound", Sound());
    }

    [Fact]
    public void MemoriaTimeOutEndsOnceWithTheRankAndSendsTheScore()
    {
        MemoriaScript m = Memoria(true);
        Tap(0, 1);
        RunFor(60);
        Assert.Equal("Puntaje: 10Eres 1 de 2", m.LoseTxt.text + m.RankLoseTxt.text);
        Assert.True(app.FondoPerder.activeSelf && !app.Fichas.Any(f => f.activeSelf));
        Assert.Equal("TrueLoseSound", Sound());
        // Setting GameWin after the loss must not show the win panel as well.
        app.GameWin = true; Frame();
        Assert.False(app.FondoGanar.activeSelf);
        m.SendUserPoints();
        // 610 is 10 above the 600 the player was registered with.
        Assert.Equal(610, Sent());
        m.ReturntoMain(); Frame();
        Assert.Equal(3, Application.loadedLevel);
    }
}

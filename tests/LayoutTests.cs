/*
 * Checks the layout scripts and the neon screen in scenes built through Scene and EngineHost. Box
 * makes an object of a given sizeDelta to act as parent, a script is attached under it, frames are
 * run, and sizes and positions are read back from sizeDelta and localPosition. Tests that need no
 * app state call EngineHost.Reset instead of Scene.Start.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
    /// <summary>
    /// The cast relies on Obj giving objects a RectTransform.
    /// </summary>
    private static GameObject Box(string name, float w, float h)
    {
        GameObject go = Scene.Obj(name);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        return go;
    }

    private static Vector2 Size(Component c) { return ((RectTransform)c.transform).sizeDelta; }

    [Fact]
    public void NeonLightTapOverBgSwapsTheShownOneAndReturnToMenuLoadsLevel3()
    {
        Scene.Start(false);
        Scene.Obj("Camera", null, typeof(Camera)).tag = "MainCamera";
        GameObject a = Scene.Obj("A"), b = Scene.Obj("B");
        a.SetActive(false); b.SetActive(false);
        NeonLight neon = Scene.Script<NeonLight>("Neon", n =>
        {
            Scene.Obj("Bg", n.gameObject, typeof(MeshRenderer), typeof(MeshCollider));
            n.prefs = new[] { a, b };
            n.bgMaterials = new[] { new Material(), null };
        });
        Assert.Same(neon.bgMaterials[0], neon.transform.Find("Bg").GetComponent<MeshRenderer>().material);
        Assert.True(a.activeSelf && !b.activeSelf);
        // The first tap on Bg switches from A to B. The second tap on Bg brings A back, and the
        // tap off Bg changes nothing.
        EngineHost.Tap(new Vector2(360, 640));
        EngineHost.Frame();
        Assert.True(!a.activeSelf && b.activeSelf);
        EngineHost.Tap(new Vector2(400, 600));
        EngineHost.Frames(2);
        EngineHost.Tap(Vector2.zero); // off Bg
        EngineHost.Frame();
        Assert.True(a.activeSelf && !b.activeSelf);
        neon.ReturnToMenu();
        EngineHost.Frame();
        Assert.Equal(3, Application.loadedLevel);
    }

    [Fact]
    public void ContentLoaderSizesTheSliderAndPlacesEachBannerThenRunsTime()
    {
        SceneManager manager = Scene.Start(true);
        ContentLoader loader = Scene.Script<ContentLoader>("Content", c =>
        {
            c.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 10;
            c.SliderBanner = EngineHost.Prefab("SliderBanner", typeof(Image), typeof(LayoutElement));
        }, Scene.Obj("Viewport", Box("ScrollView", 720, 400)));
        // Two 720-wide banners plus one 10-pixel gap give 1450. Time is paused while the slides
        // load.
        Assert.True(Size(loader).x == 1450 && Time.timeScale == 0);
        EngineHost.Frames(2);
        Assert.Equal(2, loader.transform.childCount);
        foreach (Transform banner in loader.transform)
        {
            Rect r = banner.GetComponent<Image>().sprite.rect;
            // Each banner gets a 64×32 sprite, and its minimum width is the 720 of the scroll
            // view.
            Assert.True(r.width == 64 && r.height == 32 && banner.GetComponent<LayoutElement>().minWidth == 720);
        }
        // Once both banners are placed, time runs again and the manager's debugger reads
        // "SlidesLOADED".
        Assert.True(Time.timeScale == 1 && manager.debugger == "SlidesLOADED");
    }

    [Fact]
    public void PercentageStretchTakesTheParentLessThePercentagesCentred()
    {
        EngineHost.Reset();
        PercentageStretch s = Scene.Script<PercentageStretch>("Panel", p =>
        {
            p.LeftPercentage = 10; p.RightPercentage = 30; p.TopPercentage = 20;
        }, Box("Parent", 1000, 800));
        EngineHost.Frame();
        // Width 1000 × (1 − 0.10 − 0.30) = 600 and height 800 × (1 − 0.20) = 640. The centre moves
        // by (10 − 30)/2 % of 1000 = −100 and by −20/2 % of 800 = −80.
        Assert.Equal(new Vector2(600, 640), Size(s));
        Assert.Equal(new Vector3(-100, -80, 0), s.transform.localPosition);
    }

    [Fact]
    public void PreferredOrScreenSizesWinAndTheAspectFollowsTheScreenShape()
    {
        EngineHost.Reset();
        Box("Canvas", 720, 1280).tag = "MainCanvas";
        PercentageStretch s = Scene.Script<PercentageStretch>("Panel", p =>
        {
            p.PrefferedWidth = 300; p.UseScreenHeight = true;
            p.PreserveAspect = true; p.PortraitAspect = 0.5f; p.LandscapeAspect = 2;
        }, Box("Parent", 1000, 800));
        EngineHost.Frame();
        AspectRatioFitter fitter = s.GetComponent<AspectRatioFitter>();
        // The preferred width of 300 overrides the parent's, and the height is the 1280 of
        // MainCanvas. The 720×1280 screen is portrait, so the fitter uses 0.5.
        Assert.Equal(new Vector2(300, 1280), Size(s));
        Assert.True(fitter.enabled && fitter.aspectRatio == 0.5f);
        // A landscape screen switches the ratio to LandscapeAspect, and a LandscapeAspect of 0
        // turns the fitter off.
        Screen.width = 1280; Screen.height = 720;
        EngineHost.Frame();
        Assert.Equal(2, fitter.aspectRatio);
        s.LandscapeAspect = 0;
        EngineHost.Frame();
        Assert.False(fitter.enabled);
    }

    [Fact]
    public void CircInOutGrowsThePanelFromNothingToPastItsParentInOneSecond()
    {
        EngineHost.Reset();
        CircInOutBlackScreen circ = Scene.Script<CircInOutBlackScreen>("Black",
            c => c.gameObject.AddComponent<PercentageStretch>(), Box("Parent", 1000, 800));
        EngineHost.Frames(2);
        Assert.True(Size(circ).x < 10);
        EngineHost.Frames(14);
        Assert.True(Size(circ).x < 100); // easeInExpo: still small at half time
        EngineHost.RunFor(1);
        // After one second the panel is twice its 1000×800 parent.
        Assert.Equal(new Vector2(2000, 1600), Size(circ));
    }
}

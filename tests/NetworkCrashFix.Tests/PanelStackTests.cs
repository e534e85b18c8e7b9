// Tests of PanelStack, driven through the stand-ins as the engine would.
using System;
using OnTogetherMods.Shared;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PanelStackTests
{
    // PanelStack keeps its state in the AppDomain: each test starts clean.
    public PanelStackTests()
    {
        foreach(string key in new[] { "OnTogetherMods.PanelStack.Panels",
            "OnTogetherMods.PanelStack.Hidden", "OnTogetherMods.IconBar.Rect" })
            AppDomain.CurrentDomain.SetData(key, null);
        Screen.SetResolution(1920, 1080, false);
        SceneManager.LoadScene(0);
        MonoSingleton<UIManager>.I = null;
    }

    [Fact]
    public void PanelsPlacedInOneFrameStackByOrder()
    {
        Time.frameCount = 100;
        Rect song = PanelStack.Place("song", PanelStack.SongPlayerOrder, new Vector2(300, 100));
        Rect photo = PanelStack.Place("photo", PanelStack.PhotoModeOrder, new Vector2(200, 50));

        // The panel's right edge sits at 85% of the 1920 reference width, 1632, and its bottom 20
        // above the 1080 bottom, at 1060.
        Assert.Equal(1920 * 0.85f - 200, photo.x);
        Assert.Equal(1060 - 50, photo.y);
        Assert.Equal(1920 * 0.85f - 300, song.x);
        // Placed first, but still above the smaller order once both are placed.
        song = PanelStack.Place("song", PanelStack.SongPlayerOrder, new Vector2(300, 100));
        // The smaller order sits at the bottom, so song moves above photo: 1060 - 50 - 10 - 100 =
        // 900, with 10 between panels.
        Assert.Equal(1060 - 50 - 10 - 100, song.y);
    }

    [Fact]
    public void PlaceBreaksTiesByIdDropsStalePanelsAndKeepsTheMargin()
    {
        Time.frameCount = 200;
        PanelStack.Place("b.low", 0, new Vector2(300, 100));
        PanelStack.Place("b.tie1", 10, new Vector2(200, 50));
        // Equal orders fall back to the id: b.low fills 100 plus the 10 gap, then b.tie1 fills 50
        // plus 10, so b.tie2 sits at 1060 - 110 - 60 - 40 = 850.
        Assert.Equal(1060 - 40 - 110 - 60, PanelStack.Place("b.tie2", 10, new Vector2(200, 40)).y);
        Assert.Equal(1060 - 50 - 110, PanelStack.Place("b.tie1", 10, new Vector2(200, 50)).y);

        // b.low was last placed on frame 200: it keeps its slot through 202.
        Time.frameCount = 202;
        // Two frames after its last Place, b.low still holds the bottom slot.
        Assert.Equal(1060 - 50 - 110, PanelStack.Place("b.tie1", 10, new Vector2(200, 50)).y);
        Time.frameCount = 203;
        // Three frames after its last Place, b.low is dropped and b.tie1 falls to the bottom.
        Assert.Equal(1060 - 50, PanelStack.Place("b.tie1", 10, new Vector2(200, 50)).y);

        // 1632 - 1800 would be -168, so x is held at the 20 margin instead.
        Assert.Equal(20, PanelStack.Place("b.wide", 90, new Vector2(1800, 50)).x);
    }

    [Fact]
    public void PlaceGivesWayToARecentIconBarThatReachesThePanel()
    {
        // Screen pixels at half the reference scale: the panel's right edge is at 1632.
        Screen.SetResolution(3840, 2160, false);
        Time.frameCount = 300;
        // Each bar is screen x, y, width, height and the frame it was recorded on. Halved, the
        // first bar starts at x 1640 and y 900, close enough to the panel's edge at 1632 that the
        // panel rises to 900 - 10 - 100. A bar recorded three frames earlier, or one starting at x
        // 1645, is ignored, and the panel stays at 1060 - 100.
        foreach(var (barX, barFrame, y) in new[] { (3280, 300, 890 - 100), (3280, 297, 960), (3290, 300, 960) })
        {
            AppDomain.CurrentDomain.SetData("OnTogetherMods.IconBar.Rect",
                new double[] { barX, 1800, 400, 80, barFrame });
            Assert.Equal(y, PanelStack.Place("c.panel", 0, new Vector2(300, 100)).y);
        }
    }

    [Fact]
    public void HiddenFollowsTheGameUIInTheWorldSceneOnceAFrame()
    {
        var ui = new UIManager();
        var eye = typeof(UIManager).GetField("_hideUIState",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        eye.SetValue(ui, HideUIState.Hidden);
        MonoSingleton<UIManager>.I = ui;
        SceneManager.LoadScene(2);
        Time.frameCount = 400;
        Assert.True(PanelStack.Hidden);

        eye.SetValue(ui, HideUIState.Show);
        // Hidden is worked out once per frame, so the change is not seen until frame 401.
        Assert.True(PanelStack.Hidden);
        Time.frameCount = 401;
        Assert.False(PanelStack.Hidden);

        eye.SetValue(ui, HideUIState.Hidden);
        SceneManager.LoadScene(1);
        Time.frameCount = 402;
        // Scene 1 is not the world scene, so the game's hidden UI is ignored.
        Assert.False(PanelStack.Hidden);
        SceneManager.LoadScene(2);
        MonoSingleton<UIManager>.I = null;
        Time.frameCount = 403;
        // With no UI manager, Hidden is false even in scene 2.
        Assert.False(PanelStack.Hidden);
    }

    [Fact]
    public void HideForCaptureHidesThisFrameAndTheNext()
    {
        Time.frameCount = 500;
        PanelStack.HideForCapture();
        // Frame 500 and frame 501 are hidden, and frame 502 is not.
        Assert.True(PanelStack.Hidden);
        Time.frameCount = 501;
        Assert.True(PanelStack.Hidden);
        Time.frameCount = 502;
        Assert.False(PanelStack.Hidden);
    }

    [Fact]
    public void BeginScalesToTheReferenceSpaceAndEndRestores()
    {
        Screen.SetResolution(1280, 720, false);
        GUI.matrix = Matrix4x4.Scale(new Vector3(3, 3, 1));
        Matrix4x4 previous = PanelStack.Begin(out float width);

        Assert.Equal(1920, width, 3);
        // The scale is 720 / 1080 on both axes, and the earlier 3x matrix is replaced rather than
        // multiplied. The logical width comes out as 1280 / (720 / 1080) = 1920.
        Assert.Equal(720 / 1080f, GUI.matrix.m00);
        Assert.Equal(720 / 1080f, GUI.matrix.m11);
        Assert.Equal(1, GUI.matrix.m22);
        PanelStack.End(previous);
        Assert.Equal(3, GUI.matrix.m00);
    }

    [Fact]
    public void MakeStyleGivesThePanelsBox()
    {
        // Set to true first so the test shows that MakeStyle turns word wrap off.
        GUI.skin.box.wordWrap = true;
        GUIStyle style = PanelStack.MakeStyle(TextAnchor.LowerRight);

        Assert.Equal(TextAnchor.LowerRight, style.alignment);
        Assert.Equal(15, style.fontSize);
        Assert.True(style.richText);
        Assert.False(style.wordWrap);
        Assert.Equal(new[] { 12, 12, 10, 10 },
            new[] { style.padding.left, style.padding.right, style.padding.top, style.padding.bottom });
        Assert.Equal(Color.white, style.normal.textColor);
    }

    [Fact]
    public void TheTopMostCanvasTellsAModCanvas()
    {
        var mod = new GameObject("OnTogetherMods Photo Mode");
        mod.AddComponent<Canvas>();
        var holder = new GameObject("Holder");
        holder.transform.parent = mod.transform;
        var panel = new GameObject("Panel").AddComponent<Canvas>();
        panel.transform.parent = holder.transform;
        // The top-most ancestor with a Canvas decides. Here it is the mod-named root, reached
        // through a holder that has no Canvas.
        Assert.True(PanelStack.IsModCanvas(panel));

        var game = new GameObject("HUD").AddComponent<Canvas>();
        Assert.False(PanelStack.IsModCanvas(game));
        var named = new GameObject("OnTogetherMods Trace").AddComponent<Canvas>();
        named.transform.parent = game.transform;
        var child = new GameObject("Panel").AddComponent<Canvas>();
        child.transform.parent = named.transform;
        // Its parent has a mod name, but the top-most Canvas above it is HUD, so the child counts
        // as the game's.
        Assert.False(PanelStack.IsModCanvas(child));
    }
}

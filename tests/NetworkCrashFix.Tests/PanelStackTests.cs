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

        Assert.Equal(1920 * 0.85f - 200, photo.x);
        Assert.Equal(1060 - 50, photo.y);
        Assert.Equal(1920 * 0.85f - 300, song.x);
        // Placed first, but still above the smaller order once both are placed.
        song = PanelStack.Place("song", PanelStack.SongPlayerOrder, new Vector2(300, 100));
        Assert.Equal(1060 - 50 - 10 - 100, song.y);
    }
}

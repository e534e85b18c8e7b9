// Example: plays the engine's part for a few frames and draws two panels as
// their OnGUI would, with a photo capture on frame 2.
using System;
using OnTogetherMods.Shared;
using UnityEngine;

Screen.SetResolution(2560, 1440, false);
for(int frame = 1; frame <= 4; frame++)
{
    Time.frameCount = frame;
    // Hides frames 2 and 3; both panels show again on frame 4.
    if(frame == 2) PanelStack.HideForCapture();
    OnGUI("photo", PanelStack.PhotoModeOrder, new Vector2(320, 120));
    OnGUI("song", PanelStack.SongPlayerOrder, new Vector2(280, 90));
}

// What each panel's OnGUI does.
static void OnGUI(string id, int order, Vector2 size)
{
    if(PanelStack.Hidden)
    {
        Console.WriteLine($"frame {Time.frameCount}: {id} hidden");
        return;
    }
    // At 2560x1440 the scale is 1440/1080, so the logical width is 1920.
    Matrix4x4 previous = PanelStack.Begin(out float width);
    Rect rect = PanelStack.Place(id, order, size);
    Console.WriteLine($"frame {Time.frameCount}: {id} at x {rect.x}, y {rect.y}, " +
        $"{rect.width}x{rect.height}, logical width {width}");
    PanelStack.End(previous);
}

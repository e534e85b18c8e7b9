using System;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using Canvas = UnityEngine.Canvas;
using Screen = UnityEngine.Screen;
using Time = UnityEngine.Time;

namespace OnTogetherMods.Shared
{
    // Bottom-right HUD stack shared by the side panels. Every panel (Photo Mode
    // controls, Trace overlay, Teleport List, Song Player, Name Designer) is
    // floated into a column so they never overlap, whatever the resolution or
    // anchoring.

    // Shared placement state. Each panel's order, height and last drawn frame
    // are kept in a table stored in the AppDomain, keyed by panel id, so every
    // panel sees the same column.
    internal static class PanelStack
    {
        const string TableKey = "OnTogetherMods.PanelStack.Panels";
        const string HiddenKey = "OnTogetherMods.PanelStack.Hidden";
        const string IconBarKey = "OnTogetherMods.IconBar.Rect";
        const float Margin = 20f;
        const float FromRight = 0.15f; // nothing gets closer to the right edge
        const float Gap = 10f;
        const int WorldScene = 2; // Game.unity, where the moon moves

        // Panel orders. Widely separated so a later panel can
        // slot between them without renumbering anything.
        public const int PhotoModeOrder = 0;
        public const int EmoteSyncOrder = 10;
        public const int TeleportSpotsOrder = 20;
        public const int SongPlayerOrder = 30;
        public const int TraceOverlayOrder = 40;
        public const int NameDesignerOrder = 50;
        public const int OutfitSlotsOrder = 60;
        public const int DeskSwarmOrder = 70;

        // Prefix the mod's canvases are named with, so they can be told apart
        // from the game's own canvases.
        public const string CanvasPrefix = "OnTogetherMods ";

        // The game's own 'hide UI' eye state, cached once per frame.
        static bool _gameUIHidden;

        // _hideUIState is private in UIManager. AccessTools gives us a typed
        // field ref for it; missing means the game changed.
        static AccessTools.FieldRef<UIManager, HideUIState> _eyeState;

        static bool _eyeStateMissing;

        // Logical width of the 1080-high reference space at the current aspect.
        public static float Width => Screen.width * 1080f / Screen.height;

        // The mod's panels may be Canvases parented under other Canvases.
        // Walk the chain for the top-most Canvas and check its name.
        public static bool IsModCanvas(Canvas canvas)
        {
            Canvas top = canvas;
            // The loop does not stop at the first Canvas found, so the last one kept is the
            // top-most.
            for(Transform parent = canvas.transform.parent; parent != null; parent = parent.parent)
            {
                Canvas found = parent.GetComponent<Canvas>();
                if(found != null) top = found;
            }
            return top.gameObject.name.StartsWith(
                CanvasPrefix, StringComparison.Ordinal);
        }

        // 'Hide UI' test for OnGUI panels. Otherwise a camera panel is the only
        // thing left on screen when the game's UI is hidden.
        public static bool Hidden
        {
            get
            {
                // The capture path raises this for the frames it draws.
                object entry = AppDomain.CurrentDomain.GetData(HiddenKey);
                // The stored frame is one past the capture frame, so the hide covers both the
                // current and the next frame.
                if(entry is int frame && Time.frameCount <= frame) return true;

                return GameUIHidden;
            }
        }

        // The game's hide-UI eye on its own; only read in the world scene.
        public static bool GameUIHidden
        {
            get
            {
                int frame = Time.frameCount;
                // Recomputed at most once per frame. _hiddenFrame starts at -1 so the first read
                // always computes.
                if(_hiddenFrame != frame)
                {
                    _hiddenFrame = frame;
                    _gameUIHidden = false;
                    if(SceneManager.GetActiveScene().buildIndex == WorldScene)
                    {
                        UIManager ui = MonoSingleton<UIManager>.I;
                        _gameUIHidden = ui != null && EyeState(ui) != HideUIState.Show;
                    }
                }
                return _gameUIHidden;
            }
        }

        static HideUIState EyeState(UIManager ui)
        {
            // Reflection is tried once. After a failure the flag stops retrying, and the eye reads
            // as Show, so the game UI is never treated as hidden.
            if(_eyeState == null && !_eyeStateMissing)
            {
                try
                {
                    _eyeState = AccessTools.FieldRefAccess<UIManager, HideUIState>("_hideUIState");
                }
                catch(Exception) { _eyeStateMissing = true; }
            }
            return _eyeState == null ? HideUIState.Show : _eyeState(ui);
        }

        // Photo capture raises a short hide, through the next frame, so the
        // panels are kept out of the photos.
        public static void HideForCapture()
        {
            AppDomain.CurrentDomain.SetData(HiddenKey, Time.frameCount + 1);
        }

        // Reference-space rect for the panel's content. Stacked above the
        // panels with a smaller order.
        public static Rect Place(string id, int order, Vector2 size)
        {
            var table = Panels();
            int frame = Time.frameCount;
            // Entries are {order, height, frame} as doubles in a Hashtable. These are core-library
            // types only, so any assembly that reads the shared entry can cast it.
            table[id] = new double[] { order, size.y, frame };

            float width = Width;
            // Keeps the right edge 15% in from the screen edge, but never left of the margin. For
            // example, at width 1920 and size.x 300: 1920 * 0.85 - 300 = 1332.
            float left = Mathf.Max(Margin, width * (1f - FromRight) - size.x);
            // GUI y grows downward, so the column foot minus the height gives the top. For
            // example, 1080 - 20 - 200 = 860 for a 200-high panel with no icon bar.
            float bottom = Bottom(left + size.x, frame) - size.y;
            // A panel only keeps its slot while it was drawn in the last
            // couple of frames.
            foreach(System.Collections.DictionaryEntry entry in table)
            {
                string other = (string)entry.Key;
                var panel = (double[])entry.Value;
                // A panel is stacked below this one if it was drawn within the last two frames and
                // has a lower order. Equal orders are broken by ordinal id, so two panels that
                // share an order get fixed, opposite positions.
                bool stacked = frame - (int)panel[2] <= 2 &&
                    ((int)panel[0] < order ||
                    ((int)panel[0] == order && string.CompareOrdinal(other, id) < 0));
                // Each panel below pushes this one up by its height plus the gap. This one's own
                // entry is skipped.
                if(other != id && stacked) bottom -= (float)panel[1] + Gap;
            }
            return new Rect(left, bottom, size.x, size.y);
        }

        // The icon bar, when it was drawn recently and its left edge would run
        // into this panel, pushes the column up. Its rect is published in screen
        // pixels and converted to the reference space here.
        static float Bottom(float windowRight, int frame)
        {
            float bottom = 1080f - Margin;
            var iconBar = AppDomain.CurrentDomain.GetData(IconBarKey) as double[];
            // Icon bar entries are [0] left x, [1] top y and [4] frame, in screen pixels. Only a
            // bar published within the last two frames counts.
            if(iconBar != null && frame - iconBar[4] <= 2)
            {
                float scale = 1080f / Screen.height;
                // The bar only pushes the column when its left edge, plus the gap, reaches into
                // this panel's horizontal span.
                if(iconBar[0] * scale < windowRight + Gap)
                    bottom = Mathf.Min(bottom, (float)iconBar[1] * scale - Gap);
            }
            return bottom;
        }

        // Maps the wrapping matrix's 1080-high reference space onto the actual
        // screen: GUILayout windows have no %-width, so their width is derived
        // from the logical one.
        public static Matrix4x4 Begin(out float width)
        {
            // For example, a 1440-high screen gives scale 1.333, and 2560 wide maps to a width of
            // 1920.
            float scale = Screen.height / 1080f;
            Matrix4x4 previous = GUI.matrix;
            GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1f));
            width = Screen.width / scale;
            return previous;
        }

        /// <summary>
        /// Pass the matrix returned by Begin so the GUI matrix is restored after drawing.
        /// </summary>
        public static void End(Matrix4x4 previous)
        {
            GUI.matrix = previous;
        }

        public static GUIStyle MakeStyle(TextAnchor alignment)
        {
            return new GUIStyle(GUI.skin.box)
            {
                alignment = alignment,
                fontSize = 15,
                richText = true,
                wordWrap = false,
                padding = new RectOffset(12, 12, 10, 10),
                normal = { textColor = Color.white }
            };
        }

        static System.Collections.Hashtable Panels()
        {
            var table = AppDomain.CurrentDomain.GetData(TableKey) as System.Collections.Hashtable;
            // The first caller in the AppDomain creates the table, and later callers share it.
            if(table == null)
            {
                table = new System.Collections.Hashtable();
                AppDomain.CurrentDomain.SetData(TableKey, table);
            }
            return table;
        }

        static int _hiddenFrame = -1;
    }
}

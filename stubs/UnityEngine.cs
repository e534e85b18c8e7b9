// Stand-in for the Unity engine: only the members that PanelStack calls,
// plus the setters that let a caller play the engine's part (screen size,
// frame, active scene). Not the engine; nothing here draws.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component =>
            gameObject.components.OfType<T>().FirstOrDefault();
    }

    public class Transform : Component
    {
        public Transform parent;
    }

    public class Canvas : Component { }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The fullscreen argument is ignored and the new size is readable at once, unlike Unity,
        /// which applies a resolution change later, at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Settable here so a caller can step frames, unlike Unity, where frameCount is read-only.
        /// </summary>
        public static int frameCount { get; set; }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    // Only the diagonal: the stand-in holds scale matrices alone.
    public struct Matrix4x4
    {
        public float m00, m11, m22;

        public static Matrix4x4 Scale(Vector3 v) =>
            new Matrix4x4 { m00 = v.x, m11 = v.y, m22 = v.z };
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color white => new Color { r = 1f, g = 1f, b = 1f, a = 1f };
    }

    public enum TextAnchor { UpperLeft, LowerRight }

    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left; this.right = right; this.top = top; this.bottom = bottom;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public bool richText, wordWrap;
        public RectOffset padding;
        public GUIStyleState normal = new GUIStyleState();

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            alignment = other.alignment;
            fontSize = other.fontSize;
            richText = other.richText;
            wordWrap = other.wordWrap;
            padding = other.padding;
            normal = new GUIStyleState { textColor = other.normal.textColor };
        }
    }

    public class GUISkin
    {
        public GUIStyle box = new GUIStyle();
    }

    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; }
        public static GUISkin skin { get; } = new GUISkin();
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        static Scene _active;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// The scene becomes active immediately, unlike Unity, where LoadScene finishes loading on
        /// the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            _active = new Scene { buildIndex = sceneBuildIndex };
        }
    }
}

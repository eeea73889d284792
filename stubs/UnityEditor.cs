// Stand-in for the Unity Editor (UnityEditor) and the immediate-mode GUI that its inspectors draw with
// (UnityEngine's GUI, GUILayout, GUIStyle and kin), written from what src/ calls. It lays rows from the
// top of the inspector and writes each one, with its pixel rows, to standard output.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public readonly int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public float xMin => x;
        public float xMax => x + width;
        public float yMin => y;
        public float yMax => y + height;
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) => this.text = text;
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUILayoutOption
    {
        internal float? width, height;
    }

    public static class GUI
    {
        static Vector2? click;

        /// <summary>
        /// One draw of an inspector, laid from the top, with the host's click for this draw where there is one.
        /// </summary>
        public static void Draw(Action onGUI, Vector2? clickAt)
        {
            click = clickAt;
            GUILayoutUtility.top = 0;
            onGUI();
        }

        /// <summary>
        /// Returns true when the click handed to Draw lies in the rect, while Unity's button reacts
        /// to a real mouse release over it.
        /// </summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Console.WriteLine($"{position.yMin}-{position.yMax} [{content.text}]");
            return click is Vector2 at && position.Contains(at);
        }
    }

    public static class GUILayoutUtility
    {
        internal static float top;
        internal const float InspectorWidth = 300, LineHeight = 20;

        internal static Rect Row(float height, GUILayoutOption[] options = null)
        {
            var row = new Rect(0, top, options?.Select(o => o.width).FirstOrDefault(w => w != null) ?? InspectorWidth,
                options?.Select(o => o.height).FirstOrDefault(h => h != null) ?? height);
            top += row.height;
            return row;
        }

        /// <summary>
        /// Every row is 20 pixels tall and as wide as the 300-pixel inspector unless a Width or
        /// Height option says otherwise. Content and style are ignored here, whereas Unity measures
        /// the rect from them.
        /// </summary>
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Row(LineHeight, options);
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption { width = width };
        public static GUILayoutOption Height(float height) => new GUILayoutOption { height = height };
        public static void Space(float pixels) => GUILayoutUtility.top += pixels;

        public static void Label(Texture2D image, params GUILayoutOption[] options)
        {
            var row = GUILayoutUtility.Row(image?.height ?? 0, options);
            Console.WriteLine($"{row.yMin}-{row.yMax} picture {image?.width}x{image?.height}");
        }

        public static void Label(string text, GUIStyle style)
        {
            var row = GUILayoutUtility.Row(GUILayoutUtility.LineHeight);
            Console.WriteLine($"{row.yMin}-{row.yMax} {text}");
        }
    }
}

namespace UnityEditor
{
    public class CustomEditor : Attribute
    {
        internal readonly Type inspectedType;
        public CustomEditor(Type inspectedType) => this.inspectedType = inspectedType;
    }

    public class InitializeOnLoad : Attribute {}

    public class Editor : ScriptableObject
    {
        public Object target;
        public virtual void OnInspectorGUI() {}

        /// <summary>
        /// Makes the editor class whose [CustomEditor] names the object's type.
        /// </summary>
        public static Editor CreateEditor(Object targetObject)
        {
            var type = typeof(Editor).Assembly.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<CustomEditor>()?.inspectedType == targetObject.GetType()) ?? typeof(Editor);
            var editor = (Editor)Activator.CreateInstance(type);
            editor.target = targetObject;
            return editor;
        }
    }

    public static class EditorStyles
    {
        public static readonly GUIStyle boldLabel = new GUIStyle(), wordWrappedLabel = new GUIStyle(),
            linkLabel = new GUIStyle { normal = { textColor = Color.blue } };
    }

    public static class Handles
    {
        public static Color color;
        public static void BeginGUI() {}
        public static void EndGUI() {}
        /// <summary>
        /// DrawLine draws nothing here, unlike Unity's Handles.DrawLine.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) {}
    }

    public enum MouseCursor { Link }

    public static class EditorGUIUtility
    {
        public static void AddCursorRect(Rect position, MouseCursor mouse) {}
    }

    public static class EditorApplication {}

    /// <summary>
    /// Internal editor class that ReadmeEditor reaches by reflection; loading a layout only says which file.
    /// </summary>
    class WindowLayout
    {
        public static void LoadWindowLayout(string path, bool newProjectLayoutWasCreated) =>
            Console.WriteLine("[editor] load window layout " + path);
    }
}

/*
 * Draws a Readme asset in the inspector: a 128-pixel icon, then each section's non-empty heading,
 * wrapped text and clickable link, 10 pixels apart. The first draw with loadedLayout false also
 * loads an editor window layout through reflection.
 */
using UnityEngine;
using UnityEditor;
using System.IO;
using System.Reflection;

[CustomEditor(typeof(Readme))]
[InitializeOnLoad]
public class ReadmeEditor : Editor {

	public override void OnInspectorGUI() {
		var readme = (Readme)target;
		// The flag is set only after LoadLayout returns, so a throwing load leaves it false and
		// retries on the next draw.
		if(!readme.loadedLayout) {
			LoadLayout();
			readme.loadedLayout = true;
		}

		GUILayout.Label(readme.icon, GUILayout.Height(128), GUILayout.Width(128));
		GUILayout.Space(10);

		foreach(var section in readme.sections) {
			if(!string.IsNullOrEmpty(section.heading)) {
				GUILayout.Label(section.heading, EditorStyles.boldLabel);
			}
			if(!string.IsNullOrEmpty(section.text)) {
				GUILayout.Label(section.text, EditorStyles.wordWrappedLabel);
			}
			if(!string.IsNullOrEmpty(section.linkText)) {
				if(LinkLabel(new GUIContent(section.linkText))) {
					Application.OpenURL(section.url);
				}
			}
			GUILayout.Space(10);
		}
	}

	/// <summary>
	/// Reserves a link-styled rect, underlines its bottom edge in the link text color, shows a link
	/// cursor over it and returns true on the frame it is clicked.
	/// </summary>
	bool LinkLabel(GUIContent label, params GUILayoutOption[] options) {
		var position = GUILayoutUtility.GetRect(label, EditorStyles.linkLabel, options);
		
		Handles.BeginGUI();
		Handles.color = EditorStyles.linkLabel.normal.textColor;
		Handles.DrawLine(new Vector3(position.xMin, position.yMax), new Vector3(position.xMax, position.yMax));
		Handles.color = Color.white;
		Handles.EndGUI();
		
		EditorGUIUtility.AddCursorRect(position, MouseCursor.Link);
		return GUI.Button(position, label, EditorStyles.linkLabel);
	}

	static void LoadLayout() {
		var assembly = typeof(EditorApplication).Assembly;
		var windowLayoutType = assembly.GetType("UnityEditor.WindowLayout", true);
		var method = windowLayoutType.GetMethod("LoadWindowLayout", BindingFlags.Public | BindingFlags.Static);
		method.Invoke(null, new object[] { Path.Combine(Application.dataPath, "Editor/Readme/Layout.wlt"), false });
	}
}

/*
 * Holds an icon, title and ordered text-and-link sections for inspector display.
 */
using System;
using UnityEngine;

public class Readme : ScriptableObject {
	public Texture2D icon;
	public string title;
	public Section[] sections;
	public bool loadedLayout;

	[Serializable]
	public class Section {
		public string heading, text, linkText, url;
	}
}

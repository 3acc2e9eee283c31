/*
 * Stand-in for the Unity engine's immediate-mode GUI. Each call is recorded with its rectangle in
 * screen pixels (through GUI.matrix) for the host's `show`; a Button returns true for the frame's
 * tap when it is the first button drawn under it. Not the engine itself.
 */
using System.Globalization;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, MiddleCenter }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
	}

	public class GUIContent
	{
		public string text;
		public Texture image;
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static bool Button(Rect r, string text, GUIStyle style = null) { return Draw("button", r, text, null); }
		public static bool Button(Rect r, Texture image, GUIStyle style = null) { return Draw("button", r, null, image); }
		public static void Label(Rect r, string text, GUIStyle style = null) { Draw("label", r, text, null); }
		public static void Label(Rect r, Texture image, GUIStyle style = null) { Draw("label", r, null, image); }
		public static void Label(Rect r, GUIContent content, GUIStyle style = null) { Draw("label", r, content.text, content.image); }
		public static void Box(Rect r, string text, GUIStyle style = null) { Draw("box", r, text, null); }
		public static void Box(Rect r, Texture image, GUIStyle style = null) { Draw("box", r, null, image); }
		public static void DrawTexture(Rect r, Texture image) { Draw("texture", r, null, image); }
		public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend, float aspect) { Draw("texture", r, null, image); }

		static bool Draw(string kind, Rect r, string text, Texture image)
		{
			Rect s = new Rect(r.x * matrix.m00 + matrix.m03, r.y * matrix.m11 + matrix.m13, r.width * matrix.m00, r.height * matrix.m11);
			string line = string.Format(CultureInfo.InvariantCulture, "{0} {1:0},{2:0} {3:0}x{4:0}", kind, s.x, s.y, s.width, s.height);
			if (text != null) line += " \"" + text.Replace("\n", "\\n") + "\"";
			if (image != null) line += " [" + image.name + "]";
			Engine.drawing.Add(line);
			if (kind != "button" || !Input.tapped || !s.Contains(Input.tap.x, Input.tap.y)) return false;
			Input.tapped = false;
			return true;
		}
	}
}

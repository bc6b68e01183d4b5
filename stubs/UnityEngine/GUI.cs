// Stand-in for the Unity engine (UnityEngine.dll), not the engine itself: the immediate-mode GUI as
// text. Each call adds a line to Engine.gui; Button and SelectionGrid report the click that the host
// gives for their text; layout calls only lay out.
namespace UnityEngine
{
	public class GUIContent
	{
		public string text, tooltip;

		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public class GUIStyle
	{
		public string name;
	}

	public class GUILayoutOption { }

	public class Event
	{
		public static Event current = new Event();
		public Vector2 mousePosition;
	}

	public static class GUI
	{
		public static GUISkin skin;

		/// <summary>
		/// The pointer is over no control, so there is no tooltip.
		/// </summary>
		public static string tooltip = string.Empty;

		public delegate void WindowFunction(int id);

		internal static void Draw(string kind, string text, string tip = null, GUIStyle style = null)
		{
			Engine.gui.Add(kind + ": " + text + (string.IsNullOrEmpty(tip) ? "" : " [" + tip + "]") + (style == null || string.IsNullOrEmpty(style.name) ? "" : " (" + style.name + ")"));
		}

		internal static bool Clicked(string text)
		{
			if (Engine.click != text) return false;
			Engine.click = null;
			return true;
		}

		public static void Label(Rect position, string text) { Draw("label", text); }

		public static void Label(Rect position, string text, GUIStyle style) { Draw("label", text, null, style); }

		public static void Box(Rect position, string text) { Draw("box", text); }

		public static bool Button(Rect position, string text)
		{
			Draw("button", text);
			return Clicked(text);
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Draw("window", text);
			func(id);
			return clientRect;
		}
	}

	public static class GUILayout
	{
		static readonly GUILayoutOption option = new GUILayoutOption();

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw("label", text); }

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw("label", text, null, style); }

		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Draw("label", content.text, content.tooltip); }

		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw("label", content.text, content.tooltip, style); }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Draw("button", text);
			return GUI.Clicked(text);
		}

		/// <summary>
		/// Returns the index of the cell clicked in this frame, else the selection given.
		/// </summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount)
		{
			GUI.Draw("grid", string.Join(" | ", texts));
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Clicked(texts[i])) return i;
			return selected;
		}

		public static Vector2 BeginScrollView(Vector2 scrollPosition) { return scrollPosition; }

		public static void EndScrollView() { }

		public static void BeginHorizontal() { }

		public static void EndHorizontal() { }

		public static void FlexibleSpace() { }

		public static void Space(float pixels) { }

		public static GUILayoutOption Width(float width) { return option; }

		public static GUILayoutOption Height(float height) { return option; }

		public static GUILayoutOption MaxWidth(float maxWidth) { return option; }
	}
}

// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): draws nothing; controls answer their
// defaults (text unchanged, buttons not pressed).
namespace UnityEngine
{
	public class GUI
	{
		public static string TextArea(Rect position, string text)
		{
			return text;
		}
	}

	public class GUILayout
	{
		public static void Label(string text)
		{
		}

		public static bool Button(string text)
		{
			return false;
		}

		public static void BeginHorizontal()
		{
		}

		public static void EndHorizontal()
		{
		}
	}
}

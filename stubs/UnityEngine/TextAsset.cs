// Stand-in for Unity's TextAsset: the text of a text file asset (a blank one is empty).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset()
		{
			text = string.Empty;
			bytes = new byte[0];
		}

		public string text { get; internal set; }

		public byte[] bytes { get; internal set; }

		// As in Unity, a TextAsset's string is its text.
		public override string ToString()
		{
			return text;
		}
	}
}

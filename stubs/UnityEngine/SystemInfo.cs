// Stand-in for Unity's SystemInfo: describes the stand-in player as an Android device.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "Player"; } }
		public static string operatingSystem { get { return "Android OS 4.0.4 / API-15"; } }
	}
}

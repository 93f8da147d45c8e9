/*
 * Boots the game in a fresh data directory and checks that the boot scene hands over to the title
 * screen. It also checks that a volume written through PlayerPrefs in one run is the sound
 * manager's effect volume when a second run boots on the same directory.
 */
using Xunit;

public class BootTests
{
	[Fact]
	public void TheBootSceneChangesToTheTitle()
	{
		using (GameRun game = new GameRun(GameRun.NewDataPath()))
		{
			Assert.Equal("S100_Title", game.currentScene);
			Assert.Contains("  _sprite_TapScreen", game.Run("show"));
		}
	}

	[Fact]
	public void AVolumeSavedInOneRunIsReadAtTheNextBoot()
	{
		string dataPath = GameRun.NewDataPath();
		using (GameRun first = new GameRun(dataPath))
		{
			string key = (string)first.Static("TDPlayerPrefKey", "SVolume");
			first.Type("UnityEngine.PlayerPrefs").GetMethod("SetFloat").Invoke(null, new object[] { key, 0.25f });
			// The preferences are written out before the first run is disposed, so the second boot
			// on the same path can read the 0.25 back.
			first.Type("UnityEngine.PlayerPrefs").GetMethod("Save").Invoke(null, null);
		}
		using (GameRun second = new GameRun(dataPath))
		{
			object soundManager = second.Static("TDSoundManager", "Instance");
			Assert.Equal(0.25f, (float)GameRun.Member(soundManager, "SEVolume"));
		}
	}
}

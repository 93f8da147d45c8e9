/// <summary>
/// シーン種別: what TDSceneManager.OpenScene opens.
/// </summary>
public enum TDSceneType
{
	/// <summary>A window over the current scene (a dialog); the caller destroys it when done.</summary>
	SECOND_WINDOW,
}

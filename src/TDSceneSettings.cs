using UnityEngine;

/// <summary>
/// Per scene display settings: whether the common header, footer and background show when the
/// scene wakes. The scene's own scripts may change them afterwards.
/// </summary>
public class TDSceneSettings : MonoBehaviour
{
	[SerializeField] private bool _showHeader = true;
	[SerializeField] private bool _showFooter = true;
	[SerializeField] private bool _showBackground = true;

	private void OnAwakeScene(TDSceneEvent ev)
	{
		if (TDSceneManager.instance == null) return;
		if (_showHeader) TDSceneManager.instance.ShowHeader(); else TDSceneManager.instance.HideHeader();
		if (_showFooter) TDSceneManager.instance.ShowFooter(); else TDSceneManager.instance.HideFooter();
		if (_showBackground) TDSceneManager.instance.ShowBackground(); else TDSceneManager.instance.HideBackground();
	}
}

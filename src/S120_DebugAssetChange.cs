/*
 * Debug panel that chooses one of four asset versions, 0 to 3, stored under the PlayerPrefs key
 * "TDAssetVersion". The button for the current version is disabled so only the others can be
 * pressed. Choosing a version saves the number, passes it to TDSystemSetting.SetAssetBundleURL and
 * shows a confirmation alert.
 */
using UnityEngine;

public class S120_DebugAssetChange : MonoBehaviour
{
	public UIButton ver0;
	public UIButton ver1;
	public UIButton ver2;
	public UIButton ver3;

	private void Start()
	{
		// The value defaults to 0 when the key is absent. For example, a stored 2 disables ver2
		// and leaves the other three enabled. A value outside 0 to 3 leaves all four enabled.
		int @int = PlayerPrefs.GetInt("TDAssetVersion", 0);
		this.ver0.isEnabled = (@int != 0);
		this.ver1.isEnabled = (@int != 1);
		this.ver2.isEnabled = (@int != 2);
		this.ver3.isEnabled = (@int != 3);
	}

	private void Update()
	{
	}

	public void OnVer0()
	{
		int num = 0;
		this.ver0.isEnabled = (num != 0);
		this.ver1.isEnabled = (num != 1);
		this.ver2.isEnabled = (num != 2);
		this.ver3.isEnabled = (num != 3);
		// PlayerPrefs.Save writes the choice to storage immediately rather than waiting for the
		// application to quit.
		PlayerPrefs.SetInt("TDAssetVersion", num);
		PlayerPrefs.Save();
		TDSystemSetting.instance.SetAssetBundleURL(num);
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null, "素材のverを切り替えました", "デバッグ", false);
	}

	public void OnVer1()
	{
		int num = 1;
		this.ver0.isEnabled = (num != 0);
		this.ver1.isEnabled = (num != 1);
		this.ver2.isEnabled = (num != 2);
		this.ver3.isEnabled = (num != 3);
		PlayerPrefs.SetInt("TDAssetVersion", num);
		PlayerPrefs.Save();
		TDSystemSetting.instance.SetAssetBundleURL(num);
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null, "素材のverを切り替えました", "デバッグ", false);
	}

	public void OnVer2()
	{
		int num = 2;
		this.ver0.isEnabled = (num != 0);
		this.ver1.isEnabled = (num != 1);
		this.ver2.isEnabled = (num != 2);
		this.ver3.isEnabled = (num != 3);
		PlayerPrefs.SetInt("TDAssetVersion", num);
		PlayerPrefs.Save();
		TDSystemSetting.instance.SetAssetBundleURL(num);
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null, "素材のverを切り替えました", "デバッグ", false);
	}

	public void OnVer3()
	{
		int num = 3;
		this.ver0.isEnabled = (num != 0);
		this.ver1.isEnabled = (num != 1);
		this.ver2.isEnabled = (num != 2);
		this.ver3.isEnabled = (num != 3);
		PlayerPrefs.SetInt("TDAssetVersion", num);
		PlayerPrefs.Save();
		TDSystemSetting.instance.SetAssetBundleURL(num);
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null, "素材のverを切り替えました", "デバッグ", false);
	}
}

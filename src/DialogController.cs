using UnityEngine;

/// <summary>
/// ダイアログ制御: a dialog window opened with TDSceneManager.OpenScene(TDSceneType.SECOND_WINDOW).
/// It shows its message through the game's alert dialog (TDSceneManager.ShowAlertDialog) and is
/// playing from ShowOKDialog until the player closes that dialog.
/// </summary>
public class DialogController : MonoBehaviour
{
	/// <summary>
	/// Prefix of the ids of system dialogs; the caller appends what the dialog is about.
	/// </summary>
	public const string c_DIALOG_SYS = "DIALOG_SYS_";

	/// <summary>
	/// True while the dialog is on screen.
	/// </summary>
	public bool isPlaying { get; private set; }

	/// <summary>
	/// Shows a dialog with one OK button. The id names this window; a non-empty subTitle is shown
	/// above the message.
	/// </summary>
	public void ShowOKDialog(string title, string subTitle, string dialogId, string message)
	{
		if (!string.IsNullOrEmpty(dialogId))
		{
			gameObject.name = dialogId;
		}
		string text = string.IsNullOrEmpty(subTitle) ? message : subTitle + "\n" + message;
		isPlaying = true;
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, "OnCloseDialog", gameObject, text, title);
	}

	/// <summary>
	/// The alert dialog sends this when the player closes it.
	/// </summary>
	private void OnCloseDialog(Dialog result)
	{
		isPlaying = false;
	}
}

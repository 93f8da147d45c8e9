/*
 * Asks for confirmation and quits the application when the user agrees, wiring the button's
 * UIButtonMessage to OnTapShutDown and the dialog to OnConfirm, both by method name.
 */
using UnityEngine;

public class ShutDownButton : MonoBehaviour
{
/* Variables */
    private UIButtonMessage _buttonMessage;

/* UnityCallback */
    // use for initialization.
    void Start()
    {
        _buttonMessage = GetComponent<UIButtonMessage>();

        if(_buttonMessage != null)
        {
            _buttonMessage.target = this.gameObject;
            // The method is looked up by this name, so renaming OnTapShutDown unlinks the button.
            _buttonMessage.functionName = "OnTapShutDown";
        }
    }

/* Methods */
    // オンタップ時
	private void OnTapShutDown()
    {
        TDSceneManager.instance.ShowAlertDialog( DialogStyle.YesNoDialog, "OnConfirm", gameObject, "確定結束遊戲嗎？", "遊戲結束", false );
    }

    private void OnConfirm( Dialog result )
    {
        switch( result )
        {
        // Any other result leaves the game running.
        case Dialog.OK:
        case Dialog.YES:
            (gameObject.GetComponent<UIButton>()).isEnabled = false;
            Destroy(TDApplication.instance);
            Application.Quit();
            break;
        }
    }
}

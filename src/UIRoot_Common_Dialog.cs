/*
 * Sets up the shared dialog scene. When the scene starts, it plays a sound, registers itself with
 * the scene manager and resets the default 680x400 layout. It then switches on the button group
 * for dialogStyle and changes the geometry for the wide and GM notice styles. Callers must fill
 * the dialog properties before the scene starts, because OnStartScene reads them only once. A
 * button tap forwards the Dialog result through SendMessage and then removes the dialog scene.
 */
using UnityEngine;

public class UIRoot_Common_Dialog : MonoBehaviour
{
	[SerializeField] private GameObject _alertObjectGroup;
	[SerializeField] private GameObject _confirmObjectGroup;
	[SerializeField] private GameObject _yesNoObjectGroup;
	[SerializeField] private GameObject _gmNoticeGroup;
	[SerializeField] private GameObject _reviewGroup;
	[SerializeField] private GameObject _closeButton;
    [SerializeField] private UIPanel _titlePanel;
    [SerializeField] private UILabel _titleLabel;
    [SerializeField] private UILabel _messageLabel;
	[SerializeField] private UISprite _bgSprite;
	[SerializeField] private UIScrollBar _scroller;
	[SerializeField] private UIDraggablePanel _labelDragPanel;
	
	/** ATTRIBUTES **/
	public GameObject dialogEventReciever{get;set;}
    /// <summary>
    /// The method called on dialogEventReciever with the Dialog result. A receiver without this
    /// method is ignored because of DontRequireReceiver.
    /// </summary>
    public string dialogCloseEventHandlerMethodName{get;set;}
	
    public DialogStyle dialogStyle{get;set;}
	public string dialogTitle{get;set;}
    public string dialogMessage{get;set;}
    public bool dialogCloseButtonEnabled{get;set;}
	
	/**
	 * シーン開始時に呼ばれるハンドラ
	 */ 
	private void OnStartScene()
	{
		// 効果音再生
		TDSoundManager.Instance.PlaySE(UISound.SE_ShowDialog);
		// このインスタンスを登録
		TDSceneManager.instance.SetDialogSettings(this);
				
		// 要素の初期化
		if(_alertObjectGroup != null) {
			// Every group is hidden first, so only the one matching dialogStyle ends up active.
			_alertObjectGroup.SetActiveRecursively(false);
		}
		if(_confirmObjectGroup != null) {
			_confirmObjectGroup.SetActiveRecursively(false);
		}
		if(_yesNoObjectGroup != null) {
			_yesNoObjectGroup.SetActiveRecursively(false);
		}
		if(_gmNoticeGroup != null) {
			_gmNoticeGroup.SetActiveRecursively(false);
		}
		if(_reviewGroup != null) {
			_reviewGroup.SetActiveRecursively(false);
		}
		
		// The default layout is reapplied on every start, so no geometry from an earlier style
		// carries over. It uses a 560-wide message clipped to 560x240 and a 680x400 background.
		// Styles without their own case keep it.
		_labelDragPanel.ResetPosition();
		_messageLabel.pivot = UIWidget.Pivot.Top;
		_messageLabel.lineWidth = 560;
		_messageLabel.transform.localScale = new Vector3(30, 30, 1);
		_labelDragPanel.transform.localPosition = Vector3.zero;
		_labelDragPanel.panel.clipRange = new Vector4(
			0, 20, 560, 240
		);
		_bgSprite.transform.localScale = new Vector3(680, 400, 1);
		_titlePanel.transform.localPosition = new Vector3(0,163,-10);
		_scroller.transform.localPosition = new Vector3(306,134,-5);
		// bgScale is copied here, changed for each style and written back after the switch.
		Vector3 bgScale = _scroller.background.transform.localScale;
		bgScale.y = 230;
		
		switch (dialogStyle) {
		case DialogStyle.AlertDialog:
			if (_alertObjectGroup != null) {
				_alertObjectGroup.SetActiveRecursively(true);
			}
			break;
			
		case DialogStyle.ConfirmDialog:
			if (_confirmObjectGroup != null) {
				_confirmObjectGroup.SetActiveRecursively(true);
			}
			break;
		
		case DialogStyle.YesNoDialog:
			if (_yesNoObjectGroup != null) {
				_yesNoObjectGroup.SetActiveRecursively(true);
			}
			break;
			
		// The wide YesNo variant uses 680-wide text and clipping, an 800-wide background, and a
		// scroll bar moved out to x 370.
		case DialogStyle.YesNoDialog_W:
			if (_yesNoObjectGroup != null) {
				_yesNoObjectGroup.SetActiveRecursively(true);
			}
			_messageLabel.pivot = UIWidget.Pivot.Top;
			_messageLabel.lineWidth = 680;
			_messageLabel.transform.localScale = new Vector3(30, 30, 1);
			_labelDragPanel.panel.clipRange = new Vector4(
				0, 20, 680, 240
			);
			_bgSprite.transform.localScale = new Vector3(800, 400, 1);
			_titlePanel.transform.localPosition = new Vector3(0,163,-10);
			_scroller.transform.localPosition = new Vector3(370,134,-5);
			bgScale.y = 230;
			break;

		case DialogStyle.ReviewDialog:
			if (_reviewGroup != null) {
				_reviewGroup.SetActiveRecursively(true);
			}
			break;
			
		// The GM notice uses a 900x600 frame with left-aligned text, an 800x420 clip area and a
		// scroll track 420 high.
		case DialogStyle.GMNoticeDialog:
			if (_gmNoticeGroup != null) {
				_gmNoticeGroup.SetActiveRecursively(true);
			}
			_messageLabel.pivot = UIWidget.Pivot.TopLeft;
			_messageLabel.lineWidth = 800;
			_messageLabel.transform.localScale = new Vector3(30, 30, 1);
			_labelDragPanel.transform.localPosition = new Vector3(0,44,0);
			_labelDragPanel.panel.clipRange = new Vector4(
				0, -20, 800, 420
			);
			_bgSprite.transform.localScale = new Vector3(900, 600, 1);
			_titlePanel.transform.localPosition = new Vector3(0,266,-10);
			_scroller.transform.localPosition = new Vector3(414,235,-5);
			bgScale.y = 420;
			break;
	    }
		_scroller.background.transform.localScale = bgScale;
		
		// 表示設定
		if(_closeButton != null) {
			_closeButton.SetActiveRecursively(dialogCloseButtonEnabled);
		}
		_titlePanel.gameObject.SetActiveRecursively(true);
		_titleLabel.text = dialogTitle;

		if(_messageLabel != null) {
			_messageLabel.text = dialogMessage;
			_messageLabel.gameObject.SetActiveRecursively(true);
			
			Vector3 lPos = _messageLabel.transform.localPosition;
			// The position depends on the pivot chosen above. With TopLeft, the label shifts left
			// by half its rendered width, so relativeSize.x 20 at scale 30 gives x -300. With Top,
			// it sits centred at y 140.
			switch (_messageLabel.pivot) {
			case UIWidget.Pivot.TopLeft:
				lPos.x = _messageLabel.relativeSize.x * _messageLabel.transform.localScale.x * -0.5f;
				lPos.y = 190;
				break;

			case UIWidget.Pivot.Top:
				lPos.x = 0;
				lPos.y = 140;
				break;
			}
			_messageLabel.transform.localPosition = lPos;
		} else {
			_messageLabel.gameObject.SetActiveRecursively(false);
		}
	}
	
	/**
	 * ボタンが押されたとき
	 */ 
	private void OnDialogButtonTap(Dialog result)
	{
		// イベント発火
		if (dialogEventReciever != null) {
			// The message is sent before the scene is removed, so the receiver gets the result
			// while the dialog still exists.
			dialogEventReciever.SendMessage(dialogCloseEventHandlerMethodName, result, SendMessageOptions.DontRequireReceiver);
		}		
		// シーンを破棄
		TDSceneManager.instance.RemoveScene(TDSceneId.S010_AlertDialog);
	}
}

using UnityEngine;

/// <summary>
/// DialogButton.
/// Surfaceのベース処理.
/// </summary>	
public class DialogButton : MonoBehaviour 
{
   	/// <summary>
	/// シリアライズフィールド.
	/// </summary>
	[SerializeField] Dialog _buttonResult;
	[SerializeField] GameObject _reciever;
 	
	/// <summary>
	/// ボタンを押した時の処理.
	/// </summary>
	void OnUIButtonTap()
	{
		if (_reciever != null)
		{
			// Whatever the receiver does with the result is done by the receiver alone; with no
			// receiver the tap is ignored.
			_reciever.SendMessage("OnDialogButtonTap", _buttonResult);
		}
    }
}

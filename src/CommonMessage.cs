using UnityEngine;

/// <summary>
/// 共通メッセージスクリプト
/// 主にイベント通知
/// </summary>
public class CommonMessage : MonoBehaviour
{
	/// <summary>
	/// アタッチしているオブジェクトへのAPI優先度
	/// </summary>
	[SerializeField]
	int _messagePriority;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CommonMessage()
	{
	}
	
	/// <summary>
	/// Get or Set MessagePriority property.
	/// </summary>
	public int messagePriority
	{
		get
		{
			// This returns the serialized field, so a value set in the Inspector is the value read
			// here.
			return _messagePriority;
		}
		set
		{
			_messagePriority = value;
		}
	}
}

using UnityEngine;

/// <summary>
/// プロトコルメッセージコントローラ
/// </summary>
public class ProtocolMessage : CommonMessage
{
	/// <summary>
	/// プロトコルID
	/// </summary>
	[SerializeField]
	ProtocolId _protocolId;
	
	/// <summary>
	/// 通知先
	/// </summary>
	[SerializeField]
	GameObject _target;
	
	/// <summary>
	/// 実行するメソッド情報
	/// ターゲットが指定されている場合は必須
	/// </summary>
	[SerializeField]
	public string _methodName = string.Empty;
	
	/// <summary>
	/// 関連するプロトコルID
	/// </summary>
	public ProtocolId protocolId
	{
		get
		{
			// The id is serialized, so the Inspector value is what this returns.
			return _protocolId;	
		}
		set
		{
			_protocolId = value;
		}
	}
	
	/// <summary>
	/// 送信先ターゲット
	/// </summary>
	public GameObject target
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
		}
	}
	
	/// <summary>
	/// 送信先メソッド名
	/// </summary>
	public string methodName
	{
		get
		{
			// _methodName is also public, so this property and direct writes to the field share
			// one value. It defaults to an empty string, not null.
			return _methodName;
		}
		set
		{
			_methodName = value;
		}
	}
}

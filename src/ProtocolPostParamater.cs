using UnityEngine;

/// <summary>
/// プロトコルへの情報パラメータ
/// </summary>
public class ProtocolPostParamater
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ProtocolPostParamater()
	{
	}
	
	/// <summary>
	/// プロトコルID
	/// </summary>
	ProtocolId postId { get; set; }

	/// <summary>
	/// プロトコルに渡す付属物
	/// </summary>
	object attendant { get; set; }

	/// <summary>
	/// プロトコル完遂時の通知先リスト
	/// </summary>
	string[] listeners { get; set; }
}

/// <summary>
/// TD場面事件
/// </summary>
public class TDSceneEvent : CommonEvent
{
	/// <summary>
	/// TD場面事件種別
	/// </summary>
	public enum Type
	{
		/// <summary>
		/// Awake.ジェネレーターからAddComponentした時に飛ぶ
		/// </summary>
		Awake,
		/// <summary>
		/// 初期化したときに飛ぶ。
		/// </summary>
		Start,
		/// <summary>
		/// 破壊されるときに飛ぶ
		/// </summary>
		Remove,
	}
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type">場面事件種別</param>
	public TDSceneEvent( Type type , object data ) : base( type , data )
	{
	}
}

/// <summary>
/// TypeのEventを作る際のベースになるクラス
/// </summary>
public class CommonEvent
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CommonEvent()
	{
	}
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="type">Event Type</param>
	/// <param name="data">Event Data</param>
	public CommonEvent(object type, object data)
	{
		// Both values are fixed after construction. Subclasses pass a type to switch on, such as
		// TDSceneEvent.Type or a protocol id. The parameterless constructor leaves both null.
		this.type = type;
		this.data = data;
	}
	
	/// <summary>
	/// Event Type
	/// </summary>
	public object type { get; private set; }
	
	/// <summary>
	/// Event Data
	/// </summary>
	public object data { get; private set; }
}

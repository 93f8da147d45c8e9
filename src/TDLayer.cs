/// <summary>
/// TDLayer.
/// レイヤーが複雑なのでルール化とヘルパ.
/// </summary>
public class TDLayer
{
    /// <summary>
    /// メインレイヤー.
    /// </summary>
    public static readonly int UIMainLayer = 8;
    
    /// <summary>
    /// UI最上位レイヤー.
    /// </summary>
	public static readonly int UITopLayer = 9;
	
	/// <summary>
	/// クエスト用レイヤー.
	/// </summary>
	public static readonly int QuestArea = 10;
}

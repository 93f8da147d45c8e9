/// <summary>
/// 通信・読み込みインジケーターの表示位置
/// </summary>
public enum IndicatorPosition
{
	/// <summary>
	/// Center is 0, so default(IndicatorPosition), the default of TDProtocolManager.Request,
	/// shows the indicator in the middle of the screen.
	/// </summary>
	Center = 0,
	LeftBottom,
	RightMostTop,
}

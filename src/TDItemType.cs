/// <summary>
/// アイテムタイプ
/// サーバのItemType2にも使われる
/// </summary>
public enum TDItemType
{
	/// <summary>
	/// The only entry is 0, so default(TDItemType) is Skill.
	/// </summary>
	Skill = 0,
}

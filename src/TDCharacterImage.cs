/// <summary>
/// 立ち絵 (navigator character image).
/// The pattern number picks the pose of a character's texture (TDAssetName.GetCharacterTexture)
/// and its place in NaviCharacter's position table, which knows patterns 1 to 4.
/// </summary>
public static class TDCharacterImage
{
	public enum PatternID
	{
		/// <summary>通常 (the pose every screen starts with)</summary>
		Normal = 1,
		/// <summary>The pose the dominion battle greeting uses (DominionBattleWarManager sets 4).</summary>
		Resist_Capture_Netori = 4,
	}
}

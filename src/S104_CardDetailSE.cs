/// <summary>
/// カード詳細の効果音.
/// The two sounds of the card reveal: the pop when a reward comes up, and the 3D motion of the
/// card detail. Both go through TDSoundManager by the names it defines; a sound not loaded is
/// skipped by PlaySE.
/// </summary>
public static class S104_CardDetailSE
{
	public static void PlayPopSE()
	{
		TDSoundManager.Instance.PlaySE(TDSoundManager.SE_CardSet);
	}

	public static void PlayDetailMotionSE()
	{
		TDSoundManager.Instance.PlaySE(TDSoundManager.SE_3DEffect);
	}
}

using UnityEngine;

/// <summary>
/// One player of the dominion enemy choice: name, level, grade, battle points, wins and losses and
/// the leader card. Set enemy for an opponent from the enemy list, or SetMyInfo for the user; the
/// leader card is reserved on assetLoader, which the screen then runs.
/// </summary>
public class S107_005_PlayerPanel : MonoBehaviour
{
	[SerializeField] UILabel _label_Name;
	[SerializeField] UILabel _label_Level;
	[SerializeField] UILabel _label_Grade;
	[SerializeField] UILabel _label_BattlePoint;
	[SerializeField] UILabel _label_Record;
	[SerializeField] UITexture _texture_LeaderCard;

	public MultipleAssetLoader assetLoader;

	private ProtocolService.DominionEnemyList.Enemy _enemy;
	private int _leaderCardId;

	public ProtocolService.DominionEnemyList.Enemy enemy
	{
		get { return _enemy; }
		set
		{
			_enemy = value;
			if (value == null || value.userInfo == null) return;
			var info = value.userInfo;
			Show(info.nickname, info.level, info.gradeId, info.battlePt, value.winCnt, value.loseCnt,
				info.leaderCard != null ? info.leaderCard.cardId : 0);
		}
	}

	/// <summary>
	/// Shows the user with the given record.
	/// </summary>
	public void SetMyInfo(int winCnt, int loseCnt)
	{
		TDUserData user = TDDataManager.instance.userData;
		Show(user.nickname, user.level, user.gradeId, user.battlePt, winCnt, loseCnt,
			user.leaderCard != null ? user.leaderCard.cardId : 0);
	}

	private void Show(string nickname, int level, int gradeId, int battlePt, int winCnt, int loseCnt, int leaderCardId)
	{
		_label_Name.text = nickname;
		_label_Level.text = level.ToString();
		_label_Grade.text = string.Join("\n", TDWording.GetSplitGrade(gradeId));
		_label_BattlePoint.text = battlePt.ToString();
		_label_Record.text = string.Format("{0}勝{1}敗", winCnt, loseCnt);

		_leaderCardId = leaderCardId;
		_texture_LeaderCard.enabled = false;
		if (leaderCardId > 0 && assetLoader != null)
		{
			assetLoader.LoadReserve(TDAssetName.GetCardTexture(leaderCardId, Card.CardSize.M), typeof(Texture2D),
				new MultipleAssetLoader.AssetHandlerArg(OnLoadComplete), leaderCardId, MultipleAssetLoader.ReserveMode.None);
		}
	}

	/// <summary>
	/// A texture that arrives after the panel moved on to another player is dropped.
	/// </summary>
	private void OnLoadComplete(UnityEngine.Object asset, object data)
	{
		if ((int)data != _leaderCardId) return;
		Texture2D tex = asset as Texture2D;
		_texture_LeaderCard.enabled = tex != null;
		if (tex != null) _texture_LeaderCard.mainTexture = tex;
	}
}

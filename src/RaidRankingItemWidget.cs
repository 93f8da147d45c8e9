/*
 * Fills one row of a raid ranking table from a RaidRankingInfo: a rank number or an out-of-rank
 * marker, an alternating background, the kill count, the nickname, ranking points and the leader
 * card. The list the row belongs to is read from the parent's name when content is set, and it
 * decides the team label. The current user's row is tinted green by comparing nicknames.
 * SetItemContent and OnEnable both call UpdateObject, which does nothing until content has been
 * set.
 */
using UnityEngine;


public class RaidRankingItemWidget  : TDUITableItemWidget{
	
    [SerializeField]
	private UISprite _background;
			
    [SerializeField]
	private UITextureCard _leaderCard;
	
	[SerializeField]
	private GameObject inRank;
	
	[SerializeField]
	private GameObject outRank;
	
	[SerializeField]	
	private S103_EndlessNumber _rankingNumber;
		
	[SerializeField]
	private UILabel _userLevel;
	
	[SerializeField]
	private UILabel _userNickname;
	
	[SerializeField]
	private UILabel _lblRankingPoint;
	
	// ランキング種別判定用
	string ranktype = string.Empty;
	
	// 自分の所属チーム用ラベル
	[SerializeField]
	private UILabel _lblRankTeam;
	
	private ProtocolStruct.RaidRankingInfo _info;
	
	public override void SetItemContent(object content)
	{
		// A direct cast, so content of any other type throws InvalidCastException instead of
		// yielding null.
		_info = (ProtocolStruct.RaidRankingInfo)content;
		
		// 親オブジェクトが取得できる時点で名前で判定(複数回のオブジェクト起動判定:UpdateObject())
		switch (transform.parent.name)
		{
		case "MRankingGridContainer":
			ranktype = "MRankingGridContainer";
			break;
		case "TRankingGridContainer":
			ranktype = "TRankingGridContainer";
			break;
		}
		UpdateObject();
	}
	
	public void OnEnable()
	{
		UpdateObject();
	}
	
	public void UpdateObject()
	{
		
		TDEndlessData endlessData = TDDataManager.instance.currentEndlessData;
		
		if (_info != null)
		{
			// Ranks of 100000 and above show the outRank object instead of a number.
			if (_info.rank < 100000)
			{
				_rankingNumber.value = _info.rank;
				inRank.SetActiveRecursively(true);
				outRank.SetActiveRecursively(false);
			}
			else
			{
				inRank.SetActiveRecursively(false);
				outRank.SetActiveRecursively(true);
			}

			// An even seqId gives background a and an odd one gives b, so rows alternate.
			_background.spriteName = (_info.seqId % 2 == 0) ? "raid_rankwindow_a" : "raid_rankwindow_b" ;
			_background.MakePixelPerfect();
			_userLevel.text = "討伐數:" + _info.killCount;
			
			TDUserData userData = TDDataManager.instance.userData;
			if (userData != null &&
				userData.nickname != null && userData.nickname.CompareTo( _info.userName ) == 0)
			{
					_userNickname.text = "[00FF00]" + _info.userName;
			
			
				// Only the team list shows the "隊伍" label, in green for the user's own row. The
				// member list clears it, and any other parent name leaves it untouched.
				if (ranktype == "TRankingGridContainer") 
				{
					_lblRankTeam.text = "[00FF00]隊伍";
				} 
				else if (ranktype == "MRankingGridContainer") 
				{
					_lblRankTeam.text = string.Empty;
				}
				
				
				
				
			}
			else
			{
				_userNickname.text = _info.userName;
				
				if (ranktype == "TRankingGridContainer") 
				{
					_lblRankTeam.text = "隊伍";
				} 
				else if (ranktype == "MRankingGridContainer") 
				{
					_lblRankTeam.text = string.Empty;
				}
				
				
				
				
			}
			
			// The format #,0 groups thousands: 1234567 points shows as 1,234,567.
			_lblRankingPoint.text = string.Format("總共獲得:{0:#,0}點數",_info.rankingPoint);
			
			_leaderCard.LoadTexture(_info.leaderCard, Card.CardSize.S, false);
		}
	}
}

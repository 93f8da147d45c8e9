/*
 * Window that picks its title sprite from the quest manager's end conditions. WIN conditions are
 * read in order. A boss-defeat trigger selects the boss title. A time-out selects the time title
 * unless the WIN condition just before it was a boss trigger. Otherwise the normal title stays.
 */
using UnityEngine;

public class S201_BattleCondition : FadeWindow
{
	public static readonly string NormalBattle 		= "bc_nomal_btl";
	public static readonly string TimeBattle		= "bc_time_btl";
	public static readonly string BossBattle		= "bc_boss_btl";
    [SerializeField]
	private UISprite _titleSprite;
	[SerializeField]
	private UISprite _backgroundSprite;
	
	public void UpdateWinCond()
	{
		TDQuestManager manager = TDQuestManager.instance;
		S201_QuestUserData userData = TDQuestManager.instance.userData;
		EndTriggerType index = EndTriggerType.EnemyAnnihilation;
		string spriteName = NormalBattle;
		if( manager.endInfo != null )
		{
			foreach( EndInfo eInfo in manager.endInfo)
			{
				EndType type = (EndType)eInfo.type;
				if( type == EndType.WIN )
				{
					EndTriggerType triggerType = (EndTriggerType)eInfo.triggerType;
					switch( triggerType )
					{
					case EndTriggerType.EnemyAnnihilation:
						break;
					case EndTriggerType.AllyAnnihilation:
						break;
					case EndTriggerType.PlayerLifeOut:
						break;
					case EndTriggerType.BossSubjugation:
						spriteName = BossBattle;
						break;
					case EndTriggerType.TimeOut:
						if( index != EndTriggerType.BossSubjugation )
						{
							spriteName = TimeBattle;
						}
						break;
					}
					// Remembers the previous WIN trigger; for example, BossSubjugation followed by
					// TimeOut still gives the boss title, and TimeOut followed by BossSubjugation
					// also gives it.
					index = triggerType;
				}
			}
		}
		SetSprite( spriteName );
	}
	
	private void SetSprite( string titleSpriteName )
	{
		_titleSprite.spriteName = titleSpriteName;
		_titleSprite.MakePixelPerfect();
	}
	
	private void Start ()
	{
	}
	
	private void Update ()
	{
	}
}

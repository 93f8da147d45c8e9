/*
 * Renders one raid log entry: the time as MM/dd HH:mm, the user's name in the log's color, the
 * command used, the damage and the leader card image. SetItemContent and OnEnable both rebuild the
 * labels, and nothing changes while no log is set.
 */
using UnityEngine;

public class RaidLogTableItemWidget : TDUITableItemWidget 
{
	private TDRaidLog log;
	
	[SerializeField]
	private UITextureCard _card;
	[SerializeField]
	private UILabel timestamp;
	[SerializeField]
	private UILabel text;
	[SerializeField]
	private UILabel value;
	
	
	private bool reposition;
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	}
	
	public override void SetItemContent(object content)
	{
		log = content as TDRaidLog;
		UpdateObject();
	}
	
	public void OnEnable()
	{
		UpdateObject();
	}
	
	public void UpdateObject()
	{
		if (log != null)
		{
			timestamp.text = string.Format("{0:D2}/{1:D2} {2:D2}:{3:D2}",
				log.timestamp.Month, log.timestamp.Day, log.timestamp.Hour, log.timestamp.Minute);
			
			// The NGUI tag [FFFFFF] switches back to white after the colored user name.
			text.text = log.textColor + log.userName + "[FFFFFF]因";
			
			TDRaidData raidData = TDDataManager.instance.raidData;
			// Command 0 means the first attack. Other ids are looked up in raidData.commands, and
			// an unmatched id adds no command name.
			if (log.command == 0)
			{
				text.text += "初次攻擊";
			} 
			else
			{
				foreach (ProtocolStruct.RaidCommand command in raidData.commands)
				{
					if (command.id == log.command)
					{
						text.text += command.name;
						break;
					}
				}
			}
			if (log.combo > 0)
			{
				// With combo 2 and value 500, this reads "3次攻擊500的傷害".
				value.text = ((log.combo+1) + "次攻擊"+log.value +"的傷害");
			}
			else
			{
				value.text = (log.value + "的傷害");
			}
			
			_card.LoadTexture(log.leaderCard, Card.CardSize.S, false);
		}
	}
	
	public void OnTap()
	{
		Debug.Log("RaidLogListItemWidget::OnTap");
	}
}

/*
 * Card overlay whose setters fill the cost label, pick the attack-type icon and toggle the leader
 * and guest marks. The icon name is "icon_" plus the lowercased attack-type string plus "_quest".
 */
using UnityEngine;

public class S201_CardDetail : MonoBehaviour
{
	[SerializeField]
	private UILabel		_cost;
	[SerializeField]
	private UISprite	_atkType;
	[SerializeField]
	private UISprite	_leader;
    [SerializeField]
    private UISprite _guest;

    public void SetCost(string text)
    {
        _cost.text = text;
    }

    public void SetAtkType(AtkType type)
    {
		_atkType.spriteName = "icon_" + TDCardUtility.GetAtkTypeString(type).ToString().ToLower()+"_quest";
    }

    public void IsLeader(bool value)
    {
        _leader.enabled = value;
    }

    public void IsGuest(bool value)
    {
        _guest.enabled = value;
    }
}

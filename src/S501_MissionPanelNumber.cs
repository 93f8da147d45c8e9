/*
 * Stores a panel number; setting the flag sends "BoardAlpha" with that number to this object's
 * components.
 */
using UnityEngine;

public class S501_MissionPanelNumber : MonoBehaviour {
	
	//受け取るパネル番号
	public int PanelNumber;
	
	//アルファを建てるフラグ
	public int PanelFlag;
	
	public void  Panel(int aVal)
	{
		PanelNumber = aVal;
		Debug.Log("ミッション番号渡されました");
	}
	
	public void  PanelClearFlag(int flag)
	{
		PanelFlag = flag;
		Debug.Log("ミッション終わったフラグをたてました");
		SendMessage("BoardAlpha", PanelNumber);
	}
}

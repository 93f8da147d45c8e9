/*
 * Shows a level-up window comparing stats before and after. SetLevel fills the labels, and
 * ShowLevelUp starts the animation and returns a coroutine that ends when OnTapClose is received.
 * Update replays the loop whenever the animation stops while shown, and CoFadeout stops that
 * before fading.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("OlympusBattle/LevelUpWindow")]
public class S201_LevelUpWindow : FadeWindow
{
	[SerializeField] private SmoothMoves.BoneAnimation levelup;
	[SerializeField] private UILabel label_header;
	[SerializeField] private UILabel label_l;
	[SerializeField] private UILabel label_r;

	private bool tapClose = false;
	private bool isShow = false;

	public void SetLevel(int before,int after)
	{
		Debug.Log("Levelup! Before:" + before.ToString() + "after:" + after.ToString());
		UserLevelMap data_after = null;
		UserLevelMap data_before = null;;

		data_before = UserLevelMap.GetUserLevel(before);
		data_after = UserLevelMap.GetUserLevel(after);

		// If either level has no map entry, the labels keep their previous text.
		if(data_before == null || data_after == null)
		{
			return;
		}

		label_header.text = 	"Congratulations！\nLV" + after.ToString() + "提升！\n體力已全部回復。";
		// Each changed value is tinted red and followed by a white tag, while an unchanged value
		// uses white. For example, cost 50 to 55 gives 50→[FF0000]55[FFFFFF].
		label_l.text = 			"編成COST:" + data_before.maxCost + "→" + getColor(data_before.maxCost,data_after.maxCost) + data_after.maxCost + "[FFFFFF]";
		label_l.text +=			"\n最大HP:" + data_before.maxHp + "→" + getColor(data_before.maxHp,data_after.maxHp) + data_after.maxHp + "[FFFFFF]";
		label_r.text =			"最大體力:" + data_before.maxActPt + "→" + getColor(data_before.maxActPt,data_after.maxActPt) + data_after.maxActPt + "[FFFFFF]";
		label_r.text +=			"\n最大MP:" + data_before.maxMp + "→" + getColor(data_before.maxMp,data_after.maxMp) + data_after.maxMp + "[FFFFFF]";
	}


	private string getColor(int before,int after)
	{
		string color = string.Empty;
		if(before != after)
		{
			color = "[FF0000]";
		}
		else
		{
			color = "[FFFFFF]";
		}
		return color;
	}



	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(levelup != null && isShow)
		{
			if(levelup.isPlaying == false)
			{
				levelup.Play("Loop");
			}
		}
	}
	
	public Coroutine ShowLevelUp()
	{
		isShow = true;
		levelup.Play("Start");
		return StartCoroutine(CoWaitForClose());
	}
	
	private IEnumerator CoWaitForClose()
	{
		while(tapClose == false)
		{
			yield return 0;
		}
	}
	
	public override IEnumerator CoFadeout(float duration)
	{
		isShow = false;
		// isShow is cleared first so Update does not restart the loop during the fade.
		levelup.gameObject.SetActiveRecursively(false);
		return base.CoFadeout (duration);
	}
	
	private void OnTapClose()
	{
		tapClose = true;
	}
}

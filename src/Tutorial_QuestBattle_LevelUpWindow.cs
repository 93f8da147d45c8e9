/*
 * Shows the level-up window. SetLevel fills three labels from the user level table for the old and
 * new levels. ShowLevelUp starts the bone animation and returns a coroutine that ends once the
 * close text is tapped, and Update keeps the animation looping while the window is shown.
 * CoFadeout hides the animation before the base fade runs.
 */
using System.Collections;
using UnityEngine;

public class Tutorial_QuestBattle_LevelUpWindow : FadeWindow
{
	//---------------------------------------------------------------------------
	/// <summary>
	/// レベルアップ.
	/// </summary>
	[SerializeField]
	private SmoothMoves.BoneAnimation		levelup;
	
	/// <summary>
	/// Label タイトル.
	/// </summary>
	[SerializeField]
	private UILabel							label_header;
	/// <summary>
	/// Label 左.
	/// </summary>
	[SerializeField]
	private UILabel							label_l;
	/// <summary>
	/// Label 右.
	/// </summary>
	[SerializeField]
	private UILabel							label_r;
	

	
	/// <summary>
	/// 閉じるのフラグ.
	/// </summary>
	private bool		tapClose	= false;
	
	/// <summary>
	/// 表示フラグ.
	/// </summary>
	private bool		isShow		= false;
	

	/// <summary>
	/// レベルをセット.
	/// </summary>
	public void SetLevel(int before, int after){
	
		Debug.Log("Levelup! Before:"+before+"after:"+after);

		// ユーザレベルマスタ.
		UserLevelMap mapBefore = UserLevelMap.GetUserLevel(before);
		UserLevelMap mapAfter = UserLevelMap.GetUserLevel(after);
		// If either level has no entry in the table, the labels keep their previous text.
		if(mapBefore != null && mapAfter != null){
			
			label_header.text = "Congratulation！"+"\n"+ "LV" + after + "提升！"; 
			
			// Each line reads old→new, with the new value wrapped in an NGUI color code: red if it
			// changed, white if not, then reset to white. Example: cost 20 to 25 yields
			// 20→[FF0000]25[FFFFFF].
			label_l.text = "編成COST:"+ mapBefore.maxCost.ToString() + "→" + getColor(mapBefore.maxCost,mapAfter.maxCost) + mapAfter.maxCost.ToString() + "[FFFFFF]";
			label_l.text += "\n最大HP:" + mapBefore.maxHp.ToString() + "→" + getColor(mapBefore.maxHp,mapAfter.maxHp)  + mapAfter.maxHp.ToString() + "[FFFFFF]";
			label_r.text = "最大體力:" + mapBefore.maxActPt.ToString() + "→" + getColor(mapBefore.maxActPt,mapAfter.maxActPt)  + mapAfter.maxActPt.ToString() + "[FFFFFF]";
			label_r.text += "\n最大MP:" + mapBefore.maxMp.ToString() + "→" + getColor(mapBefore.maxMp,mapAfter.maxMp)  + mapAfter.maxMp.ToString() + "[FFFFFF]";
		}
	}
	
	private string getColor(int before,int after){
		string ret = string.Empty;
		if(before != after){
			ret = "[FF0000]";
		}else{
			ret = "[FFFFFF]";
		}
		
		return ret;
	}
	
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// 初期化.
	/// </summary>
	//---------------------------------------------------------------------------
	void Start () {
		
	}
	
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// 更新.
	/// </summary>
	//---------------------------------------------------------------------------
	void Update (){
		// Once the Start clip ends, Loop is played each time the animation stops, but only while
		// isShow is true.
		if(levelup != null && isShow && !levelup.isPlaying){
			levelup.Play("Loop");
		}
	}
	//---------------------------------------------------------------------------
	/// <summary>
	/// クリアのアニメーションの開始.
	/// </summary>
	//---------------------------------------------------------------------------
	public Coroutine ShowLevelUp(){
		
		isShow = true;
		levelup.Play("Start");
		return StartCoroutine(CoWaitForClose());
	}
	
	
	/// <summary>
	/// closeの文字タップを待つ.
	/// </summary>
	private IEnumerator CoWaitForClose(){
		while(!tapClose){
			yield return 0;
		}
	}
	
	//---------------------------------------------------------------------------
	/// <summary>
	/// 終了.
	/// </summary>
	//---------------------------------------------------------------------------
	public override IEnumerator CoFadeout(float duration)
	{
		isShow = false;
		levelup.gameObject.SetActiveRecursively(false);
		// isShow is cleared and the animation object deactivated before the base fade, so Update
		// does not play Loop during fade-out.
		return base.CoFadeout(duration);
	}
	
	/// <summary>
	/// 閉じるをタッチ.
	/// </summary>
	private void OnTapClose(){
		// In this class, this is the only place tapClose becomes true, which ends CoWaitForClose.
		tapClose		= true;
	}
}

/*
 * Plays the raid result sequence. CoShow turns the raid battle status into title/value pairs
 * through AddLabel, slides the window in and plays the win or lose animation. It then builds score
 * rows twice, instantly under the detail root and animated under the view. It waits for the reward
 * button, then clears the view down to one row. Reward groups from SetParam are then added one by
 * one while a SpringPanel scrolls the table. Setting isSkip through the skip button cuts most
 * durations and waits to zero. CoHide slides the window out and destroys the rows, the table
 * children and the collected labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtocolStruct;

public class RaidRewardWindow : MonoBehaviour
{
	/// <summary>
	/// Both on-screen positions are zero; tweens move between these and the start or hide positions
	/// below.
	/// </summary>
	static readonly float showPosition = 0.0f;
	static readonly float showSkipPosition = 0.0f;
	
	[SerializeField]
	TweenPositionY skipTween;
	[SerializeField]
	TweenPositionX tween;
	[SerializeField]
	UILabel bossName;
	[SerializeField]
	UITable table;
	[SerializeField]
	UIButton rewardButton;
	[SerializeField]
	new Animation win;
	[SerializeField]
	new Animation lose;
	[SerializeField]
	Transform view;
	[SerializeField]
	UIButton scoreDetailButton;
	[SerializeField]
	TweenPositionX scoreDetailWindow;
	[SerializeField]
	Transform scoreDetailRoot;
	
	[SerializeField]
	UIDraggablePanel draggablePanel;
	/// <summary>
	/// Rest target for the SpringPanel; SetPanelPosition adds the table height to its y.
	/// </summary>
	Vector3 _defaultDraggablePanelPositon = new Vector3(0f,150f,0f);
	
	[SerializeField]
	RaidRewardTitle rewardTitlePrefab;
	[SerializeField]
	RaidRewardContent rewardContentPrefab;
	
	[SerializeField]
	RaidResultScoreContent scoreContentPrefab;
	
	[SerializeField]
	private UIButton skipButton;
	
	/// <summary>
	/// Filled by AddLabel and read by every CoShowScore call; entries stay until CoHide clears
	/// them.
	/// </summary>
	List<KeyValuePair<string,string>> labels = new List<KeyValuePair<string,string>>();
	/// <summary>
	/// Score rows created per parent by CoShowScore, in creation order; CoLeaveDestroy removes them
	/// from the front.
	/// </summary>
	Dictionary<Transform,List<RaidResultScoreContent>> contents = new Dictionary<Transform, List<RaidResultScoreContent>>();
	
	static readonly float startPosition = 860.0f;
	static readonly float hidePosition = -860.0f;
	static readonly float hideSkipPosition = -120.0f;
	
	/// <summary>
	/// Set only by OnTapSkipBattle and reset at the start of CoShow; it zeroes durations and ends
	/// the button wait early.
	/// </summary>
	bool isSkip {get;set;}
	
	void OnEnabled()
	{
		this.win.gameObject.SetActiveRecursively(false);
		this.lose.gameObject.SetActiveRecursively(false);
	}
	
	public void SetParam ( string bossName, List<KeyValuePair<string,List<TDRewardData>>> rewards )
	{
		this.bossName.text = bossName;
		this.rewards = rewards;
	}
	/// <summary>
	/// Besides hiding the skip button, this jumps any playing result animation to its end by
	/// setting its time to its length.
	/// </summary>
	public void OnTapSkipBattle()
	{
		Debug.Log("OnTapSkipButton");
		this.skipButton.isEnabled = false;
		TDGameObjectUtility.SetAndPlayTween(this.skipTween,showSkipPosition,hideSkipPosition,0.5f);
		this.isSkip = true;
		if(this.win.isPlaying)
		{
			var time = this.win.animation["Result_Win"].length;
			this.win.animation ["Result_Win"].time = time;
		}
		
		if(this.lose.isPlaying)
		{
			var time = this.lose.animation["Result_Lose"].length;
			this.lose.animation["Result_Lose"].time = time;
		}
	}
	
	/// <summary>
	/// Waits for any running detail tween to finish first, so an open and a close never start on
	/// top of each other.
	/// </summary>
	public System.Collections.IEnumerator OnTapScoreDetail()
	{
		while(this.scoreDetailWindow.enabled)
		{
			yield return 0;	
		}
		TDGameObjectUtility.SetAndPlayTween(this.scoreDetailWindow,startPosition,showPosition,0.5f);		
	}
	
	public System.Collections.IEnumerator OnTapCloseDetail()
	{
		while(this.scoreDetailWindow.enabled)
		{
			yield return 0;	
		}
		TDGameObjectUtility.SetAndPlayTween(this.scoreDetailWindow,showPosition,hidePosition,0.5f);		
	}
	
	/// <summary>
	/// 表示コルーチン
	/// </summary>
	public Coroutine Show ()
	{
		this.skipButton.gameObject.SetActiveRecursively(false);
		return StartCoroutine( CoShow() );
	}
	bool isButtonTap = false;
	List<KeyValuePair<string,List<TDRewardData>>> rewards;
	
	/// <summary>
	/// Shows the result sequence; SetParam must have supplied rewards first, or the reward loop has
	/// nothing to iterate.
	/// </summary>
	System.Collections.IEnumerator CoShow ()
	{
		isSkip = false;
		// 背景だけ見せて、他は非表示
		this.table.gameObject.SetActiveRecursively(false);
		
		
	
		var rbs = TDDataManager.instance.raidData.battleStatus;
		if(rbs.battleResult == TDRaidBattleStatus.BattleResult.Win)		
		{
			this.AddLabel("討伐時間:",rbs.elapsedTime + "秒");					
		}
		
		// Sums point plus timeBonus of each entry to show the total before this battle. Example:
		// totalPoint 1500 with entries 300+50 and 200+0 gives getPoint 550, shown as
		// "950→1500pt.".
		int getPoint = 0;
		foreach(DestroyPoint p in rbs.points)
		{
			// Stays empty for a type not listed below, so that row shows just ":" before the
			// value.
			String title = String.Empty;
			
		
			switch((TDRaidBattleStatus.DestroyPointType)p.type)
			{		
			case TDRaidBattleStatus.DestroyPointType.Finder:
				title="發現者獲得點數";
				break;
			case TDRaidBattleStatus.DestroyPointType.Killer:
				title="討伐獲得點數";
				break;
			case TDRaidBattleStatus.DestroyPointType.Friend:
				title="討伐者好友";
				break;
			case TDRaidBattleStatus.DestroyPointType.MvpBonus:
				title="MVP獲得點數";
				break;
			case TDRaidBattleStatus.DestroyPointType.AtkBonus:
				title="攻撃獲得點數";
				break;			
			}
			
			this.AddLabel(title + ":" ,p.point.ToString() + "pt."   );
		
			// Only finder and killer entries get an extra time-bonus row.
			switch((TDRaidBattleStatus.DestroyPointType)p.type)
			{		
			case TDRaidBattleStatus.DestroyPointType.Finder:
				this.AddLabel("　+發現者時間獎勵:" ,p.timeBonus.ToString() + "pt."   );
				break;
			case TDRaidBattleStatus.DestroyPointType.Killer:
				this.AddLabel("　+討伐者時間獎勵:" ,p.timeBonus.ToString() + "pt."   );
				break;
			}
			
			getPoint += p.point;
			getPoint += p.timeBonus;
		}
		
		float duration = 0.5f;
		if(rbs.battleResult == TDRaidBattleStatus.BattleResult.Win)		
		{
			this.AddLabel("得分:" ,(rbs.totalPoint - getPoint).ToString() + "→" + rbs.totalPoint.ToString() + "pt."   );
		}
		// 表示
		TDGameObjectUtility.SetAndPlayTween( tween, startPosition, showPosition, duration );		
		TDGameObjectUtility.SetAndPlayTween( skipTween, hideSkipPosition, showSkipPosition, duration );
		
		this.skipButton.isEnabled = false;
		
		// 報酬獲得ボタンを非アクティブに
		rewardButton.isEnabled = false;
		win.gameObject.SetActiveRecursively(false);
		lose.gameObject.SetActiveRecursively(false);
		scoreDetailButton.gameObject.SetActiveRecursively(false);
		
		// 表示が終わるまで待つ
		while( tween.enabled )
		{
			yield return 0;
		}
		
		this.skipButton.isEnabled = true;
		// 討伐したら勝利アニメ、負けたら敗北アニメを再生
		if(rbs.battleResult == TDRaidBattleStatus.BattleResult.Win)		
		{
			//勝利
			// 再生
			yield return StartCoroutine( TDGameObjectUtility.CoPlayAnimation(
				win, "Result_Win",true,AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable
			));			
		}
		else if(rbs.battleResult == TDRaidBattleStatus.BattleResult.Break)
		{
			yield return StartCoroutine( TDGameObjectUtility.CoPlayAnimation(
				lose, "Result_Lose",true,AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable
			));
		}
	
		// This duration is also the one the first reward group sees later, unless it is reassigned
		// below.
		if(this.isSkip == false)
		{
			duration = 0.3f;
		}			
		else
		{
			duration = 0f;
		}
		
		// スコア表示
		yield return ShowScore(0f,scoreDetailRoot);
		
		yield return ShowScore(duration,this.view);	
		
		// When skipped, no tap is awaited; CoWaitForButtonTap would also return as soon as isSkip
		// is set.
		if(this.isSkip == false)
		{
			// 報酬獲得ボタンをアクティブに
			this.rewardButton.isEnabled = true;
			// ボタンタップ待ち
			yield return WaitForButtonTap(false);
			// 報酬獲得ボタンを非アクティブに
			this.rewardButton.isEnabled = false;
		}
		
		if(this.isSkip == false)
		{
			duration = 0.15f;			
		}			
		else
		{
			duration = 0f;
		}
		
		// リザルトを離脱させる
		yield return LeaveDestroy(1,duration,this.view);
		
		// Strength 100 makes the panel return to rest much faster than the default 10.
		var sp = this.SetDefaultPosition(100f);
		while(sp.enabled)
		{
			yield return 0;	
		}
		
		// Scroll bars show only while dragging during the automatic scrolling, then revert to
		// OnlyIfNeeded at the end.
		this.draggablePanel.showScrollBars = UIDraggablePanel.ShowCondition.WhenDragging;		
		this.table.gameObject.SetActiveRecursively(true);
		
		// 報酬獲得
		var time = 0f;
		// Zero-padded names ("000", "001", …) keep creation order when the names are compared as
		// text.
		int index = 0;
		// Counts every group, empty ones too, so it can be compared with rewards.Count to find the
		// last group.
		int lowIndex = 0;
		foreach ( KeyValuePair<string,List<TDRewardData>> kvp in this.rewards )
		{
			lowIndex++;
			if(kvp.Value != null && kvp.Value.Count > 0)
			{
				// タイトル生成
				var title = TDGameObjectUtility.CreateObjectFromPrefab<RaidRewardTitle>(this.rewardTitlePrefab, this.table.transform);
				title.label.text = kvp.Key;
				
				title.gameObject.name = string.Format("{0:D3}", index++);
				this.table.repositionNow = true;
				//	!!!
				//	!!!	透明なGameObjectだとパネルの大きさの計算が出来ないからのワークアラウンド
				//	!!!
				if(duration > 0){ yield return 0; }
				
				Vector3 pos;
				
				if(this.isSkip == false)
				{
					duration = 0.2f;
					time = 0f;
					while( time < duration )
					{
						time += Time.deltaTime;
						if( time > duration ) { time = duration; }
						var t = time / duration;
						
						
						pos = title.gameObject.transform.localPosition;						
						// Slides x from -20 at t = 0 to 270 at t = 1; at t = 0.5, x is -145 + 270
						// = 125.
						pos.x = -290f * (1 - t) + 270;
						title.gameObject.transform.localPosition = pos;
						if(duration > 0){ yield return 0; }
					}
				}
				
				
				// Snaps to the final x, which also places the title when the slide was skipped.
				pos = title.gameObject.transform.localPosition;						
				pos.x = 270;
				title.gameObject.transform.localPosition = pos;
				
				// 報酬のアイテムを表示
				
				if(this.isSkip == false)
				{
					yield return new WaitForSeconds( 0.3f );
				}
				foreach(TDRewardData data in kvp.Value)
				{
					this.isButtonTap = false;
					var content = TDGameObjectUtility.CreateObjectFromPrefab<RaidRewardContent>(this.rewardContentPrefab, this.table.transform);
					content.SetItemContent(data);
					
					content.gameObject.name = string.Format("{0:D3}", index++);
					this.table.repositionNow = true;
					// One frame lets the table reposition before UpdateObject runs on the new
					// content.
					yield return 0;
					
					
					content.UpdateObject();					
					//	!!!
					//	!!!	透明なGameObjectだとパネルの大きさの計算が出来ないからのワークアラウンド
					//	!!!
					
					if(this.isSkip == false)
					{
						duration = 0.2f;
						
						time = 0f;
						while( time < duration )
						{
							time += Time.deltaTime;
							if( time > duration ) { time = duration; }
							var t = time / duration;
							
							
							pos = content.gameObject.transform.localPosition;						
							pos.x = -290f * (1 - t) + 270;
							content.gameObject.transform.localPosition = pos;
							
							yield return 0;
						}
					}
					
					pos = content.gameObject.transform.localPosition;						
					pos.x = 270;
					content.gameObject.transform.localPosition = pos;
					
					
					
					if(this.isSkip == false)
					{											
						yield return new WaitForSeconds( 0.3f );						
						
						
						// Items in the last group do not scroll the panel; those in earlier groups
						// scroll it to the table's bottom.
						if( lowIndex < rewards.Count )
						{							
							// ひとつの獲得アイテム終了ごとに下までスクロールする
							sp = this.SetPanelPosition();
							while(sp.enabled)
							{
								yield return 0;			
							}
						}
					}					
				}
			}
		}
		
		
		this.draggablePanel.showScrollBars = UIDraggablePanel.ShowCondition.OnlyIfNeeded;
		
		this.table.repositionNow = true;
		yield return 0;
		
		// 最初の位置に戻す
		// 最初の位置に行くためのスプリングパネルを設定
		sp = this.SetDefaultPosition();
		while(sp.enabled)
		{
			yield return 0;	
		}
		
		// When skipped, OnTapSkipBattle has already disabled and hidden the skip button.
		if(this.isSkip == false)
		{
			this.skipButton.isEnabled = false;
			TDGameObjectUtility.SetAndPlayTween( skipTween, showSkipPosition, hideSkipPosition, 0.5f );		
			
		}
		
		// The score detail button appears only after a win.
		if(rbs.battleResult == TDRaidBattleStatus.BattleResult.Win)		
		{
			scoreDetailButton.gameObject.SetActiveRecursively(true);
		}
		
		this.rewardButton.isEnabled = true;
		
		this.isButtonTap = false;
	}
	
	/// <summary>
	/// Aims the spring at the rest position raised by the table's height, reusing an existing
	/// SpringPanel or adding one. Example: a 600-unit-high table gives target (0, 750, 0).
	/// </summary>
	SpringPanel SetPanelPosition()
	{
		Bounds b2 = NGUIMath.CalculateRelativeWidgetBounds (this.table.transform);
		
		Vector3 pos = new Vector3 ( 0f, b2.size.y, 0f );
		
		var sp = this.draggablePanel.GetComponent<SpringPanel>();
		if(sp == null)
		{
			sp = this.draggablePanel.gameObject.AddComponent<SpringPanel>();
		}
			
		sp.target = _defaultDraggablePanelPositon + pos;
		sp.enabled = true;
			
		return sp;		
	}
	
	SpringPanel SetDefaultPosition(float strength = 10f)
	{
		var sp = this.draggablePanel.GetComponent<SpringPanel>();
		if(sp == null)
		{
			sp = this.draggablePanel.gameObject.AddComponent<SpringPanel>();
		}
			
		sp.target = _defaultDraggablePanelPositon;
		sp.strength = strength;
		sp.enabled = true;
			
		return sp;
	}
	
	/// <summary>
	/// Clears any earlier tap so that only a tap after this call ends the wait.
	/// </summary>
	public Coroutine WaitForButtonTap ( bool ignoreSkipButton)
	{
		isButtonTap = false;
		return StartCoroutine( CoWaitForButtonTap (ignoreSkipButton) );
	}
	
	System.Collections.IEnumerator CoWaitForButtonTap ( bool ignoreSkipButton )
	{
		// Ends on a tap, or once isSkip is set, unless ignoreSkipButton is true.
		while ( isButtonTap == false && (ignoreSkipButton || this.isSkip == false) )
		{
			yield return 0;
		}
		isButtonTap = false;
	}

	//--------------------------------------------------
	// 非表示コルーチン
	//--------------------------------------------------
	public Coroutine Hide ()
	{
		return StartCoroutine( CoHide() );
	}

	System.Collections.IEnumerator CoHide ()
	{
		// 報酬獲得ボタンを非アクティブに
		rewardButton.isEnabled = false;
		
		// スクロールを抜けて行く
		float duration = 0.5f;
		TDGameObjectUtility.SetAndPlayTween( tween, showPosition, hidePosition, duration );
		
		// 抜けて行くまで待つ
		while( tween.enabled )
		{
			yield return 0;
		}
		
		// 報酬獲得ボタンをアクティブに
		rewardButton.isEnabled = true;
		isButtonTap = false;
		
		// 子オブジェクトを消す
		LeaveDestroy(0,0f,this.view);
		LeaveDestroy(0,0f,this.scoreDetailRoot);
		this.labels.Clear();
		
		
		var list = this.table.children;
		while(list.Count > 0)
		{
			if(list[0] != null){
			Destroy(list[0].gameObject);				
				list.RemoveAt(0);
			}
		}
	}

	void OnTapButton ()
	{
		isButtonTap = true;
	}

	
	public void AddLabel(  string title, string label )
	{
		this.labels.Add ( new KeyValuePair<string, string>(title,label) );
	}
	
	public Coroutine ShowScore( float duration,Transform parent)
	{
		return StartCoroutine( CoShowScore(duration,parent) );	
	}
	
	/// <summary>
	/// Places each row 40 units below the previous one (the third row at y = -80) and copies the
	/// parent's active state to it. Each row waits for its own ShowLabel before the next row is
	/// made.
	/// </summary>
	System.Collections.IEnumerator CoShowScore(float duration,Transform parent)
	{
		var index = 0;
		foreach(KeyValuePair<string,string> kvp in this.labels)
		{
			var label = TDGameObjectUtility.CreateObjectFromPrefab<RaidResultScoreContent>(this.scoreContentPrefab, parent);
			label.gameObject.active = parent.gameObject.active;
			label.transform.localPosition = new Vector3(0f,(index++) * -40,0f);
			
			
			if(this.isSkip == false)
			{
				yield return label.ShowLabel(duration,kvp.Key,kvp.Value);
			}
			else
			{
				yield return label.ShowLabel(0f,kvp.Key,kvp.Value);				
			}
			// The list is created the first time a parent is used, and recreated if it is null.
			if(this.contents.ContainsKey(parent) == false)
			{
				this.contents.Add(parent,new List<RaidResultScoreContent>());
			}
			if(this.contents[parent] == null)
			{
				this.contents[parent] = new List<RaidResultScoreContent>();
			}
			
			this.contents[parent].Add(label);
		}
	}
	
	public Coroutine LeaveDestroy(int leave,float duration,Transform parent)
	{
		return StartCoroutine (this.CoLeaveDestroy(leave,duration,parent));	
	}
	
	/// <summary>
	/// Removes rows from the front of the parent's list until only `leave` remain. While each row
	/// is removed, later rows move up over `duration` from -40·i toward -40·(i-1). With duration 0
	/// the inner loop is skipped and nothing yields.
	/// </summary>
	System.Collections.IEnumerator CoLeaveDestroy(int leave, float duration,Transform parent)
	{		
		// 黙って解放
		if(this.contents.ContainsKey(parent))
		{
			var list = this.contents[parent];
			while(list.Count > leave)
			{
				if(list[0] != null)
				{
					GameObject.Destroy(list[0].gameObject);
					var time = 0f;
					while(time < duration)
					{
						time += Time.deltaTime;
						if(time > duration){time = duration;}
						var t = time / duration;
						
						for(float i = 1;i < list.Count; i++)
						{
							list[(int)(i)].transform.localPosition = new Vector3(0f,(i-t) * -40,0f);
						
						}
						if(duration > 0) {
					
							yield return 0;
					
						}
					}
				
					list.RemoveAt(0);
				}
				
				// Every remaining row is placed at y = 0, so a single row kept with leave 1 sits
				// at the top.
				for(float i = 0;i < list.Count; i++)
				{
					list[(int)(i)].transform.localPosition = new Vector3(0f,0 * -40,0f);
						
				}
			}
			
		}
	}}

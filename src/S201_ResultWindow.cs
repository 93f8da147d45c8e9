/*
 * Presents battle rewards one at a time and then a summary. setParams creates one icon per
 * positive amount in the fixed order exp, VM, friend, event and live points, then one per card and
 * per item, all parked to the right. ShowRewards must follow it. Its coroutine slides each icon
 * into place, shows card or item details where they apply and waits for a click. It then switches
 * to the result panel, flies the result icons in from the last reward's position, sets the rank
 * sprite and pops each point total one second apart. OnTapSkip shortens the slides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("OlympusBattle/ResultWindow")]
public class S201_ResultWindow : FadeWindow
{
	/// <summary>
	/// Pairs an icon with its source value. The runtime type of detail, a boxed int, CardInfo or
	/// ItemInfo, picks the reveal branch in CoMoveRewards.
	/// </summary>
	private class S201_ResultDatas
	{
		public RewardIcons icons;
		public object detail;
		
		public S201_ResultDatas(RewardIcons icons,object detail)
		{
			this.icons = icons;
			this.detail = detail;
		}
	}
	/// <summary>
	/// Built by setParams and set to null once CoMoveRewards has walked it.
	/// </summary>
	private List<S201_ResultDatas> _rewards;
	
	[SerializeField] GameObject dropItemContentPrefab;
	[SerializeField] Transform dropItemParent;
	[SerializeField] S104_CardDetail cardDetail;
	[SerializeField] S201_ItemDetail itemDetail;
	
	[SerializeField] GameObject rewardList;
	[SerializeField] GameObject result;
	
	[SerializeField] GameObject rankScale;
	[SerializeField] UISprite rankSprite;
	[SerializeField] UILabel getVM;
	[SerializeField] UILabel getExp;
	[SerializeField] UILabel getEp;
	[SerializeField] UILabel getLivePt;
	[SerializeField] UILabel getFriendPt;
	[SerializeField] UITable points;
	[SerializeField] GameObject EventPoint;
	[SerializeField] GameObject FriendPoint;
	[SerializeField] GameObject LivePoint;
	[SerializeField] Transform resultIcons;
	
	[SerializeField] public UIButton nextButton;
	
	[SerializeField] GameObject cardEffect;
	[SerializeField] GameObject itemEffect;
	
	int getEvPoint=0;
	int getLivePoint=0;
	int getFriendPoint=0;
	int getVMPoint=0;
	int getExpPoint=0;
	
	private ClearRank _rank = ClearRank.s;
	public ClearRank rank
	{
		get
		{
			return _rank;
		}
		set
		{
			_rank = value;
		}
	}
	
	/// <summary>
	/// Seconds per icon slide; OnTapSkip sets it to zero for the rest of the sequence.
	/// </summary>
	private float duration = 0.5f;
	
	public void setParams(int exp,int ep,int vm,int lp,int fp,ProtocolStruct.CardInfo[] cards,ProtocolStruct.ItemInfo[] getItems)
	{
		_rewards = new List<S201_ResultDatas>();
		
		// Zero or negative amounts get no icon. For example, exp 120, vm 0, fp 10 and one card
		// yield three icons: Exp, FriendPt and Card.
		if(exp > 0)
		{
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
			RewardIcons icons = go.GetComponent<RewardIcons>();
			icons.data = new TDRewardData(RewardType.Exp,exp,1);
			_rewards.Add(new S201_ResultDatas(icons,exp));
		}
		
		if(vm > 0)
		{
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
			RewardIcons icons = go.GetComponent<RewardIcons>();
			icons.data = new TDRewardData(RewardType.VM,vm,1);
			_rewards.Add(new S201_ResultDatas(icons,vm));
		}
		
		if(fp > 0)
		{
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
			RewardIcons icons = go.GetComponent<RewardIcons>();
			icons.data = new TDRewardData(RewardType.FriendPt,fp,1);
			_rewards.Add(new S201_ResultDatas(icons,fp));
		}
		
		if(ep > 0)
		{
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
			RewardIcons icons = go.GetComponent<RewardIcons>();
			icons.data = new TDRewardData(RewardType.EventPoint,ep,1);
			_rewards.Add(new S201_ResultDatas(icons,ep));
		}
		
		if(lp > 0)
		{
			GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
			RewardIcons icons = go.GetComponent<RewardIcons>();
			icons.data = new TDRewardData(RewardType.LivePoint,lp,1);
			_rewards.Add(new S201_ResultDatas(icons,lp));
		}
		
		if(cards != null)
		{
			foreach(ProtocolStruct.CardInfo cardInfo in cards)
			{
				GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
				RewardIcons icons = go.GetComponent<RewardIcons>();
				// Cards count as one each by card ID, while items below carry their own ID and
				// count.
				icons.data = new TDRewardData(RewardType.Card,cardInfo.cardId,1);
				_rewards.Add(new S201_ResultDatas(icons,cardInfo));
			}
		}
		
		if(getItems != null)
		{
			foreach(ProtocolStruct.ItemInfo info in getItems)
			{
				GameObject go = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab,dropItemParent);
				RewardIcons icons = go.GetComponent<RewardIcons>();
				icons.data = new TDRewardData(RewardType.Item,info.itemId,info.itemCnt);
				_rewards.Add(new S201_ResultDatas(icons,info));
			}
		}
		
		foreach(S201_ResultDatas data in _rewards)
		{
			// Every icon starts at x 640, so the slide toward x 0 brings it in from the right.
			data.icons.gameObject.transform.localPosition = new Vector3(640,-20,0);
		}
		
		getEvPoint = ep;
		getLivePoint = lp;
		getFriendPoint = fp;
		getVMPoint = vm;
		getExpPoint = exp;
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	public Coroutine ShowRewards()
	{
		return StartCoroutine(CoMoveRewards());
	}
	
	private bool _showNextItem = false;

	/// <summary>
	/// Each time the window is enabled, the detail panels, result panel and both effects start
	/// hidden.
	/// </summary>
	void OnEnable()
	{
		cardDetail.gameObject.SetActiveRecursively(false);
		itemDetail.gameObject.SetActiveRecursively(false);
		result.SetActiveRecursively(false);
		cardEffect.SetActiveRecursively(false);
		itemEffect.SetActiveRecursively(false);
	}
	
	void OnTapNext()
	{
		_showNextItem = true;
	}
	
	private bool _isSkip;
	void OnTapSkip()
	{
		//クリックしたがけーん
		_isSkip = true;
		
		// _isSkip is never cleared here, so after one skip every remaining slide jumps straight to
		// its slot, and zero duration makes later slides end at once. Each reward still waits for
		// a click.
		duration = 0;
	}
	
	private IEnumerator CoMoveRewards()
	{
		S104_CardDetailSE.PlayPopSE();
		
		S201_ResultDatas lastData = null;
		foreach(S201_ResultDatas data in _rewards)
		{
			lastData = data;
			float beginTime = Time.time;
			float endTime = beginTime + duration;
			
			Vector3 from = data.icons.gameObject.transform.localPosition;
			Vector3 to = new Vector3(0,-20,0);
			
			while( Time.time <= endTime )
			{
				// InverseLerp turns elapsed time into a 0 to 1 fraction. For example, begin 10.0
				// and end 10.5 at time 10.25 give 0.5, placing the icon at x 320.
				data.icons.gameObject.transform.localPosition = Vector3.Lerp(from,to,Mathf.InverseLerp(beginTime,endTime,Time.time));
				if(_isSkip) break;
				yield return 0;
			}
			// The loop can exit before the fraction reaches 1, so the final position is set
			// explicitly.
			data.icons.gameObject.transform.localPosition = to;

			if(data.detail is int)
			{
				yield return StartCoroutine(CoWaitForKey());
			}
			else if(data.detail is ProtocolStruct.CardInfo)
			{
				S104_CardDetailSE.PlayDetailMotionSE();
				
				cardEffect.SetActiveRecursively(true);
				cardEffect.animation.Stop();
				cardEffect.animation.Play("Start");
				// Gives the card effect 0.66 s to play before the detail panel appears.
				yield return new WaitForSeconds(0.66f);
				
				
				cardDetail.SetCardData(new TDCardData(data.detail as ProtocolStruct.CardInfo));
				cardDetail.gameObject.SetActiveRecursively(true);
				cardDetail.animation.Stop();
				cardDetail.animation.Play("Start");
				yield return StartCoroutine(CoWaitForKey());
				cardDetail.animation.Stop();
				cardDetail.animation.Play("Finish");
			}
			else if(data.detail is ProtocolStruct.ItemInfo)
			{
				itemDetail.gameObject.SetActiveRecursively(true);
				TDItemData target = TDGameDataManager.dropItemWithID((data.detail as ProtocolStruct.ItemInfo).itemId);
				itemDetail.name(target.name);
				
				itemEffect.SetActiveRecursively(true);
				yield return StartCoroutine(CoWaitForKey());
			}
		}
		
		_rewards = null;
		
		TDGameObjectUtility.SetLayerRecursively(gameObject,LayerMask.NameToLayer("UIMainLayer"));
		// With no rewards, the result icons animate from their own position. Otherwise the last
		// icon's point is carried from UI camera screen space into main camera world space.
		Vector3 targetPoint = resultIcons.position;
		if(lastData != null)
		{
			Vector3 screenPoint = TDApplication.instance.uiCamera.WorldToScreenPoint(lastData.icons.gameObject.transform.position);
			targetPoint = Camera.mainCamera.ScreenToWorldPoint(screenPoint);
		}
		
		rewardList.SetActiveRecursively(false);
		result.SetActiveRecursively(true);
		
		// MoveFrom and ScaleFrom animate from the given values back to the current ones over 0.5
		// s.
		iTween.MoveFrom(resultIcons.gameObject,targetPoint,0.5f);
		iTween.ScaleFrom(resultIcons.gameObject,Vector3.one * 0.1f,0.5f);
		
		yield return new WaitForSeconds(1.0f);
		
		// Ranks other than s, a, b and c leave the sprite unchanged.
		switch(rank)
		{
			case ClearRank.s:
				rankSprite.spriteName = _rankNames[0];
				break;
			case ClearRank.a:
				rankSprite.spriteName = _rankNames[1];
				break;
			case ClearRank.b:
				rankSprite.spriteName = _rankNames[2];
				break;
			case ClearRank.c:
				rankSprite.spriteName = _rankNames[3];
				break;
		}
		
		TweenAlpha.Begin(rankScale,0.5f,1);
		iTween.ScaleFrom(rankScale,Vector3.one * 2.0f,0.5f);
		
		yield return new WaitForSeconds(1.0f);
		
		getVM.text = "" + getVMPoint;
		getExp.text = "" + getExpPoint;
		getEp.text = "" + getEvPoint;
		getLivePt.text = "" + getLivePoint;
		getFriendPt.text = "" + getFriendPoint;
		
		iTween.ScaleTo(getVM.gameObject,Vector3.one * 2.0f,0.25f);
		TDSoundManager.Instance.PlaySE("UI_sys00");
		yield return new WaitForSeconds(1.0f);
		
		iTween.ScaleTo(getExp.gameObject,Vector3.one,0.25f);
		TDSoundManager.Instance.PlaySE("UI_sys00");
		yield return new WaitForSeconds(1.0f);
		
		iTween.ScaleTo(getEp.gameObject,Vector3.one,0.25f);
		iTween.ScaleTo(EventPoint.gameObject,Vector3.one * 2.0f,0.25f);
		TDSoundManager.Instance.PlaySE("UI_sys00");
		yield return new WaitForSeconds(1.0f);
		
		iTween.ScaleTo(getLivePt.gameObject,Vector3.one,0.25f);
		iTween.ScaleTo(LivePoint.gameObject,Vector3.one * 2.0f,0.25f);
		TDSoundManager.Instance.PlaySE("UI_sys00");
		yield return new WaitForSeconds(1.0f);
		
		iTween.ScaleTo(getFriendPt.gameObject,Vector3.one,0.25f);
		iTween.ScaleTo(FriendPoint.gameObject,Vector3.one * 2.0f,0.25f);
		TDSoundManager.Instance.PlaySE("UI_sys00");
		yield return new WaitForSeconds(1.0f);
		
		// Re-lays out the points table once every label has its final text and scale.
		points.Reposition();
	}
	
	/// <summary>
	/// The order matches the rank switch: index 0 for s through 3 for c.
	/// </summary>
	private string[] _rankNames = new string[]
	{
		"win_S",
		"win_A",
		"win_B",
		"win_C"		
	};
	
	protected IEnumerator CoWaitForKey()
	{
		// GetMouseButtonDown is true only in the frame a press begins, so a button already held
		// does not end the wait.
		while(Input.GetMouseButtonDown(0) == false)
		{
			yield return 0;
		}
	}
	
	void Update()
	{
	}
}

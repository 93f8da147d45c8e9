/*
 * Plays a quest's reward results screen in two stages. setService turns the finish-quest response
 * into reward icons and keeps them in _rewards: VM first if positive, then each card, then each
 * item. ShowRewards runs CoMoveRewards, which slides each icon in, shows its card or item detail,
 * waits for a tap and slides it out. The icons are then moved under resultIcons and laid out in a
 * summary while the VM label counts up, and the rank badge shrinks into place. OnTapNext and
 * OnTapSkip only set flags and the shared duration, which the coroutine checks each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial_QuestBattle_ResultWindow : FadeWindow {
	/// <summary>
	/// Pairs a spawned icon with its raw reward: a boxed int for VM, a CardInfo for a card or an
	/// ItemInfo for an item. CoMoveRewards casts detail back according to the icon's reward type,
	/// so each pairing must match its type.
	/// </summary>
	private class S201_ResultDatas {
		public RewardIcons icons;
		public object detail;
		public S201_ResultDatas(RewardIcons icons, object detail) {
			this.icons = icons;
			this.detail = detail;
		}
	}
	
	List<S201_ResultDatas> _rewards;
	
	[SerializeField] GameObject dropItemContentPrefab;
	[SerializeField] Transform dropItemParent;
	[SerializeField] S104_CardDetail cardDetail;
	[SerializeField] S201_ItemDetail itemDetail;
	[SerializeField] GameObject rewardList;
	[SerializeField] GameObject result;
	[SerializeField] GameObject rankScale;
	[SerializeField] UISprite rankSprite;
	[SerializeField] UILabel getVM;
	[SerializeField] Transform resultIcons;
	
	[SerializeField] GameObject cardEffect;
	[SerializeField] GameObject itemEffect;
	
	[SerializeField] Tutorial_QuestBattle_P003_Playing _phase003;

	bool _showNextItem = false;
	bool _isSkip = false;
	
	/// <summary>
	/// Chooses the rank sprite near the end of CoMoveRewards, so it must be set before that point;
	/// it defaults to s.
	/// </summary>
	private ClearRank _rank = ClearRank.s;
	public ClearRank rank {
		get {
			return _rank;
		}
		set {
			_rank = value;
		}
	}
	public void setService(ProtocolService.FinishQuestService service){
		_rewards = new List<S201_ResultDatas>();
		// Only a positive VM amount gets an icon; zero or a negative amount adds nothing.
		int vm =  service.response.getVM;
		if(vm > 0){
			
			GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab, dropItemParent);
			RewardIcons icon = obj.GetComponent<RewardIcons>();
			icon.data = new TDRewardData(RewardType.VM, vm, 1);
			_rewards.Add(new S201_ResultDatas(icon, vm));		
		}
		foreach(ProtocolStruct.CardInfo card in service.response.cards){
			GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab, dropItemParent);
			RewardIcons icon = obj.GetComponent<RewardIcons>();
			icon.data = new TDRewardData(RewardType.Card, card.cardId, 1);
			_rewards.Add(new S201_ResultDatas(icon, card));		
		}
		
		foreach(ProtocolStruct.ItemInfo item in service.response.getItems){
			GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(dropItemContentPrefab, dropItemParent);
			RewardIcons icon = obj.GetComponent<RewardIcons>();
			icon.data = new TDRewardData(RewardType.Item, item.itemId, item.itemCnt);
			_rewards.Add(new S201_ResultDatas(icon, item));		
		}	
		
		// Every icon starts 640 units to the right, which is where the first slide of
		// CoMoveRewards begins.
		foreach(S201_ResultDatas data in _rewards){
			data.icons.gameObject.transform.localPosition = new Vector3(640f, 0f, 0f);
		}
	}
	
	void Start(){
	}
	
	/// <summary>
	/// _rewards is created only in setService, so setService must run before this; CoMoveRewards
	/// reads _rewards.Count.
	/// </summary>
	public Coroutine ShowRewards() {
		return StartCoroutine(CoMoveRewards());	
	}
	
	/// <summary>
	/// Tween length shared with OnTapSkip. Each per-icon and VM tween resets it to 0.5 s, so a skip
	/// cuts short only the tween in progress and the per-icon walkthrough, while the summary stage
	/// still animates at normal speed.
	/// </summary>
	float duration = 0.5f;
	
	/// <summary>
	/// Hides both detail panels, the summary and both effects on every enable, so each showing
	/// starts with none of them visible.
	/// </summary>
	void OnEnable() {
		cardDetail.gameObject.SetActiveRecursively(false);
		itemDetail.gameObject.SetActiveRecursively(false);
		result.SetActiveRecursively(false);
		cardEffect.SetActiveRecursively(false);
		itemEffect.SetActiveRecursively(false);
	}

	void OnTapNext() {
		_showNextItem = true;
	}

	/// <summary>
	/// With duration at 0, the running while (currentTime &lt; duration) exits at its next check;
	/// _isSkip then breaks out of the icon loop.
	/// </summary>
	void OnTapSkip() {
		_isSkip = true;
		duration = 0f;
	}

	IEnumerator CoMoveRewards() {
		float currentTime = 0f;
		if(_rewards.Count > 0) {
			float distance = 640f;
			
			foreach(S201_ResultDatas datas in _rewards) {
				RewardIcons icon = datas.icons;
				if(icon != null){
					
					icon.Reload();

					currentTime = 0f;
					duration = 0.5f;
					while(currentTime < duration) {
						currentTime += Time.deltaTime;
						// Ease-out slide-in: progress = (1 − t)³, so at t = 0.5 the icon sits at
						// 640 × 0.125 = 80, and it reaches 0 at the end.
						float progress = 1f - Mathf.Clamp01(currentTime / duration);
						progress = progress * progress * progress;
						Vector3 pos = icon.transform.localPosition;
						pos.x = distance * progress;
						icon.transform.localPosition = pos;
						yield return 0;
					}
					if(_isSkip) break;

					icon.transform.localPosition = Vector3.zero;
					
					float move = 0f;
					// 出現時の演出
					if(icon.data.type == RewardType.Card) {
						// A card needs two taps: one to dismiss the effect before the icon steps
						// left by 160, and one after the card detail appears.
						cardEffect.SetActiveRecursively(true);
						while(!_showNextItem && !_isSkip) {
							yield return 0;
						}
						if(_isSkip) break;
						
						// Clearing the flag after each wait stops a single tap from also
						// satisfying the next wait.
						_showNextItem = false;

						cardEffect.SetActiveRecursively(false);

						// 出る
						move = 160f;
						// Ease-in step left: x = −160 × t³, so at t = 0.5 the icon is at −20.
						currentTime = 0f;
						while(currentTime < duration) {
							currentTime += Time.deltaTime;
							float progress = Mathf.Clamp01(currentTime / duration);
							progress = progress * progress * progress;
							Vector3 pos = icon.transform.localPosition;
							pos.x = -1f * move * progress;
							icon.transform.localPosition = pos;
							yield return 0;
						}
						if(_isSkip) break;

						icon.transform.localPosition = new Vector3(-1f * move, 0f, 0f);
						
						ProtocolStruct.CardInfo info = datas.detail as ProtocolStruct.CardInfo;
						cardDetail.SetCardData(new TDCardData(info));
						cardDetail.gameObject.SetActiveRecursively(true);
					}
					else if(icon.data.type == RewardType.Item) {
						// An item shows its detail and effect at once, with no extra tap and no
						// step left, so move stays 0.
						ProtocolStruct.ItemInfo info = datas.detail as ProtocolStruct.ItemInfo;
						TDItemData item = new TDItemData(info);
						itemDetail.name(item.name);
						itemDetail.gameObject.SetActiveRecursively(true);
						itemEffect.SetActiveRecursively(true);	
					}
					
					// Every reward, VM included, waits here for one tap before it leaves.
					while(!_showNextItem && !_isSkip) {
						yield return 0;
					}
					if(_isSkip) break;
					
					_showNextItem = false;
					
					cardDetail.gameObject.SetActiveRecursively(false);
					itemDetail.gameObject.SetActiveRecursively(false);
					cardEffect.SetActiveRecursively(false);
					itemEffect.SetActiveRecursively(false);

					// 移動する
					currentTime = 0f;
					while(currentTime < duration) {
						currentTime += Time.deltaTime;
						float progress = Mathf.Clamp01(currentTime / duration);
						progress = progress * progress * progress;
						Vector3 pos = icon.transform.localPosition;
						// Goes from −move to −distance. For a card: −160 − 480·t³, ending at −640.
						// For VM and items: 0 − 640·t³, also ending at −640.
						pos.x = (-1f * move) + (distance - move) * -1f * progress;
						icon.transform.localPosition = pos;
						yield return 0;
					}
					if(_isSkip) break;
					
					icon.transform.localPosition = new Vector3(distance * -1f, 0f, 0f);
				}
			}
		}

		// The rank badge starts at 1 + 1.5 = 2.5 times its size and shrinks to 1 at the end.
		float scale = 1.5f;
		rankSprite.spriteName = "p39_rank_"+_rank.ToString();
		rankScale.transform.localScale = new Vector3(1f + scale, 1f + scale, 1f);

		// Gathers every icon under resultIcons at x = −960, including any left midway by a skip,
		// before the summary places them.
		foreach(S201_ResultDatas datas in _rewards){
				datas.icons.transform.parent = resultIcons;
				datas.icons.transform.localPosition = new Vector3(-960f, 0f, 0f);
		}
		
		yield return 0;
		
		getVM.text = "0";
		
		rewardList.SetActiveRecursively(false);
		result.SetActiveRecursively(true);
		rankScale.SetActiveRecursively(false);
		
		Vector3 cardStart = new Vector3(-160f, -120f, 0f);
		Vector3 itemStart = new Vector3(-160f, -220f, 0f);
		float size = 112f;
		
		int cardCount = 0;
		int itemCount = 0;
		Vector3 contentScale = new Vector3(0.6f, 0.6f, 1f);
		// The summary runs in _rewards order. VM counts up linearly: 300 VM shows 150 at t = 0.5.
		// Cards and items each fill their own row, 112 units apart at 0.6 scale, with a 0.5 s wait
		// per icon.
		foreach(S201_ResultDatas datas in _rewards){
			switch(datas.icons.data.type){
				case RewardType.VM:
					currentTime = 0f;
					duration = 0.5f;
					int value = (int)datas.detail;
					while(currentTime < duration) {
						currentTime += Time.deltaTime;
						float progress = Mathf.Clamp01(currentTime / duration);
						int vm = (int)(progress * value);
						getVM.text = vm.ToString();
						yield return 0;
					}
					break;
				case RewardType.Card:
    				// The condition cardCount ≤ 5 admits counts 0 to 5, so at most six cards are
    				// placed. The third card (count 2) lands at x = −160 + 224 = 64, y = −120. Any
    				// card past the sixth stays at x = −960.
    				if(cardCount <= 5){
	    				datas.icons.Reload();
						datas.icons.transform.localScale = contentScale;
						datas.icons.transform.localPosition = cardStart;
						Vector3 pos = datas.icons.transform.localPosition;
						pos.x += size*cardCount;
						datas.icons.transform.localPosition = pos;
						cardCount++;
						yield return  new WaitForSeconds(0.5f);		
					}
					break;
				case RewardType.Item:
					// Items follow the same rule on the y = −220 row.
					if(itemCount <= 5){
						datas.icons.Reload();
						datas.icons.transform.localScale = contentScale;
						datas.icons.transform.localPosition = itemStart;
						Vector3 ipos = datas.icons.transform.localPosition;
						ipos.x += size*itemCount;
						datas.icons.transform.localPosition = ipos;
						itemCount++;
						yield return  new WaitForSeconds(0.5f);
					}
					break;
			}
		}
		
		rankScale.SetActiveRecursively(true);
		
		currentTime = 0f;
		duration = 0.5f;
		while(currentTime < duration) {
			currentTime += Time.deltaTime;
			// Badge shrink: scale = 1 + 1.5 × (1 − t)³, which is 1.1875 at t = 0.5 and 1 at the
			// end.
			float progress = 1f - Mathf.Clamp01(currentTime / duration);
			progress = progress * progress * progress;
			float mate = 1f + (scale*progress);
			rankScale.transform.localScale = new Vector3(mate, mate, 1f);
			yield return 0;
		}
		Debug.Log("Complete ShowResult");
	}
	
	/// <summary>
	/// Yields each frame until the primary mouse button is pressed.
	/// </summary>
	protected IEnumerator CoWaitForKey() {
		while(!Input.GetMouseButtonDown(0)) {
			yield return 0;
		}
	}
	
	void Update () {
	
	}
}

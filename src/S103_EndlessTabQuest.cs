/*
 * Drives the quest tab of an endless event: the first selection builds campaign banners from the
 * current endless data, and every selection refreshes the level, rank, period, stamina and
 * next-reward labels. Banners go into a text list and an image list. When a list holds more than
 * one banner, Update times the front banner and after showTime starts CoClosingCampaign. That
 * coroutine shrinks the banner vertically, moves it to the back of its list and re-lays the list
 * along z. OnDisable stops the coroutines and finishes any rotation left half done, so lists and
 * scales stay consistent when the tab returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class S103_EndlessTabQuest : MonoBehaviour
{
	[SerializeField]
    private UILabel                title;
    [SerializeField]
    private UISprite           titleBG;
	[SerializeField]
	private GameObject campaignPrefab;
	[SerializeField]
	private GameObject campaignTRoot;
	[SerializeField]
	private GameObject campaignIRoot;
	[SerializeField]
	private UISprite           clearedTitle;
	[SerializeField]
    private S103_EndlessNumber levelNumber;
    [SerializeField]
    private GameObject         inRank;
    [SerializeField]
    private GameObject         outRank;
    [SerializeField]
    private S103_EndlessNumber rankingNumber;
    [SerializeField]
    private UILabel            endday;
    [SerializeField]
    private UILabel            useStamina;
    [SerializeField]
    private UIButton           playQuest;
	[SerializeField]
	private RewardIcons        nextReward;
	[SerializeField]
	private UILabel 		   rewardName;
	[SerializeField]
	private UILabel 		   rewardCond;
	
	//最初に一回だけ。
	private bool				_initialized = false;
	
	/// <summary>
	/// Set by Initialize only when the matching list has two or more banners; a single banner never
	/// rotates.
	/// </summary>
	private bool _isAnimationText;
	private bool _isAnimationImage;
	/// <summary>
	/// Seconds the front banner has been shown; reset only when its close ends, so one cycle lasts
	/// showTime plus the 0.5 s close.
	/// </summary>
	private float textCount;
	private float imageCount;
	private float showTime = 4.0f;
	/// <summary>
	/// Spacing along z between stacked banners: list index 0 sits at z 0, index 1 at z 100, index 2
	/// at z 200.
	/// </summary>
	private static float _span = 100f;
	private static Vector3 textScale = new Vector3(320f, 50f, 1f);
	private static Vector3 imageScale = new Vector3(530f, 205f, 1f);
	/// <summary>
	/// True while a closing coroutine runs for that list; the timer keeps rising meanwhile, so this
	/// flag stops Update starting a second one each frame.
	/// </summary>
	private bool _isTextClosing;
	private bool _isImageClosing;
	List<S103_EndlessCampaign> campaignTexts = new List<S103_EndlessCampaign>(); 
	List<S103_EndlessCampaign> campaignImages = new List<S103_EndlessCampaign>(); 
	S103_EndlessCampaign currentText;
	S103_EndlessCampaign currentImage;
	/// <summary>
	/// Last reward shown; OnSelectedTab compares its rewardId so the icon data is rebuilt only when
	/// the next reward changes.
	/// </summary>
	ProtocolStruct.RewardInfo nextRewardInfo;
	
	void Start ()
    {
    }

    void Update ()
    {
		if(_isAnimationText)
		{
			textCount += Time.deltaTime;
			if (textCount > showTime) {
				if(!_isTextClosing){
					_isTextClosing = true;
					StartCoroutine (CoClosingCampaign(ProtocolStruct.CampaignType.Text));
				}
			}
		}
		
		if(_isAnimationImage)
		{
			imageCount += Time.deltaTime;
			if (imageCount > showTime) {
				if(!_isImageClosing){
					_isImageClosing = true;
					StartCoroutine (CoClosingCampaign(ProtocolStruct.CampaignType.Image));
				}
			}
		}
    }
	
    void OnEnable ()
    {
		nextReward.Reload();
    }

	void OnDisable()
	{
		// Stopping coroutines can leave a closing banner squashed and unrotated; the blocks below
		// complete that rotation by hand, as the end of CoClosingCampaign would.
		StopAllCoroutines ();
		if (_isTextClosing) {
			// changeLog is the same list object, so FindIndex yields each banner's position after
			// the move, the first banner with a matching imageName winning if names repeat.
			var changeLog = campaignTexts;
			S103_EndlessCampaign changeItem = currentText;
			var changeItemScale = textScale;
			changeItem.texture.gameObject.transform.localScale = changeItemScale;
			campaignTexts.Remove (changeItem);
			// Remove then Add moves the closed banner to the end: with A, B, C and A current, the
			// order becomes B, C, A and B becomes current.
			campaignTexts.Add (changeItem);
			currentText = campaignTexts [0];
			foreach (var camp in campaignTexts) {
				var name = camp.imageName;
				var index = changeLog.FindIndex (a => a.imageName.CompareTo (name) == 0);
				camp.gameObject.transform.localPosition = Vector3.forward * index * _span; 
			}
			_isTextClosing = false;
			
		}
		if (_isImageClosing) {
			var changeLog = campaignImages;
			S103_EndlessCampaign changeItem = currentImage;
			var changeItemScale = imageScale;
			changeItem.texture.gameObject.transform.localScale = changeItemScale;
			campaignImages.Remove (changeItem);
			campaignImages.Add (changeItem);
			currentImage = campaignImages [0];
			foreach (var camp in campaignImages) {
				var name = camp.imageName;
				var index = changeLog.FindIndex (a => a.imageName.CompareTo (name) == 0);
				camp.gameObject.transform.localPosition = Vector3.forward * index * _span; 
			}
			_isImageClosing = false;

		}
	}
	
	IEnumerator CoClosingCampaign(ProtocolStruct.CampaignType type)
	{
		// current is captured now, so the banner animated and moved is the one that was at the
		// front when closing began.
		var list = type == ProtocolStruct.CampaignType.Text ? campaignTexts : campaignImages;
		var current = type == ProtocolStruct.CampaignType.Text ? currentText : currentImage;
		var scale = type == ProtocolStruct.CampaignType.Text ? textScale : imageScale;

		var duration = 0.5f;
		var currentTime = 0f;
		while(currentTime < duration)
		{
			currentTime += Time.deltaTime;
			// rate falls from 1 to 0 over 0.5 s; for a text banner 0.25 s in, rate is 0.5 and the
			// y scale is 50 × 0.5 = 25.
			var rate = 1f - Mathf.Clamp01(currentTime / duration);
			var changeScale = current.texture.gameObject.transform.localScale;
			changeScale.y = scale.y * rate;
			current.texture.gameObject.transform.localScale = changeScale;
			yield return 0;
		}
		//最後に整える
		current.texture.gameObject.transform.localScale = scale;
		if (type == ProtocolStruct.CampaignType.Image) {
			campaignImages.Remove (current);
			campaignImages.Add (current);
			currentImage = campaignImages [0];
			foreach (var camp in campaignImages) {
				var name = camp.imageName;
				var index = list.FindIndex (a => a.imageName.CompareTo (name) == 0);
				camp.gameObject.transform.localPosition = Vector3.forward * index * _span; 
			}
		} else if (type == ProtocolStruct.CampaignType.Text) {
			campaignTexts.Remove (current);
			campaignTexts.Add (current);
			currentText = campaignTexts [0];
			foreach (var camp in campaignTexts) {
				var name = camp.imageName;
				var index = list.FindIndex (a => a.imageName.CompareTo (name) == 0);
				camp.gameObject.transform.localPosition = Vector3.forward * index * _span; 
			}
		}
		// Resetting the timer and flag last lets Update start the next close showTime seconds
		// later.
		if (type == ProtocolStruct.CampaignType.Text) {
			textCount = 0f;
			_isTextClosing = false;
		} else
		{
			imageCount = 0f;
			_isImageClosing = false;
		}
	}

    private void Initialize()
    {
		// Never reset in this class, so the banners are built only once per component, from the
		// data current at first selection.
		_initialized = true;
		
        TDEndlessData data = TDDataManager.instance.currentEndlessData;

        this.title.text = data.name;
        
        if (data.questType == EndlessQuestType.Endless)
        {
            titleBG.spriteName      = "midashi_01";
            levelNumber.ChangeUnit("00_Level", "lv");
            clearedTitle.spriteName = "lv_txt";
        }
        else
        {
            titleBG.spriteName      = "midashi_02";
            levelNumber.ChangeUnit("99_Count", "count");
            clearedTitle.spriteName = "count_txt";
        }

        titleBG.MakePixelPerfect();
        clearedTitle.MakePixelPerfect();
		
		// index is shared by both types during creation, so text and image banners get distinct z
		// values; lists of two or more are re-laid from zero below.
		int index = 0;
		List<S103_EndlessCampaign> campaign;
		foreach(var item in data.campaignInfo)
		{
			var type = (ProtocolStruct.CampaignType)item.campaignType;
			Transform parent = type == ProtocolStruct.CampaignType.Text ? campaignTRoot.transform : campaignIRoot.transform;
			campaign = type == ProtocolStruct.CampaignType.Text ? campaignTexts : campaignImages;
			GameObject obj = TDGameObjectUtility.CreateObjectFromPrefab(campaignPrefab, parent);
			S103_EndlessCampaign cp = obj.GetComponent<S103_EndlessCampaign>();
			// Instances lacking an S103_EndlessCampaign are skipped without advancing index.
			if(cp != null)
			{
				cp.linkUrl = item.link;
				cp.LoadTexture(item);
				campaign.Add(cp);
				cp.gameObject.transform.localPosition = Vector3.forward * index * _span;
				Vector3 vec = item.campaignType == (int)ProtocolStruct.CampaignType.Text ? textScale : imageScale;
				cp.texture.gameObject.transform.localScale = vec;
				// The collider takes the banner's full size: 320 × 50 for text, 530 × 205 for
				// images.
				cp.collider.size = vec;
				index++;
			}	
		}
		if(campaignTexts.Count > 1)
		{
			campaign = campaignTexts;
			_isAnimationText = true;
			currentText = campaignTexts[0];
			foreach(var camp in campaignTexts)
			{
				var name = camp.imageName;
				index = campaign.FindIndex(a => a.imageName.CompareTo(name) == 0);
				camp.gameObject.transform.localPosition = Vector3.forward * index * _span;
			}
		}
		if(campaignImages.Count > 1)
		{
			campaign = campaignImages;
			_isAnimationImage = true;
			currentImage = campaignImages[0];
			foreach(var camp in campaignImages)
			{
				var name = camp.imageName;
				index = campaign.FindIndex(a => a.imageName.CompareTo(name) == 0);
				camp.gameObject.transform.localPosition = Vector3.forward * index * _span;
			}
		}
		// Only a playable value of exactly 1 enables the start button; any other value disables
		// it.
		if(data.playable == 1)
		{
			playQuest.isEnabled = true;
			playQuest.label.text = "任務開始";
		}else
		{
			playQuest.isEnabled = false;
			playQuest.label.text = "結束";
		}
    }
    
    public void OnSelectedTab()
    {
		if ( !_initialized )
		{
			Initialize();
		}
		TDEndlessData data = TDDataManager.instance.currentEndlessData;
		// Shown as total progress minus one, so a total of 8 displays 7.
		levelNumber.value = data.GetTotalProgress() - 1;
        // Rank numbers from 1 to 99999 count as ranked; 0, negatives and 100000 or more show the
        // out-of-rank object.
        bool isRank       = data.myRankNo > 0 && data.myRankNo < 100000;
        inRank.gameObject.SetActiveRecursively(isRank);
        outRank.gameObject.SetActiveRecursively(!isRank);
        rankingNumber.value = data.myRankNo;
        DateTime end_d      = TDTimeUtil.ParseExact(data.end_d);
        endday.text         = "期間:" + end_d.ToString("MM月dd日止");
        useStamina.text     = "消費體力:" + data.stamina.ToString();
		ProtocolStruct.RewardInfo nInfo = data.GetNextReward();
		// Icon data is rebuilt when there was no previous reward, there is none now, or the id
		// changed; if the reward disappears, the data is cleared but nextRewardInfo keeps the old
		// entry.
		if(nextRewardInfo == null || nInfo == null || nextRewardInfo.rewardId != nInfo.rewardId)
		{
			if(nInfo != null)
			{
				nextReward.data = new TDRewardData (nInfo);
				nextRewardInfo = nInfo;
			}
			else
			{
				nextReward.data = null;
			}
		}

		if(nextReward != null && nextReward.data != null)
		{
			rewardName.text = nextReward.data.GetFullName ();
			if(data.questType == EndlessQuestType.Subjugation)
			{
				// Remaining amount is reward progress minus current total plus one: progress 10
				// with total 7 shows 4.
				rewardCond.text = "尚有" + (nextRewardInfo.progress - data.GetTotalProgress () + 1) + "匹GET!";
			}else
			{
				rewardCond.text = "尚有Lv." + (nextRewardInfo.progress - data.GetTotalProgress () + 1) + "GET!";
			}
		}
		else
		{
			rewardName.text = string.Empty;
			rewardCond.text = string.Empty;
		}
		nextReward.Reload();
    }
}

/*
 * Handles the card half of a skill-learning screen and works with the S104_CardLearnSkillItem on
 * the same GameObject, which holds the chosen skill item. Cards are shown and selectable only when
 * their attack-type category matches the chosen skill's category. Update redraws the target slot,
 * card count, buttons and confirmation text every frame. OnLearnSkill snapshots the card,
 * registers a listener and sends a LearnCardSkill request. The response is applied to user data,
 * then ShowResult animates the result window in and hands it the before and current card data.
 */
using System.Collections;
using UnityEngine;

public class S104_CardLearnSkillCard : CardSelectorSettings
{
    [SerializeField]
    private Vector3 _cardSize;
    [SerializeField]
    private UIButton _targetButton;
    [SerializeField]
    private UISprite _targetBackground;
    [SerializeField]
    private Card _targetCard;
    [SerializeField]
    private S104_CardLearnSkillItem _itemSettings;
    [SerializeField]
    private Animation _resultWindow;
    [SerializeField]
    private UILabel _cardCountLabel;
    [SerializeField]
    private UIButton _learnSkillButton;
    [SerializeField]
    private UILabel _confirmText;
    [SerializeField]
    private UIButton _deselectButton;

    /// <summary>
    /// The card picked as the learning target; null means no card is chosen.
    /// </summary>
    private TDCardData _targetCardData = null;
    /// <summary>
    /// Clone of the target taken just before the request, so the result view can compare against
    /// the values held before learning.
    /// </summary>
    private TDCardData _beforeTargetData = null;
    private TDItemData _learnItemData = null;

    protected override string SettingKey
    {
        get { return "CardLearnSkill_"; }
    }

    public TDCardData targetCardData { get { return _targetCardData; } }

    IEnumerator OnStartScene()
    {
        // Hides the custom background, the navi character, the header and the footer while this
        // scene is open.
        TDSceneManager.instance.HideCustomBackground(true);

        NaviCharacter.main.HideCharacter();

		TDSceneManager sc = TDSceneManager.instance;
		sc.HideHeader();
		sc.HideFooter();

		// When the flag call returns true, prefs are saved at once and a navi sequence plays with
		// input blocked. blockLock stays set across all three yielded steps and is released only
		// after the last one.
		if (TDPlayerPrefKey.SetOpenSceneFlag(TDSceneId.S122_Item) == true)
		{
			PlayerPrefs.Save();
			
			TDSceneManager.instance.BlockControl(true);
			TDSceneManager.instance.blockLock = true;
			
			yield return TDSceneManager.instance.naviMessage.Move(NaviCharacter.Position.Center, NaviCharacter.Position.TopOut);
            yield return TDSceneManager.instance.naviMessage.TalkMessage(11201);
			yield return TDSceneManager.instance.naviMessage.Move(NaviCharacter.Position.TopOut, NaviCharacter.Position.None);

			TDSceneManager.instance.blockLock = false;
			TDSceneManager.instance.BlockControl(false);
		}
    }

    void OnRemoveScene()
    {
        _targetCardData = null;
        _targetCard.UnloadTexture();
    }

    void OnDeselectCard()
    {
        ClearSelect();
    }

    private void ClearSelect()
    {
        _targetCardData = null;
        _targetCard.UnloadTexture();
    }

    void Update()
    {
        // The slot background turns transparent once the card image has loaded; otherwise it
        // follows the button's enabled or disabled colour.
        _targetBackground.color = _targetCard.isLoadComplete ? Color.clear : (_targetButton.isEnabled ? Color.white : _targetButton.disabledColor);

        TDUserData userData = TDDataManager.instance.userData;
        if (userData != null)
        {
            // The count is the total number of cards the user owns.
            _cardCountLabel.text = string.Format("{0}枚", userData.cardData.Count);
        }

        if (_deselectButton)
        {
            // The deselect button exists only while a card is chosen.
            _deselectButton.gameObject.SetActiveRecursively(targetCardData != null);
        }

        if (_learnSkillButton != null)
        {
            _learnSkillButton.isEnabled = IsCanLearnSkill();

            if (_learnSkillButton.isEnabled && (_confirmText != null))
            {
                // Default wording asks to confirm learning the skill. If the card's current normal
                // skill has the same mId as the item's skill, the text asks to confirm raising the
                // skill level. If the skills differ, an added line warns that the current skill
                // will be lost.
                string text = "確定學習此技能嗎？";

                // A normalSkId of 0 or less counts as no current skill, so the default wording is
                // kept.
                if ((_targetCardData != null) && (_itemSettings != null) && (_itemSettings.targetItemData != null) && (_targetCardData.normalSkId > 0))
                {
                    SkillMap currentSkillMap = SkillMap.GetSkill(_targetCardData.normalSkId);
                    SkillMap targetSkillMap = _itemSettings.targetItemData.getSkillMap();
                    if ((currentSkillMap != null) && (targetSkillMap != null))
                    {
                        if (currentSkillMap.mId == targetSkillMap.mId)
                        {
                            text = "確定提升技能等級嗎？";
                        }
                        else
                        {
                            text = "確定學習此技能嗎？\n※當前技能將會消失";
                        }
                    }
                }

                // The label is assigned only when the text differs, instead of on every frame.
                if (_confirmText.text != text)
                {
                    _confirmText.text = text;
                }
            }
        }
    }

    /// <summary>
    /// With no item chosen, or an item whose targetSkillMap is null, every card passes. Otherwise a
    /// card passes only if its category equals the skill's category. IsCanSelectCard applies the
    /// same rule.
    /// </summary>
    public override bool IsShowCard(TDCardData cardData)
    {
        if (_itemSettings.targetItemData != null)
        {
            SkillMap skill = _itemSettings.targetSkillMap;
            if (skill != null)
            {
                AtkTypeCategory currentCategory = TDCardUtility.GetAtkTypeCategory((AtkType)skill.atkType);
                AtkTypeCategory targetCategory = TDCardUtility.GetAtkTypeCategory((AtkType)cardData.atkType);
                if (currentCategory != targetCategory)
                {
                    return false;
                }
            }
        }

        return true;
    }

    public override bool IsCanSelectCard(TDCardData cardData)
    {
        if (_itemSettings.targetItemData != null)
        {
            SkillMap skill = _itemSettings.targetSkillMap;
            if (skill != null)
            {
                AtkTypeCategory currentCategory = TDCardUtility.GetAtkTypeCategory((AtkType)skill.atkType);
                AtkTypeCategory targetCategory = TDCardUtility.GetAtkTypeCategory((AtkType)cardData.atkType);
                if (currentCategory != targetCategory)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// A null card returns true and leaves the current choice unchanged. Otherwise the large image
    /// is loaded at _cardSize and the card becomes the target.
    /// </summary>
    public override bool OnSelectCard(TDCardData cardData)
    {
        if (cardData == null)
            return true;
        _targetCard.LoadTexture(cardData.cardId, _cardSize, Card.CardSize.L, false);
        _targetCardData = cardData;
        return true;
    }

    /// <summary>
    /// Needs a target card and, when item settings exist, a chosen item. If the item's skill map
    /// exists, its category must match the card's category. An item with no skill map, or a missing
    /// _itemSettings, lets any chosen card pass.
    /// </summary>
    private bool IsCanLearnSkill()
    {
        if (_targetCardData == null)
        {
            return false;
        }

        if ((_itemSettings != null) && (_itemSettings.targetItemData == null))
        {
            return false;
        }

        if ((_targetCardData != null) && (_itemSettings != null) && (_itemSettings.targetItemData != null))
        {
            SkillMap skill = _itemSettings.targetItemData.getSkillMap();
            if (skill != null)
            {
                AtkTypeCategory typeA = TDCardUtility.GetAtkTypeCategory((AtkType)skill.atkType);
                AtkTypeCategory typeB = TDCardUtility.GetAtkTypeCategory((AtkType)targetCardData.atkType);
                if (typeA != typeB)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The target card and the chosen item are both dereferenced here, so this must only run while
    /// IsCanLearnSkill holds, which is what enables the learn button.
    /// </summary>
    public void OnLearnSkill()
    {
        S104_CardLearnSkillItem skillItem = this.GetComponent<S104_CardLearnSkillItem>();
        if (skillItem != null)
        {
            skillItem.HideConfirmLearning();
        }

        // The listener is registered before the request is sent, so the response reaches
        // OnReceiveLearnCardSkill by method name.
        TDProtocolManager.AddProtocolListener(ProtocolId.LearnCardSkill, gameObject, "OnReceiveLearnCardSkill", 0, false);

        var protocolService = new ProtocolService.LearnCardSkill();
        protocolService.request.seqId = _targetCardData.seqId;
        protocolService.request.itemId = _itemSettings.targetItemData.itemId;

        // Snapshots are taken before the request, because the response handler updates user data
        // before the result is shown.
        _beforeTargetData = _targetCardData.Clone() as TDCardData;
        _learnItemData = _itemSettings.targetItemData.Clone() as TDItemData;

        TDProtocolManager.Request(protocolService, IndicatorPosition.Center);
    }

    public void OnReceiveLearnCardSkill(CommonProtocolEvent prt_event)
    {
        // Drops the listener first, so later protocol events for this object no longer reach this
        // handler.
        TDProtocolManager.RemoveProtocolListener(gameObject);

        ProtocolService.LearnCardSkill service = prt_event.protocolService as ProtocolService.LearnCardSkill;

        // User data is updated before ShowResult, so the result view and counts read values from
        // after learning.
        TDDataManager.instance.userData.SetLearnCardSkillResponse(service);

        ShowResult();
    }

    /// <summary>
    /// The result window plays in reverse and the main window forward. Input stays blocked until
    /// the result animation ends. _resultWindow is used without a null check when looking up the
    /// result view.
    /// </summary>
    public virtual void ShowResult()
    {
        if (_resultWindow != null)
        {
            TDSceneManager.instance.BlockControl(true);

            PlayCardSelectorAnimation(_resultWindow, true, AnimationOrTween.Direction.Reverse, OnEndShowReseult);
        }

        if (this.cardMainWindow != null)
        {
            PlayCardSelectorAnimation(this.cardMainWindow, true, AnimationOrTween.Direction.Forward, null);
        }

        S104_CardLearnSkillResult resultView = _resultWindow.GetComponentInChildren<S104_CardLearnSkillResult>();
        if (resultView != null)
        {
            resultView.UpdateDetail(_beforeTargetData, targetCardData);
        }
    }

    public override void onFinished(ActiveAnimation anim)
    {
        // After the selector hides, the main window's z is reset to 0.
        if (isHideSelector)
        {
            Vector3 pos = this.cardMainWindow.transform.localPosition;
            pos.z = 0;
            this.cardMainWindow.transform.localPosition = pos;
        }

        base.onFinished(anim);
    }

    /// <summary>
    /// Clears the target card, then plays both windows in the opposite directions to ShowResult,
    /// with input blocked until the result window finishes.
    /// </summary>
    public virtual void HideReseult()
    {
        _targetCardData = null;
        _targetCard.UnloadTexture();

        if (_resultWindow != null)
        {
            TDSceneManager.instance.BlockControl(true);

            PlayCardSelectorAnimation(_resultWindow, true, AnimationOrTween.Direction.Forward, OnEndHideReseult);
        }

        if (this.cardMainWindow != null)
        {
            PlayCardSelectorAnimation(this.cardMainWindow, true, AnimationOrTween.Direction.Reverse, null);
        }
    }

    public void OnTapTargetCard()
    {
        ShowCardSelector(null);
    }

    protected virtual void OnEndShowReseult(ActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);
    }

    protected virtual void OnEndHideReseult(ActiveAnimation anim)
    {
        TDSceneManager.instance.BlockControl(false);
    }
}

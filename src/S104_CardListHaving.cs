/*
 * Configures the card selector as a browse-only list of owned cards. Every card is shown, none can
 * be selected or counts as selected, all totals are 0 and no select button appears. On entry the
 * saved filter and sort settings are restored and applied, then after one frame onFinished(null)
 * runs with the show flags set. On exit the settings are saved, onFinished(null) runs with the
 * hide flags, and scene changes are unlocked. Return goes to S104_Card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class S104_CardListHaving : CardSelectorSettings
{
    protected override string SettingKey
    {
        get { return "S104_CardListHaving_"; }
    }

    IEnumerator OnStartScene()
    {
        // These flags decide how the base onFinished handles the call below.
        this.isShowSelector = true;
        this.isHideSelector = false;

        TDSceneManager sc = TDSceneManager.instance;
        sc.HideHeader();
        sc.HideFooter();

        NaviCharacter.main.HideCharacter();

        LoadFilterAndSort();

        CardSelector selector = this.cardSelector.GetComponent<CardSelector>();
        if (selector != null)
        {
            selector.SelectFilters();
        }
        
        // One frame passes after the filters are applied, before onFinished runs.
        yield return 0;

        
        onFinished(null);
    }

    IEnumerator OnRemoveScene()
    {
        SaveFilterAndSort();

        // Flags flip to hide before onFinished, so the same call now takes the hide path.
        this.isShowSelector = false;
        this.isHideSelector = true;
        onFinished(null);

        TDSceneManager.instance.UnlockSceneChange();

        yield return 0;
    }

    void Update()
    {}

    public override bool IsMultiSelect()
    {
        return false;
    }

    public override bool IsSelectedCard(TDCardData cardData)
    {
        return false;
    }

    public override bool IsShowCard(TDCardData cardData)
    {
        return true;
    }

    public override bool IsCanSelectCard(TDCardData cardData)
    {
        return true;
    }

    public override int GetSelectedCount()
    {
        return 0;
    }

    public override int GetTotalSelectedCardVm()
    {
        return 0;
    }

    public override bool OnSelectCard(TDCardData cardData)
    {
        // Every input, null or not, returns false.
        if (cardData == null) return false;
		return false; 
		
    }

    public override bool IsShowSelectButton()
    {
        return false;
    }

    public override void OnReturn()
    {
        TDSceneManager.instance.ChangeScene(TDSceneId.S104_Card);
    }

    /// <summary>
    /// Left empty so the base hide logic does not run for this list.
    /// </summary>
    public override void HideCardSelector()
    {
    }

    public override int GetTotalSelectedCardTransform()
    {
        return 0;
    }
}

/*
 * Fills the synthesis result view when the composition finishes. It pairs the cloned pre-synthesis
 * base from S104_CardSynthesis with the updated card in user data, and shows the level-up sprite
 * only if the level rose.
 */
using UnityEngine;
using CommonProtocol;


/**
 * カード合成結果画面スクリプト.
 */
public class S104_CardSynthesisResult : MonoBehaviour
{
    /** 合成カードの詳細前 */
    public S104_CardDetail before;
    /** 合成カードの詳細後 */
    public S104_CardDetailAfterSynth after;

    /** レベルアップのラベル */
    public UISprite levelup;

    /** レベルアップ量 */
    public int successLv;

    /**
     * 合成終了処理.
     */
    private void OnSynthesisFinished()
    {
        TDSceneManager.instance.ShowBackground();
        // Looks up the synthesis screen in the scene to read the beforeBaseCard clone taken before
        // the request.
        S104_CardSynthesis composition = (S104_CardSynthesis)FindObjectOfType(typeof(S104_CardSynthesis));

        S104_CardDetail compositionBeforeBase = this.before;
        compositionBeforeBase.SetCardData(composition.beforeBaseCard);

        // The updated card is found by the same seqId, because user data was refreshed from the
        // MixingCard response.
        TDCardData tCard = TDDataManager.instance.userData.cardData.Find(delegate(TDCardData o)
                            { return o.seqId == composition.beforeBaseCard.seqId; });

        S104_CardDetailAfterSynth compositionAfterBase = this.after;
        compositionAfterBase.SetCardData(composition.beforeBaseCard, tCard);

        // For example, a base going from level 5 to level 7 shows the sprite, while an unchanged
        // level hides it.
        this.levelup.gameObject.SetActiveRecursively(composition.beforeBaseCard.level < tCard.level);

        composition.Release();
    }
}

/*
 * Fills the quest detail dialog when its scene starts. It takes the stage id from the
 * UIRoot_S103_QuestStage object and the area from the scene event, then looks up that area's
 * AreaMap to fill the stamina, win-condition and limit labels and up to four reward icons. Closing
 * the dialog forwards the choice to the area-select object found at start, then removes this
 * dialog scene. OnStartScene must run before CheckPlayerPref or OnDialogButtonTap, because they
 * read the stageId, areaInfo and dialogEventReciever it sets.
 */
using System.Collections;
using System.Collections.Generic;
using ProtocolStruct;
using UnityEngine;

/// <summary>
/// クエストの内容を表示するダイアログ
/// バトルへ行くダイアログ
/// </summary>
public class UIRoot_S103_QuestDetailDialog : MonoBehaviour
{
    [SerializeField]
    private UIButton _okButton;         // OKボタン
    [SerializeField]
    private UIButton _noButton;         // キャンセルボタン
    [SerializeField]
    private UILabel _titleLabel;        // タイトル
    [SerializeField]
    private UILabel _staminaLabel;      // スタミナ
    [SerializeField]
    private UILabel _winLabel;          // 勝利条件
    [SerializeField]
    private UILabel _condLabel;         // 制限条件
    [SerializeField]
    private RewardIcons _reward1;       // 報酬１
    [SerializeField]
    private RewardIcons _reward2;       // 報酬２
    [SerializeField]
    private RewardIcons _reward3;       // 報酬３
    [SerializeField]
    private RewardIcons _reward4;       // 報酬４


    //現在選択してるステージ
    public int stageId { get; set; }
    //データ
    public AreaInfo areaInfo { get; set; }
    public GameObject dialogEventReciever { get; set; }

    /// <summary>
    /// シーン開始時の処理
    /// </summary>
    /// <param name="ev"></param>
    public IEnumerator OnStartScene(TDSceneEvent ev)
    {
        // The stage id comes from the stage root, not from the event. If that object or its
        // component is missing, an error dialog is shown and nothing else is filled in.
        var go = GameObject.Find("UIRoot_S103_QuestStage");

        if (go != null)
        {
            UIRoot_S103_QuestStage owner = go.GetComponent<UIRoot_S103_QuestStage>();
            if (owner != null)
            {
                stageId = owner.stageInfo.stageId;
            }
            else
            {
                TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現", "錯誤");
                yield break;
            }
        }
        else
        {
            TDSceneManager.instance.ShowErrorDialog("UIRoot_S103_QuestStage未發現", "錯誤");
            yield break;
        }

        // The event payload is expected to be an AreaInfo, since areaInfo.areaId is read right
        // after this and again by CheckPlayerPref.
        areaInfo = ev.data as AreaInfo;

        AreaMap map = AreaMap.GetArea(stageId, areaInfo.areaId);

        _staminaLabel.text = "消費體力：" + map.actPt;
        _winLabel.text = "勝利條件：" + TDQuestManager.instance.GetEndInfo(map.endInfo);
        _condLabel.text = "限制條件：" + TDQuestManager.instance.GetLimitInfo(map.limitInfo);

        // Slots are filled in the order of map.rewards, and only the first four rewards get a
        // slot. For example, with two rewards, slots 0 and 1 follow CheckPlayerPref and the loop
        // below clears slots 2 and 3.
        int loadCount = 0;
        List<RewardIcons> rewards = new List<RewardIcons>();
        rewards.Add(_reward1);
        rewards.Add(_reward2);
        rewards.Add(_reward3);
        rewards.Add(_reward4);
        foreach (Reward r in map.rewards)
        {
            if (loadCount < 4)
            {
                // An icon is set only when the stored key exists; otherwise the slot is cleared.
                if (CheckPlayerPref(r))
                {
                    rewards[loadCount].data = new TDRewardData(r);
                }
                else
                {
                    rewards[loadCount].data = null;
                }
                loadCount++;
            }
        }
        if (loadCount < 4)
        {
            for (int i = loadCount; i < 4; i++)
            {
                rewards[i].data = null;
            }
        }


        // Found by name here and used by OnDialogButtonTap as the target of the close message.
        dialogEventReciever = GameObject.Find("UIRoot_S103_QuestStage_002_SelectArea");
    }

    /// <summary>
    /// 報酬の受け取ったかどうか
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    private bool CheckPlayerPref(Reward r)
    {
        // Returns true only when PlayerPrefs holds the key built from stage, area, reward type and
        // reward value; the stored value itself is never read.
        string key = TDPlayerPrefKey.AreaRewardKey(stageId, areaInfo.areaId, r.type, r.reward);
        if (PlayerPrefs.HasKey(key))
        {
            return true;
        }
        return false;
    }


    private void OnRemoveScene()
    {
        // Clears all four reward icons when the dialog scene is removed.
        _reward1.data = null;
        _reward2.data = null;
        _reward3.data = null;
        _reward4.data = null;
    }


    /// <summary>
    /// ポップアップの報告
    /// </summary>
    /// <param name="result"></param>
    private void OnDialogButtonTap(Dialog result)
    {
        if (dialogEventReciever != null)
        {
            // OK sends areaInfo and any other result sends a boxed Dialog.No to OnCloseAreaDetail.
            // The dialog removes itself only when the receiver was found; otherwise the tap does
            // nothing.
            dialogEventReciever.SendMessage("OnCloseAreaDetail", result == Dialog.OK ? areaInfo : (object)Dialog.No);
            TDSceneManager.instance.RemoveScene(TDSceneId.S103_QuestDetailDialog);
        }
    }
}

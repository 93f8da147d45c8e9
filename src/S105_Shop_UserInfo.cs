/*
 * Refreshes the header labels every frame from TDDataManager's user data. It shows the card count
 * against storage, orbs, vm, friend points, ruru, action points, a countdown to the next battle
 * and raid points out of 100. Nothing is updated until both the manager instance and its user data
 * exist.
 */
using UnityEngine;

/// <summary>
/// TopPage画面上部のユーザーのステータスを表示するPrefabのためのスクリプト
/// </summary>
public class S105_Shop_UserInfo : MonoBehaviour {

    [SerializeField]
    private UILabel _cardLabel;
    [SerializeField]
    private UILabel _orbLabel;
    [SerializeField]
    private UILabel _vmLabel;
    [SerializeField]
    private UILabel _friendPtLabel;
    [SerializeField]
    private UILabel _ruruPtLable;    
    [SerializeField]
    private UILabel _actPtLabel;
    [SerializeField]
    private UILabel _btlLabel;
    [SerializeField]
    private UILabel _RaidPtLabel;


    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

        if ((TDDataManager.instance != null) && (TDDataManager.instance.userData != null))
        {
            TDUserData data = TDDataManager.instance.userData;

            _cardLabel.text = string.Format("{0}/{1}", data.cardData.Count, data.storageCnt);
            _orbLabel.text = data.orbCnt.ToString();
            _vmLabel.text = data.vm.ToString();
            _friendPtLabel.text = data.friendPt.ToString();
            _ruruPtLable.text = TDDataManager.instance.userData.ruru.ToString();

            int recoveryPt = 0;
            // FILETIME ticks are 100 ns, so dividing the difference by 10,000,000 gives seconds.
            // This compares against systemData.date.
            int spanSec_RecoveryAct = (int)((TDDataManager.instance.userData.actRecoveryTime.ToFileTimeUtc() - TDDataManager.instance.systemData.date.ToFileTimeUtc()) / 10000000);
            // A negative span means the recovery time has passed, so the full maximum is shown
            // instead of the stored actPt.
            if (spanSec_RecoveryAct < 0)
            {
                recoveryPt = TDDataManager.instance.userData.maxActPt;
            }
            else
            {
                recoveryPt = TDDataManager.instance.userData.actPt;
            }

            _actPtLabel.text = string.Format("{0}/{1}", recoveryPt, TDDataManager.instance.userData.maxActPt);

            // Seconds until nextBtTime, measured from systemData.currentSystemDate.
            int nextsec = (int)((TDDataManager.instance.userData.nextBtTime.ToFileTimeUtc() - TDDataManager.instance.systemData.currentSystemDate.ToFileTimeUtc()) / 10000000);
            if (nextsec < 0)
            {
                // Once the battle time has passed, this fixed text replaces the countdown at the
                // smaller scale of 24.
                _btlLabel.text = "可進行自治領土戰";
                _btlLabel.transform.localScale = new Vector2(24, 24);
            }
            else
            {
                // Formats the remaining seconds as hours, minutes and seconds; for example, 3725
                // seconds shows "01:02:05".
                _btlLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", nextsec / 3600, (nextsec % 3600) / 60, (nextsec % 3600) % 60);
                _btlLabel.transform.localScale = new Vector2(28, 28);
            }

            // The maximum shown is the fixed string "100".
            _RaidPtLabel.text = string.Format("{0}/{1}", TDDataManager.instance.raidData.GetRaidPoint(), "100");
        }
    }
}

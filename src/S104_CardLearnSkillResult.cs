/*
 * Shows a card's details before and after learning a skill, next to the user's card count, storage
 * size and vm. UpdateDetail clears both detail views, fills them with the two cards and then
 * refreshes the side figures from user data.
 */
using System.Collections;
using UnityEngine;

public class S104_CardLearnSkillResult : MonoBehaviour
{
    public S104_CardDetail beforeDetail;
    public S104_CardDetail afterDetail;

    public UILabel vmlabel;
    public UILabel cardCountlabel;

    void Awake()
    {}

    IEnumerator Start()
    {
        // Waits a frame at a time until the application is initialized.
        while (TDApplication.isInitialized == false)
            yield return 0;
    }

    public void UpdateDetail(TDCardData before, TDCardData after)
    {
        beforeDetail.cardData = null;
        afterDetail.cardData = null;
        beforeDetail.SetCardData(before);
        afterDetail.SetCardData(after);

        UpdateRightMenu();
    }

    public void UpdateRightMenu()
    {
        TDUserData userData = TDDataManager.instance.userData;
        if (userData != null)
        {
            // Example: 45 cards with storage 100 shows "45/100張".
            this.cardCountlabel.text = string.Format("{0}/{1}張", userData.cardData.Count, userData.storageCnt);
            this.vmlabel.text = string.Format("{0}", userData.vm);

        }
    }
}

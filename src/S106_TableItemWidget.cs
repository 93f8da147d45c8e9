/*
 * A friend-list row. SetItemContent fills in the nickname, level, a two-character grade, battle
 * points and a relative last-login text. It also starts loading the leader card texture if the row
 * is active. OnEnable starts the same load, so a row filled while inactive still gets its card
 * once it is enabled. Clicking sends OnFriendSelect with this row to the object tagged FriendList.
 */
using UnityEngine;
using System.Collections;

public class S106_TableItemWidget : TDUITableItemWidget
{
    public UILabel nickname;
    public UILabel level;
    public UILabel rank;
    public UILabel bp;
    public UILabel loginDate;
    public UISprite bg;
    public UITextureCard cardTexture;

    public TDOtherPlayerInfo userInfo;

    private string avatarUrl = string.Empty;

    public override void SetItemContent(object content)
    {
        userInfo = content as TDOtherPlayerInfo;
        if(userInfo != null) { 
            nickname.text = userInfo.nickname;
            level.text = userInfo.level.ToString();
            // Requires the grade wording to be at least two characters long; a shorter string
            // makes Substring throw.
            rank.text = TDWording.GetGrade(userInfo.gradeId).Substring(0,2);
            bp.text = userInfo.battlePt.ToString();
            // Coroutines cannot start on an inactive object, so that case is left to OnEnable.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(CoDrowCard());
            }

            if (userInfo.loginTime != string.Empty)
            {
                try
                {
                    // Expects a local time such as "2000-01-02 03:04:05". An unparsable or null
                    // value is caught and shows "-".
                    System.DateTime dt = System.DateTime.ParseExact(userInfo.loginTime, "yyyy-MM-dd HH:mm:ss", null);
                    System.TimeSpan sp = System.DateTime.Now - dt;
                    // Uses the largest whole unit only: 1 day 3 hours shows "1日前", 5 hours 40
                    // minutes shows "5時間前", and anything under an hour shows minutes.
                    if (sp.Days > 0)
                    {
                        loginDate.text = string.Format("{0}日前", sp.Days);
                    }
                    else if (sp.Hours > 0)
                    {
                        loginDate.text = string.Format("{0}時間前", sp.Hours);
                    }
                    else
                    {
                        loginDate.text = string.Format("{0}分前", sp.Minutes);
                    }
                }
                catch
                {
                    loginDate.text = "-";

                }
            }
            else
            {
                // An empty login time is shown as one day ago.
                loginDate.text = "1日前";
            }
        }
    }

    public void OnEnable()
    {
        StartCoroutine(CoDrowCard());
    }


    /// <summary>
    /// カード表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator CoDrowCard()
    {

        // Does nothing until content has been set and a card texture is assigned.
        if (userInfo != null && cardTexture != null)
        {
            // Waits 0.1 seconds before loading the medium-size leader card.
            yield return new WaitForSeconds(0.1f);
            cardTexture.LoadTexture(userInfo.leaderCard.cardId, Card.CardSize.M, true);
        }
    }

    //=========================================================
   	// クリックされた
	//---------------------------------------------------------
    private void OnClick()
    {
        // Finds the receiver by tag, not through parents; if no object has the tag, the click is
        // ignored.
        GameObject obj = GameObject.FindWithTag("FriendList");
        if (obj != null)
        {
            obj.SendMessage("OnFriendSelect", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}

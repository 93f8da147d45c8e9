/*
 * Fills a list row with another player's details: name, level, grade, battle points, time since
 * last login, comment, leader card and avatar. Its chat and release buttons are set by the
 * player's friend state. SetItemContent fills the labels. Update and OnEnable compare the
 * remembered avatarUrl with the player's and start a download when they differ, and OnLoadAvatar
 * shows the result. Button taps are sent by SendMessage to the object tagged "FriendList".
 */
using UnityEngine;
using System.Collections;

using ProtocolListener;

// テーブルアイテム内の設定
public class S124_TableItemWidget : TDUITableItemWidget
{
	public UILabel nickname;
	public UILabel level;
	public UILabel rank;
	public UILabel bp;
	public UILabel loginDate;
	public UILabel comment;
	public UISprite bg;
	
	public UITextureCard cardTexture;
	public UITexture avatar;
	
	public UIButton chatButton;
	public UIButton releaseButton;
	
	public TDOtherPlayerInfo userInfo;
	
	public Texture2D ralbenorBlank;

	private string avatarUrl = string.Empty;
	public void Start()
	{
		// Finds the "Login" label beside loginDate under the same parent and sets its caption by
		// language; languages other than Zh_Tw and English get the Zh_Tw text.
		var tagLargeString = this.loginDate.transform.Find("../Login").GetComponent<UILabel>();
		
		switch( TDSystemSetting.instance.language ) {
			case TDLanguageCode.Zh_Tw: tagLargeString.text = "最後登入日"; break;
			case TDLanguageCode.English: tagLargeString.text = "Last Login"; break;
			default: tagLargeString.text = "最後登入日"; break;
		}
	}
	
	public override void SetItemContent(object content)
	{
		// Content that is not a TDOtherPlayerInfo leaves userInfo null, and nothing is updated.
		userInfo = content as TDOtherPlayerInfo;
		if( userInfo != null ) {
			// Clearing avatarUrl makes the next Update see a mismatch and download the avatar
			// again, with the blank texture shown in the meantime.
			avatarUrl = string.Empty;
			if( ralbenorBlank != null && avatar != null ) {
				avatar.mainTexture = ralbenorBlank;
				avatar.MakePixelPerfect();
				if( this.gameObject.active ) {
					StartCoroutine( LoadedTexture(avatar) );
				}
			}
			// ユーザー情報を上から順番に設定していきます
			nickname.text = userInfo.nickname;
			level.text = userInfo.level.ToString();
			// Keeps only the first two characters of the grade wording.
			rank.text = TDWording.GetGrade( userInfo.gradeId ).Substring(0,2);
			if( bp != null ) {
				bp.text = userInfo.battlePt.ToString();
			}
			
			// loginTime must match "yyyy-MM-dd HH:mm:ss". The largest whole unit is shown: 26
			// hours ago gives 1 day, 3 h 20 min gives 3 hours and 45 min gives 45 minutes. An
			// empty loginTime shows the one-day text.
			if( userInfo.loginTime != string.Empty ) {
				System.DateTime lastLog = System.DateTime.ParseExact(userInfo.loginTime, "yyyy-MM-dd HH:mm:ss", null);
				System.TimeSpan ts = System.DateTime.Now - lastLog;
				if( ts.Days > 0 ) {
					loginDate.text = string.Format( "{0}日前", ts.Days );
				} else if( ts.Hours > 0 ) {
					loginDate.text = string.Format( "{0}時間前", ts.Hours );
				} else {
					loginDate.text = string.Format( "{0}分前", ts.Minutes );
				}
			} else {
				loginDate.text = "1日前";
			}
			
			comment.text = userInfo.comment;
			if( chatButton != null ) {
				// While the connection is Pending the chat button is hidden; otherwise it is shown
				// and enabled only for players in the Friend state.
				if( TDSystemSetting.instance.connect != Domein.Pending ) {
					chatButton.gameObject.SetActiveRecursively( true );
					chatButton.isEnabled = ( userInfo.friendState == (int)ProtocolStruct.FriendState.Friend);
				} else {
					chatButton.gameObject.SetActiveRecursively( false );
				}
			}
			
			
			if( releaseButton != null ) {
				// Release is disabled while the player's state is Request.
				releaseButton.isEnabled = !( userInfo.friendState == (int)ProtocolStruct.FriendState.Request );
			}
		}
	}
	
	/// <summary>
	/// Hides the chat button again whenever the connection turns Pending, and starts a new avatar
	/// download when the player's avatar URL changes.
	/// </summary>
	void Update()
	{
		if( TDSystemSetting.instance.connect == Domein.Pending && chatButton != null && chatButton.gameObject.active ) {
			chatButton.gameObject.SetActiveRecursively(false);	
		}
		
		// アバター変更してたら非同期で処理する
		if( userInfo != null && avatarUrl.CompareTo( userInfo.avatarUrl ) != 0 ) {
			avatarUrl = userInfo.avatarUrl;
			LoadAvatar();
		}
	}
	
	/// <summary>
	/// Reloads the card and starts an avatar download if the URL changed, then hides the avatar and
	/// the chat button. LoadedTexture shows the avatar again after a load, and SetItemContent shows
	/// the chat button again.
	/// </summary>
	public void OnEnable()
	{
		if( userInfo != null ) {
			if( cardTexture != null ) {
				cardTexture.LoadTexture(userInfo.leaderCard.cardId, Card.CardSize.M, true);
			}
		
			if( avatar != null && avatarUrl.CompareTo( userInfo.avatarUrl ) != 0 ) {
				avatarUrl = userInfo.avatarUrl;
				LoadAvatar();
			}
		}
		if( avatar != null ) {
			avatar.gameObject.SetActiveRecursively(false);	
		}
		if( chatButton != null ) {
			chatButton.gameObject.SetActiveRecursively(false);
		}
	}
	
	private void LoadAvatar()
	{
		Debug.Log("LoadAvatar");
		StartCoroutine(AssetBundleLoader.instance.LoadWWWImage(avatarUrl, OnLoadAvatar, null));
	}
	
	/// <summary>
	/// A null asset leaves the current avatar texture in place.
	/// </summary>
	void OnLoadAvatar(Texture2D asset, object data = null)
	{
		Debug.Log("OnLoadAvatar");
		Texture avatarTexture = null;
		if( asset != null ) {
			avatarTexture = asset;
		}
		if( avatarTexture != null && avatar != null ) {
			avatar.mainTexture = avatarTexture;
			avatar.MakePixelPerfect();
			if( this.gameObject.active ) {
				StartCoroutine( LoadedTexture(avatar) );
			}
		}
	}
	
	/// <summary>
	/// Sets the avatar to a 100 by 100 scale, shows it, hides it for one frame, then shows it
	/// again.
	/// </summary>
	private IEnumerator LoadedTexture(UITexture texture)
	{
		Debug.Log("LoadedAvatar");
		if( texture != null ) {
			texture.gameObject.transform.localScale = new Vector3( 100, 100, 0 );
			texture.gameObject.SetActiveRecursively(true);
			yield return 0;
			texture.gameObject.SetActiveRecursively(false);
			yield return 0;
			texture.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Friend rows ask the list to end the friendship, and Request rows ask it to remove the
	/// request; any other state sends nothing.
	/// </summary>
	void OnReleaseFriend()
	{
		GameObject tagFriendList = GameObject.FindWithTag("FriendList");
		if( tagFriendList != null ) {
			switch( (ProtocolStruct.FriendState)userInfo.friendState ) {
				case ProtocolStruct.FriendState.Friend: 
					tagFriendList.SendMessage("OnReleaseFriend", this, SendMessageOptions.DontRequireReceiver );
					break;
				case ProtocolStruct.FriendState.Request: 
					tagFriendList.SendMessage("OnReleaseRequest", this, SendMessageOptions.DontRequireReceiver );
					break;
			}
		}
	}
	
	void OnChatFriend()
	{
		GameObject tagFriendList = GameObject.FindWithTag("FriendList");
		// Chat goes out only when the player is in the Friend state.
		if( tagFriendList != null && userInfo.friendState == (int)ProtocolStruct.FriendState.Friend ) {
			tagFriendList.SendMessage("OnChatFriend", this, SendMessageOptions.DontRequireReceiver );
		}
	}
	
}

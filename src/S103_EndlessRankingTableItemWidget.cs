/*
 * Draws one row of the endless ranking table. SetItemContent stores the RankingInfo. UpdateObject,
 * which also runs on each enable, shows the rank, an alternating background, level, nickname and
 * progress, then requests the leader card texture. OnLoadTexture applies the texture and starts
 * the on/off toggle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class S103_EndlessRankingTableItemWidget : TDUITableItemWidget {

	[SerializeField] private UISprite _background;
	[SerializeField] private UITexture _leaderCard;
	[SerializeField] private GameObject inRank;
	[SerializeField] private GameObject outRank;
	[SerializeField] private S103_EndlessNumber _rankingNumber;
	[SerializeField] private UILabel _userLevel;
	[SerializeField] private UILabel _userNickname;
	[SerializeField] private S103_EndlessNumber _progress;
	
	ProtocolStruct.RankingInfo _info;

	void Start () {
	}
	
	void Update () {
	}

	public override void SetItemContent(object content) {
		_info = (ProtocolStruct.RankingInfo)content;
		UpdateObject();
	}

	public void OnEnable() {
		UpdateObject();
	}

	public void UpdateObject() {
		// currentEndlessData must be set before a row with info is updated, because progress reads
		// its roundCount.
		TDEndlessData currentEndless = TDDataManager.instance.currentEndlessData;
		if( _info != null ) {
			// Ranks of 100000 and up do not fit the five-digit number, so the out-of-rank marker
			// is shown instead.
			if(_info.rank < 100000) {
				_rankingNumber.value = _info.rank;
				inRank.SetActiveRecursively(true);
				outRank.SetActiveRecursively(false);
			} else {
				inRank.SetActiveRecursively(false);
				outRank.SetActiveRecursively(true);
			}
			// Even seqIds use "smallwindow" and odd ones use "smallwindow_b", giving striped rows.
			_background.spriteName = _info.seqId % 2 == 0 ? "smallwindow" : "smallwindow_b";
			_background.MakePixelPerfect();
			_userLevel.text = "レベル:" + _info.userInfo.level;
			_userNickname.text = _info.userInfo.nickname;
			// For example, progress 3 in round 2 with roundCount 10 shows 23.
			_progress.value = _info.progress + _info.round * currentEndless.roundCount;

			// For example, card id 7 gives "Card_00007M".
			string leaderCardName = string.Format("Card_{0:D5}M", _info.userInfo.leaderCard.cardId);
			// The old card is hidden and cleared so it is not shown while the new one loads.
			_leaderCard.gameObject.SetActiveRecursively(false);
			if(_leaderCard.mainTexture != null) {
				_leaderCard.material.mainTexture = null;
				_leaderCard.mainTexture = null;
			}
			AssetBundleLoader.instance.LoadAsset(leaderCardName, new AssetBundleLoader.LoadAssetHandler(OnLoadTexture), null, null, _info, false, true);
		}
	}

	public void OnLoadTexture(UnityEngine.Object ab, object data) {
		if(ab != null) {
			Texture tex = ab as Texture;
			if(_leaderCard == null) {
				Debug.Log("texture is Null");
				return;
			}
			if(tex == null) {
				Debug.Log("Loaded texture is Null");
				return;
			}
			_leaderCard.mainTexture = tex;
			_leaderCard.enabled = true;

			try {
				// なんとなくオンオフした方が再描画されるっぽいので
				if(this.gameObject.active) {
					StartCoroutine(CoStartLoadTex());
				}
			} catch(Exception e) {
				UnityEngine.Debug.LogError(e.Message);
				if(UnityEngine.Debug.isDebugBuild) {
					TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n予期せぬエラー\n" + e.Message, "錯誤");
				}
			}
		}
	}

	/// <summary>
	/// Turns the card object on, off a frame later, and on again a frame after that, like the
	/// campaign banner.
	/// </summary>
	IEnumerator CoStartLoadTex() {
		_leaderCard.gameObject.SetActiveRecursively(true);
		yield return 0;
		_leaderCard.gameObject.SetActiveRecursively(false);
		yield return 0;
		_leaderCard.gameObject.SetActiveRecursively(true);
	}
}

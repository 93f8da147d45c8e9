/*
 * Shows one campaign banner. LoadTexture builds the asset name and asks AssetBundleLoader for it,
 * and OnLoadTexture puts the loaded texture on the UITexture. It then toggles the texture object
 * over two frames. OnTap opens linkUrl when one is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class S103_EndlessCampaign : MonoBehaviour {

	[SerializeField] public UITexture texture;
	[SerializeField] public BoxCollider collider;

	public string linkUrl = string.Empty;
	public string imageName = string.Empty;

	void Start () {
	}
	
	void Update () {
	}

	/// <summary>
	/// バナーのロード
	/// </summary>
	public void LoadTexture(ProtocolStruct.CampaignInfo info) {
		// D5 pads the id to five digits, so campaignId 42 gives "campaign_00042_<type>".
		imageName = "campaign_" + info.campaignId.ToString("D5") + "_" + info.campaignType.ToString();
		AssetBundleLoader.instance.LoadAsset(imageName, new AssetBundleLoader.LoadAssetHandler(OnLoadTexture), null, null, info, false, true);
	}

	public void OnLoadTexture(UnityEngine.Object ab, object data) {
		// A null asset, or one that is not a Texture, leaves the banner as it was.
		if(ab != null) {
			Texture tex = ab as Texture;
			if(texture == null) {
				Debug.Log("texture is Null");
				return;
			}
			if(tex == null) {
				Debug.Log("Loaded texture is Null");
				return;
			}
			texture.mainTexture = tex;
			texture.enabled = true;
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
	/// Turns the texture object on, off a frame later, and on again one frame after that.
	/// </summary>
	IEnumerator CoStartLoadTex() {
		texture.gameObject.SetActiveRecursively(true);
		yield return 0;
		texture.gameObject.SetActiveRecursively(false);
		yield return 0;
		texture.gameObject.SetActiveRecursively(true);
	}

	void OnTap() {
		// An empty link makes the tap do nothing; exceptions from OpenURL are swallowed.
		if(linkUrl.Length > 0) {
			try {
				Application.OpenURL(linkUrl);
			} catch {
				
			}
		}
	}



}

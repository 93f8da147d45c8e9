/*
 * Loads a raid boss picture into a UITexture through the AssetBundleLoader. imageName picks the
 * variant: "List" gives pattern 0, "Detail" gives 1, and any other value leaves patternNo
 * unchanged. OnLoadTexture assigns the loaded texture, then CoStartLoadTex switches the texture
 * object on, off and on across frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidBossTexture : MonoBehaviour
{
	/// <summary>
	/// 設置したイメージを選択してください
	/// "List"  => 0/一覧
	/// "Detail => 1/詳細
	/// </summary>
	public string imageName = string.Empty;

	[SerializeField]
	public UITexture texture;
	private int patternNo;
	
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public void LoadTexture(TDRaidBoss info)
	{
		switch (imageName)
		{
		case "List":
			patternNo = 0;
			break;
		case "Detail":
			patternNo = 1;
			break;
		}
		
		CommonDebug.Log(string.Format("■□■□■□■□レイドボスイメージ LoadTexture レイドボスＩＤ = {0}",info.bossId));
		
		AssetBundleLoader.instance.LoadAsset(TDAssetName.GetRaidBossTexture(info, patternNo), OnLoadTexture, null, null,imageName, true, true);
	}
	
	public void OnLoadTexture(UnityEngine.Object ab, object data)
	{
		if (ab != null)
		{
			Texture tex = ab as Texture;
			if (texture == null)
			{
				Debug.Log("texture is Null");
				return;
			}
			if (tex == null)
			{
				Debug.Log("Loaded texture is Null");
				return;
			}
			// This only runs when the asset is a Texture and a target UITexture exists; otherwise
			// it logs and leaves the display unchanged.
			texture.mainTexture = tex;
			texture.enabled = true;
			
			try{
				// Coroutines start only on an active object. Any exception is logged and, in debug
				// builds, also shown in an alert dialog.
				if (gameObject.active){
					StartCoroutine(CoStartLoadTex());
				}
			}catch (System.Exception e)
			{
				
				Debug.LogError(e.Message);
				if (Debug.isDebugBuild) {
	                TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, null, null, "[デバッグビルド時メッセージ]\n予期せぬエラー\n" + e.Message, "錯誤", false);
	            }
			}
		}
	}
	
	/// <summary>
	/// テクスチャ表示バグ対策(画像が表示されないことがある)
	/// </summary>
	/// <returns>
	/// The start load tex.
	/// </returns>
	private IEnumerator CoStartLoadTex()
	{
		texture.gameObject.SetActiveRecursively(true);
		// Each yield return 0 waits one frame, so the texture is hidden for exactly one frame
		// between the two activations.
		yield return 0;
		texture.gameObject.SetActiveRecursively(false);
		yield return 0;		
		texture.gameObject.SetActiveRecursively(true);
	}
}

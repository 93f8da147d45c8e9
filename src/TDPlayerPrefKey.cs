/*
 * Holds the PlayerPrefs key strings used across the game, plus two helpers built on them. One
 * records which scenes have been opened in a single comma-separated preference; the other builds
 * per-area reward keys.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// TDPlayerPrefKey.
/// </summary>
public class TDPlayerPrefKey
{
	/// <summary>
	/// ユーザID.
	/// </summary>
	public static readonly string userId = "TDuserId";
	public static readonly string prevUserId = "userId";
	
	/// <summary>
	/// SE音量.
	/// </summary>
	public static readonly string SVolume = "SVolume";
	
	/// <summary>
	/// BGM音量.
	/// </summary>
	public static readonly string BVolume = "BVolume";
	
	/// <summary>
	/// VOICE音量.
	/// </summary>
	public static readonly string VVolume = "VVolume";
	
	/// <summary>
	/// 再生済みシナリオ.
	/// </summary>
	public static readonly string scenarioWatched = "scenarioWatched";
	
	/// <summary>
	/// 再生済みムービー.
	/// </summary>
	public static readonly string watchedMovie = "watchedMovie";
	
	/// <summary>
	/// エルディア補充日時.
	/// </summary>
	public static readonly string assistDate = "assistDate";
	
	/// <summary>
	/// レイド結果表示の日時.
	/// </summary>
	public static readonly string weeklyWarResultLastDate = "weeklyWarResultLastDate";
	public static readonly string lastLoginDate = "lastLoginDate";
	public static readonly string chainLoginCount = "chainLoginCount";

	/// <summary>
	/// 最後に合成したカード.
	/// </summary>
	public static readonly string lastSynthCard = "lastSynthCard";

	/// <summary>
	/// マイページを開いた回数.
	/// </summary>
	public static readonly string openMypageCount = "openMypageCount";

	/// <summary>
	/// 特殊課金
	/// </summary>
	public static readonly string enablePaymantRecover = "enable_pr";
	
	public static readonly string openSceneFlag = "openSceneFlag";
	public static bool SetOpenSceneFlag(TDSceneId sceneId)
	{
        string value = PlayerPrefs.GetString(openSceneFlag, string.Empty);
        // Splitting an empty stored string yields one empty entry, which matches no id, so the
        // first record is written without a leading comma.
        string[] values = value.Split(',');
		string sceneIdStr = ((int)sceneId).ToString();
		bool isAdd = true;
		foreach (string s in values)
		{
			if (s == sceneIdStr)
			{
				isAdd = false;
				break;
			}
		}
		
		// Returns false and leaves the stored list unchanged when the id is already present. With
		// "3,7" stored, scene 7 returns false, while scene 5 stores "3,7,5" and returns true.
		if (isAdd == false)
			return false;
		
		if (!string.IsNullOrEmpty(value))
			value += ",";
		value += sceneIdStr;
		PlayerPrefs.SetString(openSceneFlag, value);
		return true;
	}

	/// <summary>
	/// 景品入手先報酬を保存するキーを生成.
	/// ステージID＋クエストID＋種別＋値.
	/// </summary>
	public static string AreaRewardKey(int stageId, int areaId, int rewardType, int rewardValue)
	{
		int keyValue = rewardValue;
		if(rewardType == 1)
		{
			// Rewards of type 1 all share the value slot 999, so (2, 15, 1, 300) gives
			// "2_15_1_999", while (2, 15, 3, 40) keeps "2_15_3_40".
			keyValue = 999;
		}
		
		return string.Format("{0}_{1}_{2}_{3}", stageId, areaId, rewardType, keyValue);
	}
}

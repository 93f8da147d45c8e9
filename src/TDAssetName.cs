/// <summary>
/// TDAssetName.
/// </summary>
public class TDAssetName
{
    /// <summary>
    /// 拡張子.
    /// </summary>
    public static readonly string extension = ".unity3d";

	/// <summary>
    /// アセットバンドルパス取得.
    /// </summary>
    /// <returns></returns>
    public static string GetAssetPath(string assetName)
    {
    	// Combines the static bundle path set by TDSystemSetting.SetAssetBundleURL with the name
    	// and the .unity3d extension. If that path has not been set yet, its null value
    	// concatenates as an empty string.
    	return TDSystemSetting.path_assetbundles + assetName + extension;
    }

	/// <summary>
    /// ストリーミングアセットバンドルパス取得.
    /// </summary>
    /// <returns></returns>
    public static string GetStreamingAssetPath(string assetName)
    {
    	// Builds the same file name under the platform's streaming assets folder instead of the
    	// download path.
    	return UnityEngine.Application.streamingAssetsPath + "/" + assetName + extension;
    }
    
    /// <summary>
    /// アイテムアイコン.
    /// </summary>
    /// <returns></returns>
    public static string GetItemIcon(int itemId)
    {
    	// D4 pads to at least four digits without truncating: 7 gives "0007", and 12345 stays
    	// "12345".
    	return string.Format("{0:D4}", itemId);
    }
    
    /// <summary>
    /// キャラクターアトラス.
    /// </summary>
    /// <returns></returns>
    public static string GetCharacterAtlas(int charNo)
    {
    	// Character 7 gives "Atlas_Character_007".
    	return string.Format("Atlas_Character_{0:D3}", charNo);
    }
    
    /// <summary>
    /// キャラクターテクスチャ.
    /// </summary>
    /// <returns></returns>
    public static string GetCharacterTexture(int charNo, int charPattern)
    {
    	// Character 5 with pattern 1 gives "Char_005_01".
    	return string.Format("Char_{0:D3}_{1:D2}", charNo, charPattern);
    }
    
    /// <summary>
    /// カードテクスチャ.
    /// </summary>
    /// <returns></returns>
    public static string GetCardTexture(int cardId, Card.CardSize size = Card.CardSize.M)
    {
    	// The size enum is appended by name, so card 12 at the default size gives "Card_00012M".
    	return string.Format("Card_{0:D5}{1}", cardId, size);
    }
    
    /// <summary>
    /// 背景テクスチャ.
    /// </summary>
    /// <returns></returns>
    public static string GetBgTexture(int bgNo)
    {
    	return string.Format("Bg_{0:D3}", bgNo);
    }
    
    /// <summary>
    /// BGM.
    /// </summary>
    /// <returns></returns>
    public static string GetSoundBGM(int bgmNo)
    {
    	return string.Format("Snd_BGM_{0:D3}", bgmNo);
    }
    
    /// <summary>
    /// SE.
    /// </summary>
    /// <returns></returns>
    public static string GetSoundSE(int seNo)
    {
    	return string.Format("Snd_SE_{0:D3}", seNo);
    }
    
    /// <summary>
    /// 音声.
    /// </summary>
    /// <returns></returns>
    public static string GetSoundVoice(TDCharacterNo characterNo, int voiceNo)
    {
        // Each listed character has its own prefix before a five-digit voice number. Any other
        // character returns null, so callers must handle a missing name.
        switch(characterNo)
        {
            case TDCharacterNo.Line:        return string.Format("VoL_{0:D5}", voiceNo);
            case TDCharacterNo.Shull:       return string.Format("VoS_{0:D5}", voiceNo);
            case TDCharacterNo.Fairy:       return string.Format("VoF_{0:D5}", voiceNo);
            case TDCharacterNo.Eris:        return string.Format("VoE_{0:D5}", voiceNo);
            case TDCharacterNo.Sakuya:      return string.Format("VoSK_{0:D5}", voiceNo);
            case TDCharacterNo.Rayla:       return string.Format("VoR_{0:D5}", voiceNo);
        }
        
        return null;
    }
    
    /// <summary>
    /// シナリオスクリプト.
    /// </summary>
    /// <returns></returns>
    public static string GetScenarioScript(int scenarioId)
    {
    	// Scenario 42 gives "scenario_00042".
    	return string.Format("scenario_{0:D5}", scenarioId);
    }
    
    /// <summary>
    /// クエストステージ.
    /// </summary>
    /// <returns></returns>
    public static string GetQuestStage(int no)
    {
    	return string.Format("Map_{0:D3}", no);
    }
    
    /// <summary>
    /// ガチャバナー.
    /// </summary>
    /// <returns></returns>
    public static string GetGachaBGImage(int gachaId)
    {
    	return string.Format("GachaBG_{0:D5}", gachaId);
    }
    public static string GetGachaPOPImage(int gachaId)
    {
        return string.Format("GachaPOP_{0:D5}", gachaId);
    }
    public static string GetGachaPackImage(int gachaId)
    {
    	return string.Format("GachaPack_{0:D5}", gachaId);
    }
    
    /// <summary>
    /// ステージバナー.
    /// </summary>
    /// <returns></returns>
    public static string GetStageBanner(int imageId)
    {
    	// Pads to six digits, unlike the five-digit ids used by most other names here.
    	return string.Format("Quest_{0:D6}", imageId);
    }
    
    /// <summary>
    /// クエストシナリオ
    /// </summary>
    public static string GetQuestScenarioScript(int stageId, int areaId)
    {
    	// Stage 3 with area 12 gives "AreaScenario_0003_0012".
    	return string.Format("AreaScenario_{0:D4}_{1:D4}", stageId, areaId);
    }
    
    /// <summary>
    /// レイドボスイメージ（2Dドローイング）
    /// </summary>
    public static string GetRaidBossImage(TDRaidBoss boss)
    {
    	// The image name is keyed by the boss's unitId, while the texture name below uses bossId
    	// and appends the pattern number without padding.
    	return string.Format("RaidBossImage_{0:D5}", boss.unitId);
    }
    
    /// <summary>
    /// レイドボステクスチャ
    /// </summary>
    public static string GetRaidBossTexture(TDRaidBoss boss, int patternNo)
    {
    	return string.Format("RaidBossTexture_{0:D5}_{1}", boss.bossId, patternNo);
    }
    
    /// <summary>
    /// アニメーション名を得ます.
    /// </summary>
    /// <returns>アニメーション名.</returns>
    /// <param name="unitId">ユニットID.</param>
    /// <param name="animationName">アニメーション名.</param>
    public static string GetAnimeName(int unitId, string animationName)
    {
        // Unit 12 with "Idle" gives "Unit00012_Idle_ssa".
        return GetUnitName(unitId) + "_" + animationName + "_ssa";
    }

    /// <summary>
    /// ユニット名を得ます.
    /// </summary>
    /// <returns>ユニット名.</returns>
    /// <param name="unitId">ユニットID.</param>
    public static string GetUnitName(int unitId)
    {
        return string.Format("Unit{0:D5}", unitId);
    }

    /// <summary>
    /// アニメーション名リストを得ます.
    /// </summary>
    /// <returns>アニメーション名リスト.</returns>
    /// <param name="unitId">ユニットID.</param>
    public static string[] GetAnimationNames(int unitId)
    {
        // Returns eleven names in a fixed order, with the five attacks first and Start last.
        // Callers that index into the array depend on this order.
        return new string[] {
            GetAnimeName(unitId, "Attack0"),
            GetAnimeName(unitId, "Attack1"),
            GetAnimeName(unitId, "Attack2"),
            GetAnimeName(unitId, "Attack3"),
            GetAnimeName(unitId, "Attack4"),
            GetAnimeName(unitId, "Damage"),
            GetAnimeName(unitId, "Down"),
            GetAnimeName(unitId, "Idle"),
            GetAnimeName(unitId, "Skill"),
            GetAnimeName(unitId, "Walk"),
            GetAnimeName(unitId, "Start"),
        };
    }
}

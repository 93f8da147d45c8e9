using System;

/// <summary>
/// ユーザーに何かしらの効果が出ている状態.
/// </summary>
public class TDUserEffectData
{
    /// <summary>
    /// 効果のタイプ.
    /// </summary>
    public UserEffectType effectType;
    /// <summary>
    /// 効果の補足情報.
    /// </summary>
    public int param;
    /// <summary>
    /// 効果が終了する時刻.
    /// </summary>
    public DateTime endDate;

    /// <summary>
    /// With a null effect, the fields keep their defaults: effectType is the enum's 0 value and
    /// endDate is DateTime.MinValue.
    /// </summary>
    public TDUserEffectData(ProtocolStruct.UserEffect effect = null)
    {
        if (effect != null)
        {
            effectType = (UserEffectType)effect.effectId;
            param = effect.param;
            // DateTime.Parse uses the current culture and throws on a string it cannot read.
            endDate = DateTime.Parse (effect.endDate);
        }
    }
}

/*
 * Holds an attack type's highlight color and index array, attack and HP modifier index/value
 * pairs, and an ActionEffect that pairs attack and damage effect IDs. One constructor fills fixed
 * defaults and the other takes every value from the caller.
 */
using UnityEngine;

public class DominionAtktypeDetail
{
    /// <summary>
    /// ハイライト色
    /// </summary>
    public Color heighlightColor { get; private set; }
    /// <summary>
    /// ハイライト位置
    /// </summary>
    public int[] heighlightIndex { get; private set; }
    /// <summary>
    /// 攻撃力変動IDX
    /// </summary>
    public int atkModIndex;
    /// <summary>
    /// 攻撃力の変動値
    /// </summary>
    public float atkModValue;
    /// <summary>
    /// HP変動IDX
    /// </summary>
    public int hpModIndex;
    /// <summary>
    /// HPの変動値
    /// </summary>
    public float hpModValue;
    /// <summary>
    /// エフェクト
    /// </summary>
    public ActionEffect effect;

    /**
     * コンストラクタ
     */
    public DominionAtktypeDetail()
    {
        // The three-argument Unity Color sets alpha to 1, giving opaque mid grey.
        this.heighlightColor = new Color(0.5f, 0.5f, 0.5f);
        this.heighlightIndex = new int[] { 2, 5, 8, 11, 14 };
        this.atkModIndex = 0;
        this.atkModValue = 1.0f;
        this.hpModIndex = 0;
        this.hpModValue = 1.0f;
        this.effect = new ActionEffect()
        {
            //攻撃側エフェクト
            attackEffect = EffectId.E00011Attack,
            //ダメージ時エフェクト
            damageEffect = EffectId.E00012Damage,
        };
    }
    /**
     * コンストラクタ
     */
    public DominionAtktypeDetail(Color color, int[] index
        , int atkModIndex, float atkModValue
        , int hpModIndex, float hpModValue
        , ActionEffect effect)
    {
        this.heighlightColor = color;
        // The caller's array is stored by reference, not copied; the private setter only prevents
        // replacing the reference.
        this.heighlightIndex = index;
        this.atkModIndex = atkModIndex;
        this.atkModValue = atkModValue;
        this.hpModIndex = hpModIndex;
        this.hpModValue = hpModValue;
        this.effect = effect;
    }
}

/// <summary>
/// ActionEffect has no constructor, so any field left unset holds the enum's zero value.
/// </summary>
public class ActionEffect
{
    public EffectId attackEffect;
    public EffectId damageEffect;
}

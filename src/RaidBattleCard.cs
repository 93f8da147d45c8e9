/*
 * Sets up one raid-battle card and keeps its HP bar current. LoadCard starts a coroutine that
 * stores the card data, takes the attribute from the normal skill (Normal when there is no skill
 * map), looks up the attack type detail and attack and damage effect ids, then requests the card
 * texture. It waits until the load callback clears isLoadingCard. Update sets the slider to
 * raidUnit's hp over maxHp each frame.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using static Card;

/// <summary>
/// レイドボスバトル カード.
/// </summary>
public class RaidBattleCard : MonoBehaviour {

	[SerializeField] public GameObject card;
	[SerializeField] GameObject front;
	[SerializeField] GameObject back;

	/// <summary>
	/// 畳み込みされたHPバー
	/// </summary>
	[SerializeField] public UISlider lifebar;

	/// <summary>
	/// ユーザが所有している雑魚敵データ.
	/// </summary>
	public TDRaidUnit	raidUnit;

	public TDCardData	cardData;
	public BaseUnit		unit;

	public SkillMap		skillMap;
	public Attribute	attribute;
	public AtkTypeDetail atkDetail;
	public EffectId		attackEffect;
	public EffectId		damageEffect;

	/// <summary>
	/// Set by CoLoadCard and cleared only in OnLoadTexture, so the coroutine finishes only after
	/// the asset loader calls back.
	/// </summary>
	private bool isLoadingCard;

	private Vector3 size = new Vector3(96f, 0f, 120f);

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update()
	{
		if( raidUnit != null && lifebar != null )
		{
			// The float cast keeps the fraction, so hp 30 of maxHp 120 gives 0.25 rather than
			// integer 0.
			lifebar.sliderValue = (float)raidUnit.hp / raidUnit.maxHp;
		}
	}

	/// <summary>
	/// カードを設定する.
	/// </summary>
	public Coroutine LoadCard(TDCardData cardData)
	{
		return base.StartCoroutine(CoLoadCard(cardData));
	}

	private IEnumerator CoLoadCard( TDCardData cardData )
	{
		isLoadingCard = true;
		this.cardData = cardData;

		//SkillMapの取得
		int skId = cardData.normalSkId;
		if (skId > 0)
		{
			skillMap = SkillMap.GetSkill(skId);
		}

		//属性の取得
		if (skillMap != null)
		{
			attribute = (Attribute)skillMap.attribute;
		}
		else
		{
			attribute = Attribute.Normal;
		}

		//AtkTypeの取得
		atkDetail = TDCardUtility.GetAtkTypeDetail((AtkType)cardData.atkType);

		//AtaackEffectIdの取得
		attackEffect = TDEffectData.GetAttackEffectIdFromAttribute(attribute);

		//DamageEffectIdの取得
		damageEffect = TDEffectData.GetDamageEffectIdFromAttribute(attribute);


		//画像をロード
		string fileName = string.Format( "Card_{0:D5}{1}", cardData.cardId, CardSize.M );
		// The file name is also passed as callback data, but OnLoadTexture does not read it.
		AssetBundleLoader.instance.LoadAsset(fileName, OnLoadTexture, null, null, fileName);
		while( isLoadingCard ) yield return null;
	}

	private void OnLoadTexture(UnityEngine.Object assetBundle, object data = null)
	{
		try
		{
			if( assetBundle != null ) {

				Texture tex;
				if( (assetBundle is Texture) == true ) {
					tex = assetBundle as Texture;
				}
				else {
					tex = null;
				}

				if( tex != null && gameObject != null ) {

					front.renderer.material.mainTexture = tex;
				}
				else {
					throw new Exception("CardLoadError / texture or gameobject is NULL");
				}
			}
			else {
				throw new Exception("CardLoadError / assetBundle is NULL");
			}

		}
		catch(Exception e) 
		{
			Debug.LogWarning(e.ToString());
		}

		// Placed after the catch so the flag clears even when the load fails, letting the waiting
		// coroutine end.
		isLoadingCard = false;
	}

}

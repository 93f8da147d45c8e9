/*
 * Holds fixed lookup tables that turn card attack types, attack-type categories, attributes,
 * rarities and sort types into display text, multipliers, colors and effect ids. Every table is
 * built once by static initializers and only read afterwards, so callers need no setup order. Each
 * getter checks its table first and returns a neutral value for keys it lacks: a None category, an
 * empty string, multipliers of 1, or the plain attack and damage effect pair. The attack-type
 * getters read _detailDic, the dominion getters read _dominionDetailDic, and the text and color
 * getters use their own maps or switches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// All state is static and is set only by field initializers. If any dictionary initializer hits a
/// duplicate key, it throws during type initialization, and after that every member of this class
/// fails.
/// </summary>
public static class TDCardUtility
{
	/// <summary>
	/// Shared by GetAtkTypeCategorys. It lists eight categories in a fixed order and leaves out
	/// None and Enemy, so categories that only Enemy-type entries use are never offered as card
	/// categories.
	/// </summary>
	private static AtkTypeCategory[] usedCardAtkTypes = new AtkTypeCategory[]{
		AtkTypeCategory.Near, AtkTypeCategory.Pierce, AtkTypeCategory.Wide, AtkTypeCategory.Range,
		AtkTypeCategory.Heal, AtkTypeCategory.Cheer, AtkTypeCategory.Bombing, AtkTypeCategory.Surprise
	};

	/// <summary>
	/// Starts empty, and nothing in this class adds to it. GetUsedRarity hands out this same
	/// instance.
	/// </summary>
	private static HashSet<Rarity> usedRarity = new HashSet<Rarity>();

	/// <summary>
	/// Maps each AtkType to its name, its category, three floats and four flags, passed in the
	/// order the AtkTypeDetail constructor takes them. Some names are shared by several types;
	/// Near, Near1, Near2 and Near3 all use "near". So a name does not identify one AtkType.
	/// Incidence, Area, Line, Cone and All are the only entries in the Enemy category.
	/// </summary>
	private static Dictionary<AtkType, AtkTypeDetail> _detailDic = new Dictionary<AtkType, AtkTypeDetail>() {
		{ AtkType.Near,			new AtkTypeDetail("near", AtkTypeCategory.Near, 1f, 1f, 1f, false, false, false, false) },
		{ AtkType.Pierce,		new AtkTypeDetail("pierce", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Wide,			new AtkTypeDetail("wide", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, false, false, false, false) },
		{ AtkType.Range,		new AtkTypeDetail("range", AtkTypeCategory.Range, 1.2f, 0.7f, 1.2f, false, true, false, false) },
		{ AtkType.Heal,			new AtkTypeDetail("heal", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.2f, false, false, true, false) },
		{ AtkType.Incidence,	new AtkTypeDetail("incidence", AtkTypeCategory.Enemy, 1f, 1f, 1f, false, false, false, true) },
		{ AtkType.Area,			new AtkTypeDetail("area", AtkTypeCategory.Enemy, 1f, 1f, 1f, true, false, false, false) },
		{ AtkType.Line,			new AtkTypeDetail("line", AtkTypeCategory.Enemy, 1f, 1f, 1f, true, false, false, false) },
		{ AtkType.Cone,			new AtkTypeDetail("cone", AtkTypeCategory.Enemy, 1f, 1f, 1f, true, false, false, false) },
		{ AtkType.Cheer,		new AtkTypeDetail("cheer", AtkTypeCategory.Cheer, 0.5f, 0.7f, 1.2f, true, false, true, false) },
		{ AtkType.Cheer1,		new AtkTypeDetail("cheer1", AtkTypeCategory.Cheer, 0.5f, 0.5f, 1.3f, true, false, true, false) },
		{ AtkType.Cheer2,		new AtkTypeDetail("cheer2", AtkTypeCategory.Cheer, 0.6f, 0.7f, 1.2f, true, false, true, false) },
		{ AtkType.Cheer3,		new AtkTypeDetail("cheer3", AtkTypeCategory.Cheer, 0.4f, 0.5f, 1.5f, true, false, true, false) },
		{ AtkType.All,			new AtkTypeDetail("all", AtkTypeCategory.Enemy, 1f, 1f, 1f, true, false, false, false) },
		{ AtkType.Near1,		new AtkTypeDetail("near", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Near2,		new AtkTypeDetail("near", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Near3,		new AtkTypeDetail("near", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Near4,		new AtkTypeDetail("near1", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Near5,		new AtkTypeDetail("near2", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Near6,		new AtkTypeDetail("soukin2", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Surprise1,	new AtkTypeDetail("surprise", AtkTypeCategory.Surprise, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Surprise2,	new AtkTypeDetail("surprise", AtkTypeCategory.Surprise, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Surprise3,	new AtkTypeDetail("surprise", AtkTypeCategory.Surprise, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Pierce1,		new AtkTypeDetail("pierce", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Pierce2,		new AtkTypeDetail("pierce", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Pierce3,		new AtkTypeDetail("pierce", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Pierce4,		new AtkTypeDetail("pierce2", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Pierce5,		new AtkTypeDetail("pierce3", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Pierce6,		new AtkTypeDetail("pierce4", AtkTypeCategory.Pierce, 0.8f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Pierce7,		new AtkTypeDetail("pierce5", AtkTypeCategory.Pierce, 0.7f, 0.8f, 1.1f, true, false, false, false) },
		{ AtkType.Pierce8,		new AtkTypeDetail("pierce6", AtkTypeCategory.Pierce, 0.6f, 0.6f, 1.0f, true, false, false, false) },
		{ AtkType.Wide1,		new AtkTypeDetail("wide", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, false, false, false, false) },
		{ AtkType.Wide2,		new AtkTypeDetail("wide", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, true, false, false, false) },
		{ AtkType.Wide3,		new AtkTypeDetail("wide", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, true, false, false, false) },
		{ AtkType.Wide4,		new AtkTypeDetail("wide2", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, true, false, false, false) },
		{ AtkType.Wall,			new AtkTypeDetail("wide3", AtkTypeCategory.Wide, 0.5f, 2.0f, 1.1f, true, false, false, false) },
		{ AtkType.Wide5,		new AtkTypeDetail("wide4", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, true, false, false, false) },
		{ AtkType.Wide6,		new AtkTypeDetail("wide5", AtkTypeCategory.Wide, 0.9f, 1.1f, 1.1f, true, false, false, false) },
		{ AtkType.Wide7,		new AtkTypeDetail("wide6", AtkTypeCategory.Wide, 0.8f, 0.9f, 1.2f, true, false, false, false) },
		{ AtkType.Wide8,		new AtkTypeDetail("wide7", AtkTypeCategory.Wide, 0.8f, 0.9f, 1.1f, true, false, false, false) },
		{ AtkType.Wide9,		new AtkTypeDetail("syakan", AtkTypeCategory.Wide, 0.8f, 0.9f, 1.1f, true, false, false, false) },
		{ AtkType.Wide10,		new AtkTypeDetail("hakou", AtkTypeCategory.Wide, 1.5f, 1.0f, 1.0f, true, false, false, false) },
		{ AtkType.Near7,		new AtkTypeDetail("ryujin", AtkTypeCategory.Near, 1.5f, 1f, 1f, false, false, false, false) },
		{ AtkType.Pierce9,		new AtkTypeDetail("gekisou", AtkTypeCategory.Pierce, 0.9f, 0.8f, 0.9f, true, false, false, false) },
		{ AtkType.Cheer4,		new AtkTypeDetail("hukuin", AtkTypeCategory.Cheer, 0.5f, 0.7f, 1.8f, true, false, true, false) },
		{ AtkType.Surprise4,	new AtkTypeDetail("shigeki", AtkTypeCategory.Surprise, 1.5f, 1.0f, 1.0f, false, false, false, false) },
		{ AtkType.Range1,		new AtkTypeDetail("range", AtkTypeCategory.Range, 1.2f, 0.7f, 1.2f, false, true, false, false) },
		{ AtkType.Range2,		new AtkTypeDetail("range", AtkTypeCategory.Range, 1.2f, 0.7f, 1.2f, false, true, false, false) },
		{ AtkType.Range3,		new AtkTypeDetail("range", AtkTypeCategory.Range, 1.2f, 0.7f, 1.2f, false, true, false, false) },
		{ AtkType.Range4,		new AtkTypeDetail("range2", AtkTypeCategory.Range, 1.2f, 0.7f, 1.2f, false, true, false, false) },
		{ AtkType.Range5,		new AtkTypeDetail("range2", AtkTypeCategory.Range, 1.2f, 0.7f, 1.2f, false, true, false, false) },
		{ AtkType.Bombing1,		new AtkTypeDetail("bombing", AtkTypeCategory.Bombing, 0.7f, 0.7f, 1.4f, true, true, false, false) },
		{ AtkType.Bombing2,		new AtkTypeDetail("bakukaku", AtkTypeCategory.Bombing, 0.7f, 0.6f, 1.5f, true, true, false, false) },
		{ AtkType.Bombing3,		new AtkTypeDetail("bombing", AtkTypeCategory.Bombing, 0.7f, 0.7f, 1.4f, true, true, false, false) },
		{ AtkType.Bombing4,		new AtkTypeDetail("bombing2", AtkTypeCategory.Bombing, 0.7f, 0.7f, 1.4f, true, true, false, false) },
		{ AtkType.Bombing5,		new AtkTypeDetail("bombing3", AtkTypeCategory.Bombing, 0.7f, 0.7f, 1.4f, true, true, false, false) },
		{ AtkType.Heal1,		new AtkTypeDetail("heal", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.2f, false, false, true, false) },
		{ AtkType.Heal2,		new AtkTypeDetail("heal", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.2f, true, false, true, false) },
		{ AtkType.Heal3,		new AtkTypeDetail("heal", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.2f, true, false, true, false) },
		{ AtkType.Heal4,		new AtkTypeDetail("heal1", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.8f, true, false, true, false) },
		{ AtkType.Heal5,		new AtkTypeDetail("heal3", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.2f, false, false, true, false) },
		{ AtkType.Heal6,		new AtkTypeDetail("heal4", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.8f, true, false, true, false) },
		{ AtkType.Heal7,		new AtkTypeDetail("heal5", AtkTypeCategory.Heal, 0.5f, 0.7f, 1.8f, true, false, true, false) }
	};

	/// <summary>
	/// Covers the same AtkType keys as _detailDic, in the same order. Each entry holds a color, a
	/// five-element int array, two index/value pairs and an ActionEffect. Every int array in this
	/// table is one of three sequences that step by 3 and start at 0, 1 or 2. The Heal, Heal1 to
	/// Heal7 and Cheer, Cheer1 to Cheer3 entries set only attackEffect, so their damageEffect stays
	/// at the ActionEffect default.
	/// </summary>
	private static Dictionary<AtkType, DominionAtktypeDetail> _dominionDetailDic = new Dictionary<AtkType, DominionAtktypeDetail>() {
		{ AtkType.Near,			new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide,			new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.5f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Range,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 2, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Heal,			new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.5f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Incidence,	new DominionAtktypeDetail(new Color(0.5f, 0.5f, 0.5f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Area,			new DominionAtktypeDetail(new Color(0.5f, 0.5f, 0.5f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Line,			new DominionAtktypeDetail(new Color(0.5f, 0.5f, 0.5f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Cone,			new DominionAtktypeDetail(new Color(0.5f, 0.5f, 0.5f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Cheer,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Cheer1,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.5f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Cheer2,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Cheer3,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.5f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.All,			new DominionAtktypeDetail(new Color(0.5f, 0.5f, 0.5f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near1,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near2,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.6f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near3,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near4,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near5,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near6,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Surprise1,	new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.5f, 2, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Surprise2,	new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.5f, 2, 1.1f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Surprise3,	new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.5f, 2, 1.2f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce1,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce2,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.6f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce3,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce4,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce5,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce6,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce7,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce8,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide1,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.5f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide2,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.6f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide3,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.7f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide4,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wall,			new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.7f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide5,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide6,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide7,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide8,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide9,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Wide10,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 1.0f), new int[]{ 2, 5, 8, 11, 14}, 0, 1.0f, 2, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Near7,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Pierce9,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 1, 4, 7, 10, 13}, 1, 1.8f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Cheer4,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Surprise4,	new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 2, 5, 8, 11, 14}, 2, 1.5f, 2, 1.2f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Range1,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Range2,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.6f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Range3,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Range4,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Range5,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.9f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Bombing1,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Bombing2,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Bombing3,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Bombing4,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.7f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Bombing5,		new DominionAtktypeDetail(new Color(0.85f, 0.4f, 0.1f), new int[]{ 0, 3, 6, 9, 12}, 0, 1.5f, 0, 1.0f, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage }) },
		{ AtkType.Heal1,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.5f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Heal2,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.6f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Heal3,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.7f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Heal4,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Heal5,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Heal6,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) },
		{ AtkType.Heal7,		new DominionAtktypeDetail(new Color(0.1f, 0.4f, 0.85f), new int[]{ 1, 4, 7, 10, 13}, 0, 1.0f, 1, 1.8f, new ActionEffect(){ attackEffect=EffectId.E00013Heal }) }
	};

	/// <summary>
	/// Used only by GetDominionSkillEffect. Each of the five attributes listed gets its own
	/// attack/damage effect pair, except Heal, which sets only attackEffect.
	/// </summary>
	private static Dictionary<Attribute, ActionEffect> _skillEffectMap = new Dictionary<Attribute, ActionEffect>() {
		{ Attribute.Normal, new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage } },
		{ Attribute.Fire,	new ActionEffect(){ attackEffect=EffectId.E00022AttackFire, damageEffect=EffectId.E00023DamageFire } },
		{ Attribute.Water,	new ActionEffect(){ attackEffect=EffectId.E00024AttackWater, damageEffect=EffectId.E00025DamageWatar } },
		{ Attribute.Wind,	new ActionEffect(){ attackEffect=EffectId.E00026AttackWind, damageEffect=EffectId.E00027DamageWind } },
		{ Attribute.Heal,	new ActionEffect(){ attackEffect=EffectId.E00013Heal } }
	};

	/// <summary>
	/// Display text for each category, read by GetAtkTypeCategoryString. None and Enemy have
	/// entries here too, so those two categories get text even though GetAtkTypeCategorys never
	/// returns them.
	/// </summary>
	private static Dictionary<AtkTypeCategory, string> _atkTypeCategoryName = new Dictionary<AtkTypeCategory, string>(){
		{ AtkTypeCategory.None, "無"},
		{ AtkTypeCategory.Near, "近戰" },
		{ AtkTypeCategory.Surprise, "奇襲" },
		{ AtkTypeCategory.Pierce, "貫通" },
		{ AtkTypeCategory.Wide, "廣角" },
		{ AtkTypeCategory.Range, "遠攻" },
		{ AtkTypeCategory.Bombing, "爆撃" },
		{ AtkTypeCategory.Heal, "回復" },
		{ AtkTypeCategory.Cheer, "應援" },
		{ AtkTypeCategory.Enemy, "敵用" }
	};

	// 取得卡牌的稀有度清單
	public static HashSet<Rarity> GetUsedRarity()
	{
		// Returns the shared set itself, not a new one. Anything a caller adds or removes changes
		// what every later caller sees.
		return usedRarity;
	}
	
	// 取得卡牌的攻擊類型清單
	public static AtkTypeCategory[] GetAtkTypeCategorys()
	{
		// Returns the same array instance on each call, so writing to an element changes the
		// category order for every later caller.
		return usedCardAtkTypes;
	}
	
	// 依照傳入的Type取得類別
	public static AtkTypeCategory GetAtkTypeCategory(AtkType type)
	{
		// Any AtkType missing from _detailDic, including values that are not declared, skips this
		// branch.
		if (_detailDic.ContainsKey(type))
		{
			return _detailDic[type].category;
		}
		// An unknown type reports None, which usedCardAtkTypes never contains. Such a type
		// therefore matches none of the card categories.
		return AtkTypeCategory.None;
	}

	// 依照傳入的Type取得名稱
	public static string GetAtkTypeString(AtkType type)
	{
		// Returns the name stored in the detail entry. Because names are shared,
		// GetAtkTypeString(AtkType.Near2) returns the same "near" as AtkType.Near.
		if(_detailDic.ContainsKey(type))
		{
			return _detailDic[type].name;
		}
		// An empty string here means the type had no entry in _detailDic.
		return string.Empty;
	}

	// 依照傳入的Type取得類別名稱
	public static string GetAtkTypeCategoryString(AtkTypeCategory type)
	{
		// The lookup uses _atkTypeCategoryName only, so None and Enemy both return text. Only a
		// category value missing from that map falls through.
		if(_atkTypeCategoryName.ContainsKey(type))
		{
			return _atkTypeCategoryName[type];
		}
		// An empty string is returned only for category values that have no entry in the name map.
		return string.Empty;
	}

	/// <summary>
	/// Returns the stored entry for known types. Callers that only need the category or name can
	/// use the narrower getters above, which read the same entry.
	/// </summary>
	public static AtkTypeDetail GetAtkTypeDetail(AtkType type)
	{
		if(_detailDic.ContainsKey(type))
		{
			return _detailDic[type];
		}
		// Fallback for unknown types: an empty name, the None category, all three floats set to 1
		// and all four flags false. This leaves multipliers at 1 and turns every flag off.
		return new AtkTypeDetail(string.Empty, AtkTypeCategory.None, 1, 1, 1, false, false, false, false);
	}

	/// <summary>
	/// Returns the whole dominion entry. For unknown types it returns a default-constructed detail,
	/// whose field values come from DominionAtktypeDetail itself and not from this table.
	/// </summary>
	public static DominionAtktypeDetail GetDominionDetail(AtkType type)
	{
		if(_dominionDetailDic.ContainsKey(type))
		{
			return _dominionDetailDic[type];
		}

		// This fallback does not copy any entry of _dominionDetailDic, so its color, index array
		// and effect are whatever the parameterless constructor leaves.
		return new DominionAtktypeDetail();
	}

	/// <summary>
	/// Returns a multiplier that applies at only one index per type. If a type's atkModIndex is 2
	/// and its atkModValue is 1.5, then index 2 gives 1.5, while index 0 or 1 gives 1.0.
	/// </summary>
	public static float GetDominionAtkMod(int index, AtkType type)
	{
		if(_dominionDetailDic.ContainsKey(type))
		{
			DominionAtktypeDetail detail = _dominionDetailDic[type];
			// The index must match exactly. Any other index, including ones outside the range used
			// in the table, falls through to 1.0.
			if(detail.atkModIndex == index)
			{
				return detail.atkModValue;
			}
		}

		// Both a missing type and a non-matching index end here. The result is 1.0, so a caller
		// that multiplies by it leaves its value unchanged.
		return 1.0f;
	}

	/// <summary>
	/// Uses the same lookup as GetDominionAtkMod, but reads hpModIndex and hpModValue. A type whose
	/// hpModValue is 1.0 returns 1.0 at every index, whether or not the index matches.
	/// </summary>
	public static float GetDominionHpMod(int index, AtkType type)
	{
		if(_dominionDetailDic.ContainsKey(type))
		{
			DominionAtktypeDetail detail = _dominionDetailDic[type];
			// Only an exact match with the stored hpModIndex returns the stored value; any other
			// index gets 1.0.
			if(detail.hpModIndex == index)
			{
				return detail.hpModValue;
			}
		}

		// A missing type and a non-matching index both return 1.0, the same as the attack
		// modifier.
		return 1.0f;
	}

	/// <summary>
	/// Returns the effect stored on the dominion entry. Heal- and Cheer-type entries return an
	/// effect with only attackEffect set, so callers should not expect a damage effect for them.
	/// </summary>
	public static ActionEffect GetDominionAttackEffect(AtkType type)
	{
		if(_dominionDetailDic.ContainsKey(type))
		{
			DominionAtktypeDetail detail = _dominionDetailDic[type];
			return detail.effect;
		}

		// An unknown type gets the same attack/damage pair that the Normal attribute uses in
		// _skillEffectMap. That makes it look like a plain attack, not an error.
		return new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage };
	}

	/// <summary>
	/// The effect is chosen by attribute, not by attack type, using only _skillEffectMap.
	/// </summary>
	public static ActionEffect GetDominionSkillEffect(Attribute attribute)
	{
		if(_skillEffectMap.ContainsKey(attribute))
		{
			return _skillEffectMap[attribute];
		}
		// An attribute that is not in the map gets the same pair as Normal, so a missing attribute
		// cannot be told apart from Normal by its effect.
		return new ActionEffect(){ attackEffect=EffectId.E00011Attack, damageEffect=EffectId.E00012Damage };
	}
	
	// 依傳入的稀有度，顯示對應的文字
	public static string GetRarityName(Rarity rariy)
	{
		// The rarities are matched one by one with no table. Adding a rarity value means adding a
		// case here, or it shows the default text.
		switch (rariy)
		{
		case Rarity.LE:
			return "傳奇";
		case Rarity.UR:
			return "超稀有";
		case Rarity.SSR:
			return "SSR";
		case Rarity.SR:
			return "SR";
		case Rarity.R:
			return "R";
		case Rarity.UC:
			return "UC";
		case Rarity.C:
			return "C";
		// Any rarity without a case, including values that are not declared, shows this fallback
		// text and not an empty string.
		default:
			return "不明";
		}
	}
	
	// 依傳入的排序種類，取得中文文字
	public static string GetSortTypeString(SortType type)
	{
		// Each sort type has its own case with fixed display text; the ascending and descending
		// variants are separate cases.
		switch (type)
		{
		case SortType.TimeAsc:
			return "曾經取得順序";
		case SortType.TimeDesc:
			return "最近取得順序";
		case SortType.RareAsc:
			return "稀有度最低順序";
		case SortType.RareDesc:
			return "稀有度最高順序";
		case SortType.CostAsc:
			return "COST最低順序";
		case SortType.CostDesc:
			return "COST最高順序";
		case SortType.LvAsc:
			return "等級最低順序";
		case SortType.LvDesc:
			return "等級最高順序";
		case SortType.AtkAsc:
			return "攻擊力最低順序";
		case SortType.AtkDesc:
			return "攻擊力最高順序";
		case SortType.LifeAsc:
			return "HP最低順序";
		case SortType.LifeDesc:
			return "HP最高順序";
		case SortType.CCAsc:
			return "進化次數最少順序";
		case SortType.CCDesc:
			return "進化次數最多順序";
		case SortType.SellVmAsc:
			return "販賣價格最低順序";
		case SortType.SellVmDesc:
			return "販賣價格最高順序";
		case SortType.AtkType:
			return "攻擊類型順序";
		case SortType.SkillId:
			return "技能順序";
		case SortType.UnitID:
			return "角色順序";
		// A sort type without a case returns an empty string, unlike GetRarityName, which returns
		// visible fallback text.
		default:
			return string.Empty;
		}
	}

	/// <summary>
	/// Each of the five attributes maps to a built-in Unity color.
	/// </summary>
	public static Color GetColorByAttribute(Attribute attribute)
	{
		switch (attribute)
		{
		case Attribute.Normal:
			return Color.white;
		case Attribute.Fire:
			return Color.red;
		case Attribute.Water:
			return Color.blue;
		case Attribute.Wind:
			return Color.green;
		case Attribute.Heal:
			return Color.cyan;
		// The default is white, the same as Normal, so a white result does not show whether the
		// attribute was Normal or unknown.
		default:
			return Color.white;
		}
	}
}

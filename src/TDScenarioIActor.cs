using UnityEngine;
using System;

/// <summary>
///
/// バトルシーン
/// 　基礎インターフェイス
/// 
/// 　アクター演出　目次
///	　	ScenarioActorDividor     キャンバス管理と　アクター演出　基礎インターフェイスから継承
/// 　　　・TDScenarioCharacter		キャラの演出
/// 　　　　・TDScenarioPhysicalAttack
/// 　　　　・TDScenarioMagicAttack
/// 　　　　・TDScenarioExplosion
/// 　　　　・TDScenarioMissileAttack
/// 　　　　・TDScenarioVanish
/// 　　　　・TDScenarioDisplay
///　　　　・TDScenarioAction
/// 　　　・TDScenarioBg			背景の演出
/// 　　　・TDScenarioOneShot
/// 　　　　・TDScenarioReflection
/// 　　　　・TDScenarioNuke
/// 　　　　・TDScenarioCutIn
///	　	・TDScenarioEffect			エフェクトの演出
///
/// バトルイベントモデル
/// 　　・TDScenarioAction;			基本行動
/// 　　・TDScenarioPhysicalAttack	物理攻撃。アクウ、近接攻撃。（剣技、拳技）
/// 　　・TDScenarioMagicAttack		魔法攻撃。近接、遠距離攻撃。（デミトリのビーム）
/// 　　・TDScenarioExplosion		爆発魔法攻撃。遠距離攻撃。（引力）
/// 　　・TDScenarioMissleAttack	ミサイル攻撃。遠距離攻撃。（爆弾ミサイル）
/// 　　・TDScenarioDisplay			召喚　蘇生
/// 　　・TDScenarioVanish			
///
/// 　　・TDScenarioBG				背景の演出
/// 　　・TDScenarioReflection		隕石落下魔法（隕石攻撃）？
///
///
/// </summary>

public interface TDScenarioIActor : IDisposable {
	/// <summary>
	/// シナリオプレイヤーを初期化
	/// </summary>
	/// <param name="player">Player.</param>
	void InitializeScenario( TDScenarioPlayer player );
	
	/// <summary>
	/// アクターのステートをゲッタ
	/// </summary>
	/// <value>The state of the actor.</value>
	ActorState actorState{ get; }

	/// <summary>
	/// シナリオの再生
	/// </summary>
	/// <param name="step">Step.</param>
	void PlayScenario(int step);

	/// <summary>
	/// シナリオの前進
	/// </summary>
	void StepScenario();

	/// <summary>
	/// プレイヤーをゲッタ
	/// </summary>
	/// <value>The scenario player.</value>
	TDScenarioPlayer scenarioPlayer{ get; }
	
	/// <summary>
	/// シナリオパラムをゲッタ
	/// </summary>
	/// <value>The scenario param.</value>
	TDScenarioParam scenarioParam{ get; }
	
	
	/// <summary>
	/// アクターを配置するのに、
	/// 正確な枠を設定するために、
	/// 衝突判定とは別に、アクターのサイズを取得します。
	/// </summary>
	/// <value>アクターの実際の枠サイズの幅を返す</value>
	float actorWidth{ get; }
	/// <summary>
	/// Height of the actor's placement frame, paired with actorWidth and, like it, separate from
	/// the collision size.
	/// </summary>
	float actorHeight{ get; }

	/// <summary>
	/// A MonoBehaviour already exposes a public gameObject property, so a component implementing
	/// this interface satisfies this member without writing it; the interface also requires Dispose
	/// from IDisposable.
	/// </summary>
	GameObject gameObject{ get; }
}

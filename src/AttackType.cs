using System;

/// <summary>
/// 攻撃範囲の種類
/// </summary>
public enum AtkRange
{
	Single,    // 単体
	All,       // 全体
}

/// <summary>
/// 攻撃の種類
/// </summary>
public enum AtkType
{
    /// <summary>
    /// Detail values are category * 100 + n, e.g. Near4 = 1*100 + 4 = 104; dividing a detail value
    /// by 100 gives its AtkTypeCategory number.
    /// </summary>
    None  = 0, // 未設定

    Near  = 1, // 近接攻撃（単体攻撃）
    Pierce= 2, // 貫通攻撃
    Wide  = 3, // 範囲攻撃
    Range = 4, // 遠距離攻撃
    Heal  = 5, // 回復
	Incidence = 6, // 状態異常
	Area = 7, // 範囲併用（マスを指定できる）
	Line = 8, // 射線攻撃
	Cone = 9, // 扇型範囲（攻撃可能射線数も同時に扱える）
	Cheer = 10, // 鼓舞（大技準備）
	Cheer1 = 11, // 鼓舞1ターン
	Cheer2 = 12, // 鼓舞2ターン
	Cheer3 = 13, // 鼓舞3ターン
	Cheer4 = 14, // 鼓舞4ターン

	/// <summary>
	/// All is 99, below the lowest detail value 101, so it never collides with a detail value.
	/// </summary>
	All   = 99, // 敵味方全員を対象にとる

	// ↓ 近接攻撃（詳細）
    Near1 = Near*100 + 1, // 前と斜めの敵
    Near2 = Near*100 + 2, // 斜めの敵
    Near3 = Near*100 + 3, // 前列の敵
    Near4 = Near*100 + 4, // 前の敵
    Near5 = Near*100 + 5, // 横一列の敵　(ドライの近接攻撃)
    Near6 = Near*100 + 6, // ※未使用
    Near7 = Near*100 + 7, // 下段にいる敵（隣接する敵）

    // ↓ 貫通攻撃（詳細）
    Pierce1 = Pierce*100 + 1, // 前の敵を通り抜けて、その先の敵（横一列の敵,ネクトの貫通）
    Pierce2 = Pierce*100 + 2, // 前の１体の敵を通った先、その先の敵一体（戦神）
    Pierce3 = Pierce*100 + 3, // 前の敵を通り抜けて、その先の敵２体
    Pierce4 = Pierce*100 + 4, // 前の２体の敵を通り抜けて、その先の敵１体
    Pierce5 = Pierce*100 + 5, // 前の敵を通り抜けて、その先の敵２体。１体しか倒した敵がいない場合は３体目を攻撃（アイリの貫通）
    Pierce6 = Pierce*100 + 6, // 前２体の敵を通り抜けて、その先の敵１体（デミトリの貫通）
    Pierce7 = Pierce*100 + 7, // 全体攻撃の貫通攻撃
    Pierce8 = Pierce*100 + 8, // 前の３体の敵を通り抜けて、４体目の敵（実りの風の貫通）
    Pierce9 = Pierce*100 + 9, // 戦神の士気の交換効果がある貫通
    // ↓ 範囲攻撃（詳細）
    Wide1 = Wide*100 + 1, // １マスの前方向 WideAttackPanel.png 13-17
    Wide2 = Wide*100 + 2, // ２マス前 
    Wide3 = Wide*100 + 3, // 3×3エリア前方（デミトリの咆哮、実りの風の放射）
    Wide4 = Wide*100 + 4, // ３×４エリア前方
    /// <summary>
    /// Wall takes 305, so Wide5 through Wide10 sit one above their suffix: Wide5 = 306, Wide10 =
    /// 311.
    /// </summary>
    Wall  = Wide*100 + 5,
    Wide5 = Wide*100 + 6, // 2×4
    Wide6 = Wide*100 + 7, // 3×2
    Wide7 = Wide*100 + 8, // 斜め１マス（川中島）
    Wide8 = Wide*100 + 9, // 空を開ける攻撃
    Wide9 = Wide*100 + 10, // 火炎　半径1
    Wide10= Wide*100 + 11, // 冷気　半径1

    // ↓ 遠距離攻撃（詳細）
    Range1 = Range*100 + 1, // 任意のポイント1つに落とす、当たった部分を含め上下左右1マスを対象（イズの爆発攻撃）
    Range2 = Range*100 + 2, // 任意のポイント1つに落とす、当たったマスから最近接の敵に対して攻撃（イズの爆発攻撃）
    Range3 = Range*100 + 3, // 任意のポイント1つに落とす、当たった部分を含め下方向４マス（ライトの弾攻撃）
    Range4 = Range*100 + 4, // 2×2マス！　味方配置領域のランダムな場所に、攻撃（サムライマスターの画寸法）
    Range5 = Range*100 + 5, // 2×2マス！　２エリア限定で狙う　味方配置領域のランダムな場所に、攻撃（天女の近距離攻撃）

    // ↓ 回復（詳細
    Heal1 = Heal*100 + 1, // 自分のいるラインにいるキャラの、一番HPの割合が少ないキャラのHPを回復させる（ルインの範囲回復）
    Heal2 = Heal*100 + 2, // 自分のいるラインにいるキャラの、全キャラのHPを回復させる (キキア）
    Heal3 = Heal*100 + 3, // 任意のラインにいるキャラの、一番HP割合の少ないキャラを回復（ネクトの回復）
    Heal4 = Heal*100 + 4, // 味方・自分を含めた隣り合ったマスにいるキャラの内、ランダムに２体の、HPを回復する
    Heal5 = Heal*100 + 5, // 自分のいるラインにいるキャラの、全キャラのHPを回復させる(ルインの全域回復)
    Heal6 = Heal*100 + 6, // 視界に敵がいない時、一番近い敵と、２番目に近い敵に対して連続近接攻撃・射程2.層攻撃力に応じて回復（零帝の回復魔法）
    Heal7 = Heal*100 + 7, // 自身の一部の割合を削り、前方範囲化の味方を回復（サラフの身削りソング）

    // ↓ サプライズ（詳細
    Surprise1 = 601, // 前方２マス攻撃（端にいると自分が攻撃される）空
    Surprise2 = 602, // 後ろ一マス、および一番近い敵、及び一番近い敵の後ろ一マスが被弾（隕石落とし）空
    Surprise3 = 603, // 敌人ラインアタック？
    Surprise4 = 604, // 最大HPの15%のダメージを受ける（送りの風、サラフの近接攻撃）

	// ↓ 爆撃（詳細
	Bombing1 = 701,
	Bombing2 = 702,
	Bombing3 = 703,
	Bombing4 = 704,
	Bombing5 = 705,
}

/// <summary>
/// 攻撃の種類カテゴリ
/// </summary>
public enum AtkTypeCategory
{
	/// <summary>
	/// Entries cast from AtkType keep the base attack numbers, so a base AtkType converts to its
	/// category by a plain cast.
	/// </summary>
	None = (int)AtkType.None, 
	Near = (int)AtkType.Near,
	Pierce = (int)AtkType.Pierce,
	Wide = (int)AtkType.Wide,
	Range = (int)AtkType.Range,
	Heal = (int)AtkType.Heal,
	Surprise = 6,
	Bombing = 7,
	Cheer = (int)AtkType.Cheer,
	Enemy = 11,

}

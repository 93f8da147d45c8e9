using UnityEngine;

/// <summary>
/// ボスヘッダ用パラメータクラス
/// </summary>
public class CS_HeaderParams : MonoBehaviour {
	
    // ボス種類アイコン用UISprite
    public UISprite icon;

    // ボスヘッダ背景用UISprite
    public UISlicedSprite background;

    // ヘッダ表示文言用ラベル
    public UILabel label;
	
	/// <summary>
	/// Empty; the fields are only set from the Inspector.
	/// </summary>
	void Start()
    {
	}
	
	void Update()
    {
	}
}

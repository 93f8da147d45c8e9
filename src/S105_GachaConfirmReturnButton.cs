using UnityEngine;
using ProtocolService ;
using ProtocolStruct ;

///	<summary>
///	攻略画面右下にある戻るボタンで使用するコンポーネント.
///	</summary>
public class S105_GachaConfirmReturnButton : MonoBehaviour
{

	//Footerのオブジェクト
	public GameObject gachaFooter;

	/// <summary>
	/// 初期化.
	/// </summary>
	void Start()
	{
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// 戻るボタンがタップされた際の処理.
	/// </summary>
	void OnClick()
	{
		TDSceneManager.instance.BlockControl( true ) ;
	}
	
	/// <summary>
	/// 戻るボタンのアニメーションが終わったら呼ばれます.
	/// </summary>
	void OnFinishReturn()
	{
		// Reverses OnEnter's footer lock and slide-out.
		TDSceneManager.instance.BlockControl( false ) ;
		//MenuFooterにスクロール可能を及び非表示を解除する
		gachaFooter.GetComponent<S105_GachaFooter>().scrollEnable = true;
		gachaFooter.GetComponent<TweenPosition>().Play( true );
	}
}

/*
 * Runs the collaboration screen. On scene start it blocks input and sets up the background, footer
 * and scroll bar. It then loads the "CollaboInfo" script through the asset bundle loader and waits
 * until the callback has rendered the XML into the viewer. Next it puts the serial code stored by
 * that callback into every label that has the placeholder, and unblocks input. The isWaiting flag
 * links the waiting coroutine to the callback's coroutine.
 */
using UnityEngine;
using System.Collections;

public class Collabo : MonoBehaviour {

	[SerializeField] private GameObject	_scrollBar;
	[SerializeField] private TDXMLViewer	_xmlViewer;

	/// <summary>
	/// Set by CoLoadXML and cleared only by CoLoadedXML, once the viewer has finished rendering.
	/// </summary>
	bool isWaiting = false;

	// 起動直後のみ呼んでください
	private IEnumerator OnStartScene()
	{
		CommonDebug.Log("■□■□■□■□ コラボ画面読み込み ■□■□■□■□");
		TDSceneManager.instance.BlockControl( true );
		TDSceneManager.instance.HideCustomBackground( true );
		TDSceneManager.instance.ShowBackground();
		if ( NaviCharacter.main != null ) NaviCharacter.main.HideCharacter( NaviCharacter.Position.None, true );

		TDSceneManager.instance.HideHeader();
		TDSceneManager.instance.ShowFooter();
		_scrollBar.SetActiveRecursively( true );
		
		CommonDebug.Log("■□■□■□■□ ファイル読み込み ■□■□■□■□");

		// SetSerialCode must come after this, because the labels it scans only exist once the XML
		// is rendered.
		yield return StartCoroutine(CoLoadXML("CollaboInfo"));

		SetSerialCode();

		TDSceneManager.instance.BlockControl( false );
		
		yield return 0;
	}
	
	void OnRemoveScene()
	{
		TDSceneManager.instance.LockSceneChange();
		TDSceneManager.instance.UnlockSceneChange( false );
	}


	private IEnumerator CoLoadXML( string scriptName )
	{
		TDSceneManager.instance.indicator.ShowIndicator( Indicator.Mode.Loading );
		
		_xmlViewer.gameObject.SetActiveRecursively( true );
		
		isWaiting = true;
		
		TDSceneManager.instance.indicator.HideIndicator();
		
		AssetBundleLoader.instance.LoadCollaboScript( scriptName, new AssetBundleLoader.LoadCollaboScriptHandler( OnLoadXML ) );
		
		// Only CoLoadedXML clears the flag, so this loop ends only after the loader calls
		// OnLoadXML.
		while( isWaiting )
		{
			yield return 0;
		}
	}


	private void OnLoadXML( string xml, string serialCode )
	{
		// Stored before rendering starts, so it is already set when SetSerialCode reads it.
		TDDataManager.instance.copySerialCode = serialCode;
		StartCoroutine(CoLoadedXML(xml));
	}


	private IEnumerator CoLoadedXML( string xml )
	{
		TDSceneManager.instance.indicator.ShowIndicator( Indicator.Mode.Loading );		
		yield return StartCoroutine(_xmlViewer.SetXml( xml ));

		isWaiting = false;
		
		UnityEngine.Debug.Log("XMK :: HideIndicator");

		TDSceneManager.instance.indicator.HideIndicator();
	}
	
	void SetSerialCode()
	{
		var labels = _xmlViewer.GetComponentsInChildren<UILabel>();
		CommonDebug.Log("ラベルカウント:" + labels.Length);
		foreach(UILabel l in labels)
		{
			// Only labels containing the token are rewritten, and Replace swaps every occurrence
			// in them.
			if(l.text.IndexOf("@@SetSerial") >= 0)
			{
				l.text = l.text.Replace("@@SetSerial",TDDataManager.instance.copySerialCode);				
			}
		}
	}

	void OnTapReturn()
	{
		TDSceneManager.instance.ChangeScene( TDSceneId.S102_MyPage );
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
	}


}

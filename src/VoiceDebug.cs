using UnityEngine;
using System.Collections;

/// <summary>
/// Voice debug.
/// </summary>
public class VoiceDebug : MonoBehaviour 
{
	[SerializeField]
	private NaviCharacter navi;
	[SerializeField]
	private UIInput input;
	
	/// <summary>
	/// The _音声clip.
	/// </summary>
	[SerializeField]
	private AudioClip[] _logoVoice;
	/// <summary>
	/// The _メッセージOBJ.
	/// </summary>
	[SerializeField]
	private GameObject _objmsg;
	/// <summary>
	/// The _ロゴOBJ.
	/// </summary>
	[SerializeField]
	private GameObject _objlogo;
	
	/// <summary>
	/// true:表示 false:非表示.
	/// </summary>
	private bool msgShow	= true;
	
	// Use this for initialization
	void Start () 
	{
	}
	/// <summary>
	/// Ons the start scene.
	/// </summary>
	/// <returns>The start scene.</returns>
	private IEnumerator OnStartScene()
	{
		// Starts with the message object shown and the logo hidden, which matches msgShow being
		// true.
		_objmsg.SetActiveRecursively(true);
		_objlogo.SetActiveRecursively(false);
		msgShow	= true;
		yield return 0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Ons the show voice.
	/// </summary>
	private void OnShowVoice()
	{
		// msgShow records which of the two objects is active. Each handler swaps them only when
		// the state actually changes.
		if(msgShow == false)
		{
			_objmsg.SetActiveRecursively(true);
			_objlogo.SetActiveRecursively(false);
			msgShow	= true;
		}
	}
	
	/// <summary>
	/// Ons the show logo.
	/// </summary>
	private void OnShowLogo()
	{
		if(msgShow == true)
		{
			_objmsg.SetActiveRecursively(false);
			_objlogo.SetActiveRecursively(true);
			msgShow	= false;
		}
	}
	
	private void OnTap001()
	{
		StartCoroutine(LoadCharachter(TDCharacterNo.Line));
	}
	
	private void OnTap002()
	{
		StartCoroutine(LoadCharachter(TDCharacterNo.Shull));
	}
	
	private void OnTap009()
	{
		StartCoroutine(LoadCharachter(TDCharacterNo.Fairy));
	}
	
	private void OnTap010()
	{
		StartCoroutine(LoadCharachter(TDCharacterNo.Eris));
	}
	
	private void OnTap011()
	{
		StartCoroutine(LoadCharachter(TDCharacterNo.Sakuya));
	}

	private void OnTap012()
	{
		StartCoroutine(LoadCharachter(TDCharacterNo.Rayla));
	}
	
	private void OnTapPlay()
	{
		// int.Parse throws on empty or non-numeric input.
		int no = int.Parse(input.text);
		navi.PlayVoice(no);
	}
	
	/// <summary>
	/// These handlers need _logoVoice to hold at least six clips, at indexes 0 to 5.
	/// </summary>
	private void OnLogo001(){TDSoundManager.Instance.PlaySE( _logoVoice[0] );}
	private void OnLogo002(){TDSoundManager.Instance.PlaySE( _logoVoice[1] );}
	private void OnLogo003(){TDSoundManager.Instance.PlaySE( _logoVoice[2] );}
	private void OnLogo004(){TDSoundManager.Instance.PlaySE( _logoVoice[3] );}
	private void OnLogo005(){TDSoundManager.Instance.PlaySE( _logoVoice[4] );}
	private void OnLogo006(){TDSoundManager.Instance.PlaySE( _logoVoice[5] );}
	
	/// <summary>
	/// キャラクター読み込み（キャラ変更）
	/// </summary>
	/// <returns>The charachter.</returns>
	/// <param name="no">No.</param>
	private IEnumerator LoadCharachter(TDCharacterNo no)
	{
		// The character number is set first. The loop then yields one frame at a time until navi
		// reports its image loaded, so the character is shown only after loading ends.
		navi.characterNo	= (int)no;
		while( navi.isLoadingImage == true )
		{
			yield return 0;
		}
		navi.ShowCharacter( NaviCharacter.Position.Right );
	}
}

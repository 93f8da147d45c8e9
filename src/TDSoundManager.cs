/*
 * Keeps one persistent sound manager. The first instance becomes the static Instance and survives
 * scene loads; later copies destroy their GameObject. Clips are registered by name into BGM, SE
 * and voice dictionaries and played on dedicated AudioSources. BGM alternates between two sources,
 * so StopBGM can fade the old one out while PlayBGM fades the new clip in on the other, and a
 * per-source play counter ends a stale fade-out. An SE can be marked singular to block repeats
 * until its length has elapsed. A voice missing from the dictionary is loaded through
 * AssetBundleLoader and played when it arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SoundManager
///	UI関連で使用する音を管理する.
/// </summary>
public class TDSoundManager : MonoBehaviour {
	
	// インスタンス
	private static TDSoundManager _instance;
	
	/// <summary>
	/// Receives the voice clip, which is null when loading fails, and the caller's data object
	/// passed through unchanged.
	/// </summary>
	public delegate void SoundHandler(AudioClip audioClip, object data);
	
	//===================================================================
	//	定数定義(BGM/SE)
	//===================================================================
	public static string BGM_Title				= "BGM_Title";
	public static string BGM_Main				= "BGM_Main";
	public static string BGM_NormalQuest		= "BGM_NormalQuest";
	public static string BGM_BossQuest			= "BGM_BossQuest";
	public static string BGM_SpecialQuest		= "BGM_SpecialQuest";
	public static string BGM_DominionBattle		= "BGM_DominionBattle";
	public static string BGM_WinAndResult		= "BGM_WinAndResult";
	public static string BGM_Lose				= "BGM_Lose";
	public static string BGM_OPMovie			= "BGM_OPMovie";
	
	public static string SE_TapSound			= 	"SE_TapSound";
	public static string SE_DialogOK			= 	"SE_DialogOK";
	public static string SE_DialogNG			= 	"SE_DialogNG";
	public static string SE_Slide				= 	"SE_Slide";
	public static string SE_Select				= 	"SE_Select";
	public static string SE_ShowDialog			= 	"SE_ShowDialog";
	public static string SE_CardSet				= 	"SE_CardSet";
	public static string SE_Levelup				= 	"SE_Levelup";
	public static string SE_Faily				= 	"SE_Faily";
	public static string SE_Stamp				= 	"SE_Stamp";
	public static string SE_3DEffect			=	"SE_3DEffect";

	/// <summary>
	/// Any unmatched key, including BGM_Title, BGM_Main and BGM_Lose, falls back to the
	/// normal-quest file. A null name throws, since CompareTo is called on it.
	/// </summary>
	public static string GetBGMFileName(string name)
	{
		if(name.CompareTo(BGM_NormalQuest) == 0)		return "m03_tsuujyou_quest_master_2loop";
		else if(name.CompareTo(BGM_BossQuest) == 0)		return "m04_boss_battle_master_2loop";
		else if(name.CompareTo(BGM_SpecialQuest) == 0)	return "m05_sp_quest_master_2loop";
		else if(name.CompareTo(BGM_DominionBattle) == 0) return "m06_user_battle_master_2loop";
		else if(name.CompareTo(BGM_WinAndResult) == 0) return "m07_syouri_master_2loop";
		else if(name.CompareTo(BGM_OPMovie) == 0)		return "m08_opening_master_2loop";
		else return "m03_tsuujyou_quest_master_2loop";
	}
	
	//===================================================================
	//	Params
	//===================================================================
	private Dictionary<string, AudioClip> _bgmList;
	private Dictionary<string, AudioClip> _seList;
	private Dictionary<string, AudioClip> _voiceList;
	
	/// <summary>
	/// The two BGM sources take turns. Each StopBGM that stops a track switches _currentBGMSource
	/// to the other source, so the next PlayBGM does not use the source that is fading out.
	/// </summary>
	[SerializeField] private AudioSource _bgmSource1;
	[SerializeField] private AudioSource _bgmSource2;
	private AudioSource _currentBGMSource;
	[SerializeField] private AudioSource _seSource;
	[SerializeField] private AudioSource _voiceSource;
	
	/// <summary>
	/// Only the current source is set directly. A source still fading out reads _bgmVolume on each
	/// step instead.
	/// </summary>
	public float BGMVolume {get{return _bgmVolume;} set{ _bgmVolume = value; if(_currentBGMSource != null) {_currentBGMSource.volume = _bgmVolume;} }}
	public float SEVolume  {get{return _seVolume;}  set{ _seVolume = value; if(_seSource) {_seSource.volume = _seVolume;} }}
	public float VoiceVolume {get{return _voiceVolume;} set{ _voiceVolume = value; if(_voiceSource) {_voiceSource.volume = _voiceVolume;} }}
	
	/// <summary>
	/// These defaults are overwritten in Awake, through the properties, with 0.6, 0.8 and 1.0.
	/// </summary>
	private float _bgmVolume = 0.6f;
	private float _seVolume = 0.6f;
	private float _voiceVolume = 0.8f;
	
	public string currentBGM {get; set;}
	
	public bool isVoicePlaying{get{ return (_voiceSource != null) ? _voiceSource.isPlaying : false; }}
	
	public static TDSoundManager Instance{ get{return _instance;} }
	
	/// <summary>
	/// Maps a singular SE name to the Time.time at which it may play again. Update removes entries
	/// once that time passes.
	/// </summary>
	private Dictionary<string, float> _singularSeExpireTime = new Dictionary<string, float>();
	
	// Counts how often each BGM source has started a clip, so an older fade-out can tell it no longer owns the source.
	private Dictionary<AudioSource, int> _bgmPlayCount = new Dictionary<AudioSource, int>();
	
	/// <summary>
	/// Returns 0 for a source that has never played, since TryGetValue leaves count at its default.
	/// </summary>
	private int GetBGMPlayCount(AudioSource audio) {
		int count;
		_bgmPlayCount.TryGetValue(audio, out count);
		return count;
	}
	
	private void Awake() {
		
		// 初回起動時
		if(_instance == null) {
			_instance = this;
			// Only the first instance survives; a later duplicate destroys its own GameObject, so
			// it never replaces Instance.
			DontDestroyOnLoad(gameObject);
			currentBGM = string.Empty;
			// Set through the properties so the SE and voice sources pick up the volumes.
			// _currentBGMSource is still null at this point, so BGMVolume only stores its value.
			BGMVolume = 0.6f;
			SEVolume = 0.8f;
			VoiceVolume = 1.0f;
			_currentBGMSource = _bgmSource1;
			_bgmList = new Dictionary<string, AudioClip>();
			_seList = new Dictionary<string, AudioClip>();
			_voiceList = new Dictionary<string, AudioClip>();
		}
		else
		{	Destroy(gameObject);	}
	}
	
	// BGM関連.
	public void SetBGM(string name, AudioClip audioClip) {
		// The first registration wins: an existing name or a null clip is ignored, unlike SetSE
		// and SetVoice, which overwrite.
		if(!_bgmList.ContainsKey(name) && audioClip != null) {	_bgmList[name] = audioClip;	}
	}
	
	public void UnloadBGM(string name) {
		if(_bgmList.ContainsKey(name))	_bgmList.Remove(name);
	}
	
	public bool ExistBGM(string name) {
		
		return _bgmList.ContainsKey(name);
	}
	
	/// <summary>
	/// True stops the current source. False plays it again, starting the clip from its beginning.
	/// </summary>
	public void WaitBGM(bool value) {
		
		if(value) _currentBGMSource.Stop();
		else _currentBGMSource.Play();
	}
	
	public Coroutine TweenBGMVolume(float to, float duration) {
		
		// Returns null and starts nothing when the volume already equals the target. Otherwise the
		// caller can yield on the returned Coroutine.
		if(_bgmVolume == to) return null;
		return StartCoroutine(CoTweenBGMVolume(to, duration));
	}
	
	private IEnumerator CoTweenBGMVolume(float to, float duration) {
		// TweenVolume drives the source's volume. _bgmVolume mirrors it each frame, so fades use
		// the tweened level, and it is set to the exact target once the tween disables itself.
		TweenVolume tw = TweenVolume.Begin(_currentBGMSource.gameObject, duration, to);
		while(tw.enabled) {
			_bgmVolume = tw.volume;
			yield return 0;
		}
		_bgmVolume = to;
	}
	
	//-----------------------------------------------------
	public void PlayBGM(string name, bool isCrossFade = true, float duration = 3.0f) {
		
		// Asking for the BGM that is already current is ignored, so the track is not restarted.
		if(currentBGM == name) {
			Debug.LogWarning("CancelBGM:" + name);
			return;
		}
		
		// Stopping first switches _currentBGMSource, so the new clip goes on the other source.
		// Example: source1 plays A; PlayBGM(B) starts fading source1 out and plays B on source2.
		StopBGM(isCrossFade, duration);
		
		// An empty or unregistered name still stops the previous track and leaves currentBGM
		// empty.
		if(name != string.Empty && _bgmList.ContainsKey(name)) {
			currentBGM = name;
			Debug.Log("Play BGM:" + currentBGM);
			// Bumping this source's count makes any fade-out still running on it quit at its next
			// step, instead of silencing and stopping the new clip.
			_bgmPlayCount[_currentBGMSource] = GetBGMPlayCount(_currentBGMSource) + 1;
			_currentBGMSource.clip = _bgmList[name];
			// Starts silent so the fade-in ramps up from zero. Without cross-fade, the volume
			// jumps straight to _bgmVolume.
			_currentBGMSource.volume = 0.0f;
			_currentBGMSource.Play();
			
			if(isCrossFade) StartCoroutine(Fadein(duration, _currentBGMSource));
			else _currentBGMSource.volume = _bgmVolume;
		}
		else
		{	Debug.LogWarning("CancelBGM:" + name);	}
	}
	
	//-----------------------------------------------------
	public void StopBGM(bool isFade = true, float duration = 2.0f) {
		
		Debug.Log("Call Stop BGM" + currentBGM);
		
		// Does nothing when no BGM is recorded, so a redundant stop does not switch sources.
		if(currentBGM != string.Empty) {
			Debug.Log("Stop BGM:" + currentBGM);
			
			if(isFade) StartCoroutine(Fadeout(duration, _currentBGMSource));
			else _currentBGMSource.Stop();
			
			if(_currentBGMSource == _bgmSource1) _currentBGMSource = _bgmSource2;
			else _currentBGMSource = _bgmSource1;
			currentBGM = string.Empty;
		}
	}
	
	/// <summary>
	/// The volume rises linearly toward _bgmVolume as counted time approaches duration. Example:
	/// duration 3 and _bgmVolume 0.6 give 0.3 after 1.5 counted seconds.
	/// </summary>
	private IEnumerator Fadein(float duration, AudioSource audio, float tick = 0.02f) {
		if(audio != null) {
			audio.volume = 0.0f;
			float currentTime = 0.0f;
			while(duration > currentTime) {
				currentTime += Time.deltaTime;
				audio.volume = Mathf.Clamp01(_bgmVolume * Mathf.Clamp01(currentTime / duration));
				yield return new WaitForSeconds(tick);
			}
			audio.volume = _bgmVolume;
		}
		yield return 0;
	}
	
	private IEnumerator Fadeout(float duration, AudioSource audio, float tick = 0.02f) {
		if(audio != null) {
			// Records the source's play count at the start. A different count after a wait means
			// PlayBGM has reused the source, so the fade ends without touching the new clip.
			int playCount = GetBGMPlayCount(audio);
			float currentTime = 0.0f;
			while(duration > currentTime) {
				currentTime += Time.deltaTime;
				// Example: duration 2, _bgmVolume 0.6, 0.5 counted seconds: 0.6 * (1 - 0.25) =
				// 0.45.
				audio.volume = Mathf.Clamp01(_bgmVolume * (1.0f - Mathf.Clamp01(currentTime / duration)));
				yield return new WaitForSeconds(tick);
				if(GetBGMPlayCount(audio) != playCount) yield break;
			}
			audio.volume = 0.0f;
			audio.Stop();
		}
		yield return 0;
	}
	
	// SE関連.
	public void SetSE(string name, AudioClip audioClip) {
		// Overwrites any clip already stored under the name.
		_seList[name] = audioClip;
	}
	
	/// <summary>
	/// Uses the enum member's name as the key.
	/// </summary>
	public AudioClip GetSE(UISound sound) {
		return GetSE(sound.ToString());
	}
	
	public AudioClip GetSE(string name) {
		if(_seList.ContainsKey(name)) return _seList[name];
		return null;
	}
	
	public void UnloadSE(string name) {
		if(_seList.ContainsKey(name)) _seList.Remove(name);
	}
	
	public bool hasSE(string name) {
		return _seList != null ? _seList.ContainsKey(name) : false;
	}
	
	/// <summary>
	/// Also resets the time and clears the clip, so a later Play without a new clip has nothing to
	/// play.
	/// </summary>
	public void StopSE() {
		if(_seSource != null) {
			_seSource.Stop();
			_seSource.time = 0.0f;
			_seSource.clip = null;
		}
	}
	
	public void PlaySE(UISound sound, bool isSingularSe = false)
	{	PlaySE(sound.ToString(), isSingularSe);	}
	
	public void PlaySE(string name, bool isSingularSe = false) {
		if(_seSource == null || _seList == null) { Debug.Log("Audio Source or seList is Null"); return; }	// 関数がNullで終了しているならReturn.
		// While a name is in _singularSeExpireTime, every play of that name, singular or not, is
		// refused. Example: a singular 1.2-second clip played at t = 10 blocks that name until
		// Update removes it at t ≥ 11.2.
		if(_seSource != null && _seList.ContainsKey(name)) {
			// 単数で再生されていた音か判定
			if(_singularSeExpireTime.ContainsKey(name)) {
				// 有、再生しない
				Debug.Log("SE(" + name + ") is playing already.");
			}
			else {
				// 無、された音か判定
				if(isSingularSe) {
					// 有、単数再生登録
					_singularSeExpireTime.Add(name, Time.time + _seList[name].length);
				}
				// PlayOneShot lets overlapping SEs mix on the one source without replacing its
				// clip.
				_seSource.PlayOneShot(_seList[name]);
			}
		}
		else { Debug.Log("Audio Source (" + name + ") is Null"); }
	}
	
	/// <summary>
	/// Plays an unregistered clip directly, skipping the name lookup and the singular check.
	/// </summary>
	public void PlaySE(AudioClip audioClip) {
		if(_seSource != null && audioClip != null) { _seSource.PlayOneShot(audioClip);	}
		else { Debug.Log("Audio Clip is Null");	}
	}
	
	/// <summary>
	/// Unlike PlaySE, this assigns the clip and calls Play, so it replaces the previous PlayAudio
	/// clip, and StopSE can clear it.
	/// </summary>
	public void PlayAudio(AudioClip audioClip){
		if(_seSource != null && audioClip != null) { 
			_seSource.clip = audioClip; 
			_seSource.Play();
		}
		else { Debug.Log("Audio Clip is Null");	}
	}
	
	// Voice関連
	public void UnloadVoice() {
		
		_voiceList.Clear();
	}
	
	public void SetVoice(string name, AudioClip audioClip) {
		
		_voiceList[name] = audioClip;
	}
	
	public bool IsPlayingVoice(){
		return (_voiceSource != null) && _voiceSource.isPlaying;
	}
	
	public bool IsPlayingVoice(string name) {
		// Compares clip names only while the voice source is playing; a stopped source gives
		// false.
		return (_voiceSource != null) && _voiceSource.isPlaying ? _voiceSource.clip.name == name : false;
	}
	
	public bool IsPlayingVoice(AudioClip audioClip) {
		return (_voiceSource != null) && _voiceSource.isPlaying ? _voiceSource.clip == audioClip : false;
	}

	public void PlayVoice(string name, SoundHandler onSoundStart = null, SoundHandler onSoundEnd = null, object data = null) {
		
		if(_voiceSource == null || _voiceList == null) { 
			return;
		}
		// A name missing from the dictionary is loaded from an asset bundle. The name and
		// callbacks are packed into an object array that OnSoundLoadComplete unpacks in the same
		// order.
		if(_voiceList.ContainsKey(name)) {
			// Only one voice plays at a time. The current voice is stopped, and the start callback
			// fires right after Play.
			if(_voiceSource.isPlaying) _voiceSource.Stop();
			_voiceSource.clip = _voiceList[name];
			_voiceSource.Play();
			if(onSoundStart != null) onSoundStart(_voiceSource.clip, data);
			// The end callback also fires when another voice replaces this one or StopVoice stops
			// it, because the monitor only waits while a clip with this name is playing.
			if(onSoundEnd != null) StartCoroutine(CoMonitoringVoice(_voiceSource.clip, onSoundEnd, data));
		}
		else {
			// Assetbundleからロードする
			AssetBundleLoader.instance.LoadAsset(name, OnSoundLoadComplete, null, null, new object[] {name, onSoundStart, onSoundEnd, data}, true, true);
		}
	}
	
	public void StopVoice() {
		if(_voiceSource != null && IsPlayingVoice()) {
			_voiceSource.Stop();
		}
	}
	
	public void StopVoice(string name) {
		if(_voiceSource != null && IsPlayingVoice(name)) {
			_voiceSource.Stop();
		}
	}
	
	private IEnumerator CoMonitoringVoice(AudioClip clip, SoundHandler onSoundEnd, object data) {
		// Checks every 0.1 seconds. A null clip skips the wait and calls onSoundEnd at once.
		while(clip != null && IsPlayingVoice(clip.name)) {
			
			yield return new WaitForSeconds(0.1f);
		}
		onSoundEnd(clip, data);
	}
	
	private void OnSoundLoadComplete(Object assetBundle, object data) {
		// Unpacks the array built in PlayVoice: the name, the start callback, the end callback,
		// then the caller's data.
		object[] argArray = data as object[];
		string name = argArray[0] as string;
		SoundHandler onSoundStart = argArray[1] as SoundHandler;
		SoundHandler onSoundEnd = argArray[2] as SoundHandler;
		object	clipData = argArray[3];
		bool isSuccess = false;
		if(assetBundle != null) {
			AudioClip audioClip = assetBundle as AudioClip;
			if(audioClip != null) {
				isSuccess = true;
				_voiceList[name] = audioClip;
				// The clip is cached first, so this PlayVoice call takes the dictionary branch and
				// plays the clip rather than loading it again.
				PlayVoice(name, onSoundStart, onSoundEnd, clipData);
			}
		}
		// On failure, both callbacks still fire with a null clip, so a caller waiting for the end
		// still gets it.
		if(!isSuccess) {
			// 取得出来なかった時はコールバックだけを返す
			if(onSoundStart != null) onSoundStart(null, clipData);
			if(onSoundEnd != null) onSoundEnd(null, clipData);
		}
	}

	
	void Update () {
		// Returns at once when no singular SE is pending.
		if(_singularSeExpireTime.Count == 0) return;
		
		// SE再生完了を待って単数再生フラグを解除
		float currentTime = Time.time;
		// The keys are copied first, because removing from a Dictionary while enumerating it
		// throws.
		var keys = new List<string>(_singularSeExpireTime.Keys);
		foreach(var key in keys) {
			float expireTime = _singularSeExpireTime[key];
			if(expireTime <= currentTime) {
				_singularSeExpireTime.Remove(key);
			}
		}
	}
}

/*
 * Holds scenario-wide settings read from the definition and turns script strings into numbers,
 * vectors, colors, tween methods and stage positions. The constructor reads the time scale, stage
 * size, volume range, named colors and named speaking rates once. The Get methods then use these
 * values: times and speaking rates are multiplied by timeScale, and volumes are divided by the
 * range and scaled by the sound manager's BGM or SE volume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//////////////////////////////////////////////////////////////////////////
public class TDScenarioParam {
	private Vector2 _stageSizeScale;//ステージ最果てを１とし、配置座標に1000を指定すると最果てに配置される（１に対する割合）
	private float _volumeRange;
	private Dictionary<string, Color> _colorMap = new Dictionary<string, Color>();
	private Dictionary<string, float> _speakingRateMap = new Dictionary<string, float>();
	private float _bgmVolumeRatio = 1f;
	private float _seVolumeRatio = 1f;

	public TDScenarioDefinition scenarioDefinition{ get; private set; }
	public TDScenarioScript scenarioScript{ get; private set; }
	public float timeScale{ get; private set; }
	public TDScenarioPlayer scenarioPlayer{ get; private set; }
	
	public TDScenarioParam(TDScenarioPlayer scenarioPlayer, TDScenarioScript scenarioScript, TDScenarioDefinition scenarioDefinition) {
		_volumeRange = 1f;
		// Without a TDSoundManager instance both ratios stay 1.
		if(TDSoundManager.Instance != null) {
			_bgmVolumeRatio = TDSoundManager.Instance.BGMVolume;
		}
		if(TDSoundManager.Instance != null) {
			_seVolumeRatio = TDSoundManager.Instance.SEVolume;
		}

		this.scenarioPlayer = scenarioPlayer;
		this.scenarioDefinition = scenarioDefinition;
		timeScale = 1f;
		_stageSizeScale = new Vector2(1f, 1f);
		if(scenarioDefinition.setting != null && scenarioDefinition.setting.paramaters != null) {
			if(scenarioDefinition.setting.paramaters.time != null) {
				timeScale = GetValue(scenarioDefinition.setting.paramaters.time.scale, 1f);
			}

			if(scenarioDefinition.setting.paramaters.stage != null) {
				// Width and height default to 2, so the scale is 1 unless set; a width of "4"
				// gives 2, which halves numeric x positions in GetPosition.
				_stageSizeScale.x = GetValue(scenarioDefinition.setting.paramaters.stage.width, 2f) / 2;
				_stageSizeScale.y = GetValue(scenarioDefinition.setting.paramaters.stage.height, 2f) / 2;
			}

			if(scenarioDefinition.setting.paramaters.volume != null) {
				_volumeRange = GetValue(scenarioDefinition.setting.paramaters.volume.range, _volumeRange);
			}

			if(scenarioDefinition.setting.colors != null && scenarioDefinition.setting.colors.define != null) {
				foreach(var define in scenarioDefinition.setting.colors.define) {
					try {
						// Parsed as hex after removing "#": "#FF8000" gives r 1, g 128/255 and b
						// 0. A bad code logs an error and that name is left out of the map.
						int val = Int32.Parse(define.value.Replace("#", string.Empty), System.Globalization.NumberStyles.HexNumber);
						_colorMap[define.name] = new Color(
							((val & 0xff0000)>>16) / 255f,
							((val & 0x00ff00)>>8) / 255f,
							(val & 0x0000ff) / 255f);
					} catch(Exception e) {
						CommonDebug.LogError("カラーコードの変換に失敗:" + e.ToString());
					}
				}
			}

			if(scenarioDefinition.setting.speaking_rates != null && scenarioDefinition.setting.speaking_rates.define != null) {
				foreach(var define in scenarioDefinition.setting.speaking_rates.define) {
					float rate;
					// Entries whose value doesn't parse as a float are skipped.
					if(float.TryParse(define.value, out rate)) {
						_speakingRateMap[define.name] = rate;
					}
				}
			}
		}
	}

	/// <summary>
	/// A named rate takes priority over a numeric string, and either one is multiplied by
	/// timeScale. Null or unknown text gives 0.
	/// </summary>
	public float GetSpeakingRate(string value) {
		if(value == null) {
			return 0f;
		}
		float rate;
		if(_speakingRateMap.TryGetValue(value, out rate)) {
			return rate * timeScale;
		}
		if(float.TryParse(value, out rate)) {
			return rate * timeScale;
		}
		return 0f;
	}

	/// <summary>
	/// Null gives 0, not def. A number is divided by _volumeRange, so range "100" and value "50"
	/// give 0.5 before the BGM or SE ratio. Unparsable text gives def.
	/// </summary>
	float GetSoundVolume(string value, float def) {
		if(value == null) {
			return 0f;
		}

		float val;
		if(float.TryParse(value, out val)) {
			return val / _volumeRange;
		}
		return def;
	}
	public float GetSoundBGMVolume(string value, float def) {
		return GetSoundVolume(value, def) * _bgmVolumeRatio;
	}
	public float GetSoundSEVolume(string value, float def) {
		return GetSoundVolume(value, def) * _seVolumeRatio;
	}
	
	public UITweener.Method GetUITweenerMethod(string value) {
		switch(value) {
		case "bounce-in": return UITweener.Method.BounceIn;
		case "bounce-out": return UITweener.Method.BounceOut;
		case "ease-in": return UITweener.Method.EaseIn;
		case "ease-out": return UITweener.Method.EaseOut;
		case "ease-inout": return UITweener.Method.EaseInOut;
		default: return UITweener.Method.Linear;
		}
	}

	/// <summary>
	/// Missing or unparsable text gives 0 seconds; "2" with a time scale of 0.5 gives 1.
	/// </summary>
	public float GetTime(string value) {
		float vec = GetValue(value, 0f);
		return vec * timeScale;
	}

	/// <summary>
	/// Splits on commas and parses up to three parts; missing or bad parts keep def, so "1,2" gives
	/// (1, 2, def.z).
	/// </summary>
	public Vector3 GetValue(string value, Vector3 def) {
		if(value == null) {
			return def;
		}

		Vector3 vec = def;
		string[] vecEle = value.Split(',');
		if(0 < vecEle.Length) {
			vec.x = GetValue(vecEle[0], vec.x);
		}
		if(1 < vecEle.Length) {
			vec.y = GetValue(vecEle[1], vec.y);
		}
		if(2 < vecEle.Length) {
			vec.z = GetValue(vecEle[2], vec.z);
		}

		return vec;
	}
	public float GetValue(string value, float def) {
		if(value == null) {
			return def;
		}

		float val;
		// Uses the invariant culture, so "1.5" parses the same under any locale setting.
		if(float.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out val)) {
			return val;
		}
		return def;
	}
	public int GetValue(string value, int def) {
		if(value == null) {
			return def;
		}

		int val;
		if(int.TryParse(value, out val)) {
			return val;
		}
		return def;
	}
	/// <summary>
	/// Named colors from the definition are checked before hex parsing; a parse failure logs a
	/// warning and returns def.
	/// </summary>
	public Color GetValue(string value, Color def) {
		if(value == null) {
			return def;
		}

		Color c;
		if(_colorMap.TryGetValue(value, out c)) {
			return c;
		}
		try {
			int val = System.Int32.Parse(value.Replace("#", string.Empty), System.Globalization.NumberStyles.HexNumber);
			return new Color(
				((val & 0xff0000)>>16) / 255f,
				((val & 0x00ff00)>>8) / 255f,
				(val & 0x0000ff) / 255f);
		} catch(System.Exception ) {
			CommonDebug.LogWarning("色のパースに失敗:" + value);
		}
		return def;
	}

	//中央寄せを基準とした座標から、セリフウィンドウに基づく座標に変換
	public Vector3 GetPosition(string position, float width, float height, Vector3 def) {
		// Null gives the zero vector rather than def.
		if(position == null) {
			return new Vector3(0f, 0f, 0f);
		}

		Vector3 pos = def;
		float halfY = height/2f;
		var keys = position.Split(',');
		if(0 < keys.Length) {
			position = keys[0].Trim();
			switch(position) {
			case "center":		pos.x = 0; break;
			// Plain names keep the object inside the stage edge by half its size, "-end" puts its
			// center on the edge and "-out" puts it just outside; "left" gives stageLeft + width /
			// 2.
			case "left":		pos.x = scenarioPlayer.stageLeft + width/2f; break;
			case "right":		pos.x = scenarioPlayer.stageRight - width/2f; break;
			case "right-end":	pos.x = scenarioPlayer.stageRight; break;
			case "right-out":	pos.x = scenarioPlayer.stageRight + width/2f; break;
			case "left-end":	pos.x = scenarioPlayer.stageLeft; break;
			case "left-out":	pos.x = scenarioPlayer.stageLeft - width/2f; break;
			default:
				float x;
				// Numbers are relative to the stage center: with stage scale 1, "0.5" on a stage
				// 1280 wide gives 320.
				if(float.TryParse(position, out x)) {
					//ステージ中央を0とした、ステージ端を1とした割合にしてからステージ幅を乗じて補正
					pos.x = x / _stageSizeScale.x * scenarioPlayer.stageWidth /2;
				}
				break;
			}
		}
		if(1 < keys.Length) {
			position = keys[1].Trim();
			switch(position) {
			case "center":	pos.y = 0; break;
			case "top":		pos.y = scenarioPlayer.stageTop - height/2f; break;
			case "top-end":	pos.y = scenarioPlayer.stageTop; break;
			case "top-out":	pos.y = scenarioPlayer.stageTop + height/2f; break;
			case "bottom":	pos.y = scenarioPlayer.stageBottom + height/2f; break;
			case "bottom-end":	pos.y = scenarioPlayer.stageBottom; break;
			case "bottom-out":	pos.y = scenarioPlayer.stageBottom - height/2f; break;
			default:
				float y;
				if(float.TryParse(position, out y)) {
					//ステージ中央を0とした、ステージ端を1とした割合にしてからステージ幅を乗じて補正
					pos.y = y / _stageSizeScale.y * scenarioPlayer.stageHeight / 2;
				}
				break;
			}
		}
		if(2 < keys.Length) {
			position = keys[2].Trim();
			switch(position) {
			case "center":	pos.z = 0; break;
			// "back" gives +1 and "front" gives -1; numbers are negated the same way, so larger
			// values come forward.
			case "back":	pos.z = 1; break;
			case "front":	pos.z = -1; break;
			default:
				pos.z = -GetValue(position, 0f);
				break;
			}
		}

		return pos;
	}
	public Vector3 GetScale(string command) {
		float s;
		if(!float.TryParse(command, out s)) {
			s = 1;
		}
		// Y takes the absolute value, so a negative scale mirrors only horizontally; unparsable
		// text gives 1.
		return new Vector3(s, Mathf.Abs(s), 1);
	}
}

/// <summary>
/// SelectAffiliationPanel.cs.
/// 派閥選択ダイアログ
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
// AffiliationInfo.cs
using System;

/**
 * @class AffiliationInfo
 * @brief 派閥情報クラス
 * @date 2012/4/27
 */
public class AffiliationInfo {
	public TDAffiliationCode code;
	public int no;
	public int pattern;
	public string detail;
	public bool selectable;
	/// <summary>
	/// Local position given to the outer rig object under the rotating characters root in
	/// LoadCharacters.
	/// </summary>
	public Vector3 position;
	public string actress;
	
	/// <summary>
	/// Target y rotation of the characters root at which this entry counts as facing front;
	/// LoadCharacters stores the character's read-back counter-rotation plus 15.5, truncated, and
	/// OnDetailShowFinished compares the root's rounded y against it.
	/// </summary>
	public float eulerAngle;
	
	public NaviCharacter navi;
	
	public AffiliationInfo(TDAffiliationCode code, int no, int pattern, string detail, Vector3 position, bool selectable, string actress) {
		this.code = code;
		this.no = no;
		this.pattern = pattern;
		this.detail = detail;
		this.position = position;
		this.selectable = selectable;
		this.actress = actress;
	}
	/// <summary>
	/// Builds the fixed entry for one of four codes; any other code falls through the switch and
	/// returns null. The no value becomes the character's characterNo.
	/// </summary>
	public static AffiliationInfo GetAffiliationInfo(TDAffiliationCode code, bool selectable=true) {
		AffiliationInfo info = null;
		switch (code) {
		case TDAffiliationCode.Ferarudo:
			info = new AffiliationInfo(TDAffiliationCode.Ferarudo, 1, 1, AffiliationInfo.GetAffiliation1String(), new Vector3(50, 30, 0), selectable, GetActress1String());
			break;
		case TDAffiliationCode.Randim:
			info = new AffiliationInfo(TDAffiliationCode.Randim, 2, 1, AffiliationInfo.GetAffiliation2String(), new Vector3(80, 0, 0), selectable, GetActress2String());
			break;
		case TDAffiliationCode.Gritennia:
			info = new AffiliationInfo(TDAffiliationCode.Gritennia, 10, 1, AffiliationInfo.GetAffiliation3String(), new Vector3(0, 64, 0), selectable, GetActress3String());
			break;
		case TDAffiliationCode.Murakumo:
			info = new AffiliationInfo(TDAffiliationCode.Murakumo, 14, 1, AffiliationInfo.GetAffiliation4String(), new Vector3(-120, 0, 0), selectable, GetActress4String());
			break;
		
		}
		return info;
	}
	public static string GetAffiliation1String() {
		string s = "西之王國－菲拉爾多的女王\n" +
				"繼承了已故前國王的意志\n" +
				"拼了命地守護著國家\n" +
				"個性溫柔和善\n" +
				"但基於身為女王的立場\n" +
				"所以平常都努力表現出穩重的態度";
		return s;
	}
	
	public static string GetAffiliation2String() {
		string s = "東之王國－蘭迪姆的王女\n" +
				"有著聰明且思路清晰的頭腦\n" +
				"其住所非常保密不為人所知\n" +
				"個性害羞且笨拙\n" +
				"對剛認識的人表現冷淡\n" +
				"但相反的對熟識的人即會表現出\n" +
				"她天真單純的一面";
		return s;
	}
	
	public static string GetAffiliation3String() {
		string s = "海外的帝國－古利德利亞的皇女\n" +
				"帶著著成為世界霸者的野心\n" +
				"來到了阿巴尼亞\n" +
				"個性坦率且不拘泥於君臣關係\n" +
				"在國民以及部下心中\n" +
				"擁有非常高的人氣";
		return s;
	}
	
	public static string GetAffiliation4String() {
		string s = "東方的小國－叢雲皇國的皇女\n" +
				"與古利德利亞帝國為敵對狀態\n" +
				"一路追趕著皇女艾利絲\n" +
				"而來到了阿巴尼亞大陸\n" +
				"有著超齡的成熟與堅定信念\n" +
				"且隱藏著一顆正義的心\n" +
				"但仍時常表現出孩子般任性言行";
		return s;
	}
	
	public static string GetActress1String() {
		string s = "CV；內田真礼";
		return s;
	}
	public static string GetActress2String() {
		string s = "CV；釘宮理恵";
		return s;
	}
	public static string GetActress3String() {
		string s = "CV；田村ゆかり";
		return s;
	}
	public static string GetActress4String() {
		string s = "CV；野水伊織";
		return s;
	}
}

/**
 * @class SelectAffiliationPanel
 * @brief 派閥選択クラス
 * @date 2012/4/27
 */
public class SelectAffiliationPanel : MonoBehaviour {
	private TDAffiliationCode _affiliation;
	public TDAffiliationCode affiliation {
		get { return this._affiliation; }
	}
	
	[SerializeField] private UIPanel _affilliationDetailPanel;
	[SerializeField] private UILabel _affiliationDetailName;
	[SerializeField] private AffiliationLabel _affiliationLeaderName;
	[SerializeField] private UILabel _affiliationDetailLabel;
	[SerializeField] private UILabel _affiliationActressName;
	[SerializeField] private GameObject _characterRootPrefab;
	[SerializeField] private GameObject _naviCharacter;
	[SerializeField] private List<NaviCharacter> _naviCharacters;
	[SerializeField] private GameObject _charactersRoot;
	[SerializeField] private GameObject _incentivePanel;
	[SerializeField] private UIButton _btnSelect;
	public UIButton btnSelect {
		get { return _btnSelect; }
	}
	[SerializeField] private UIButton _btnChangeL;
	[SerializeField] private UIButton _btnChangeR;
	[SerializeField] private UIButton _btnBack;
	public TDAffiliationCode incentiveAffiliation;
	
	/// <summary>
	/// isAnimation is true from ShowAffliation until OnDetailShowFinished settles; both it and
	/// isStopSwipe block swipes and change taps.
	/// </summary>
	public bool isLoadedCharacters = false;
	public bool isAnimation = false;
	public bool isStopSwipe = false;
	public AffiliationInfo info;
	public List<AffiliationInfo> list;
	private bool _forward = true;
	/// <summary>
	/// Coroutine that builds a rotating ring of characters from the list once, waits for their
	/// images, then shows the first entry's details. A null list or a second call ends at once.
	/// </summary>
	public IEnumerator LoadCharacters(List<AffiliationInfo> list) {
		if (list == null) {
			yield break;
		}
		if (this.isLoadedCharacters) {
			yield break;
		}
		this.list = list;
		isLoadedCharacters =  true;
		TDAffiliationCode defaultAffiliation = TDAffiliationCode.Ferarudo;
		int count = list.Count;
		int index = 0;
		foreach (AffiliationInfo info in list) {
			// Spreads entries evenly around the ring: with four entries the angles are 0, 90, 180
			// and 270.
			float angle = (360.0f / count) * index;

			// Each entry gets a rig: an outer object at info.position turned by angle, an inner
			// one 250 back along z so the character sits on a ring, and a turn-over object whose
			// RotationTurnOver negates the characters root's rotation every frame. For rotation
			// about y only, this and the character's -angle keep all characters facing one way as
			// the ring turns.
			GameObject rootParent = TDGameObjectUtility.CreateObjectFromPrefab(this._characterRootPrefab, this._charactersRoot.transform);
			rootParent.transform.localPosition = info.position;
			rootParent.transform.localEulerAngles = new Vector3(0, angle, 0);
			GameObject root = TDGameObjectUtility.CreateObjectFromPrefab(this._characterRootPrefab, rootParent.transform);
			root.transform.localPosition = new Vector3(0, 0, -250);
			GameObject turnOver = TDGameObjectUtility.CreateObjectFromPrefab(this._characterRootPrefab, root.transform);
			RotationTurnOver rto = turnOver.AddComponent<RotationTurnOver>();
			rto.parent = this._charactersRoot;
			GameObject o = TDGameObjectUtility.CreateObjectFromPrefab(this._naviCharacter, turnOver.transform);
			o.transform.localPosition = new Vector3(0, -500, 0);
			o.transform.localEulerAngles = new Vector3(0, -angle, 0);
			NaviCharacter navi = o.GetComponent<NaviCharacter>();
			navi.characterNo = info.no;
			navi.characterPattern = info.pattern;
			info.navi = navi;
			this._naviCharacters.Add(navi);
			++index;

			// Only Ferarudo starts fully opaque, matching the first entry shown at the end.
			if (info.code != defaultAffiliation) {
				navi.alpha = 0.5f;
			}
			info.eulerAngle = (int)(o.transform.localEulerAngles.y + 15.5f);
			rootParent.SetActiveRecursively(false);
			root.SetActiveRecursively(false);
			turnOver.SetActiveRecursively(false);
		}
		// Waits a frame at a time, in list order, until each character's image has loaded.
		foreach (NaviCharacter navi in this._naviCharacters) {
			while (navi.isLoadingImage) {
				yield return 0;
			}
			navi.gameObject.SetActiveRecursively(false);
		}
		// Called with a null tweener, so the first entry's details are filled in without playing a
		// voice.
		this._affiliation = TDAffiliationCode.Ferarudo;
		OnDetailShowFinished(null);
	}
	/// <summary>
	/// Turns the characters root by exactly one step of 360/count in the given direction, whatever
	/// affiliation is passed; the affiliation only decides alphas and the details shown afterwards.
	/// Buttons stay disabled and isAnimation true until OnDetailShowFinished completes, when the
	/// tween ends or, for zero duration, at once.
	/// </summary>
	public void ShowAffliation(TDAffiliationCode affiliation, bool forward = true, float duration = 0) {
		if (list == null) {
			return;
		}
		int count = list.Count;
		float angle = 360.0f / count;
		this.isAnimation = true;
		this.buttonEnabled = false;
		_forward = forward;
		_affiliation = affiliation;
		if (duration > 0) {
			TweenRotation tween = this._charactersRoot.GetComponent<TweenRotation>();
			tween.from = this._charactersRoot.transform.localEulerAngles;
			tween.to = this._charactersRoot.transform.localEulerAngles + new Vector3(0, forward ? angle : -angle, 0);
			tween.duration = duration;
			tween.Reset();
			tween.onFinished = OnDetailShowFinished;
			tween.Play(true);
			foreach (AffiliationInfo info in list) {
				if (info.code != affiliation) {
					// The distance is the difference of the enum values, not of list positions;
					// entries two codes away fade to 0.4 and other non-front entries to 0.7, while
					// the front one goes to full opacity.
					int dist = Mathf.Abs((int)(info.code - affiliation));
					if (dist == 2) {
						info.navi.TweenAlpha(duration, 0.4f);
					} else if (info.code != affiliation) {
						info.navi.TweenAlpha(duration, 0.7f);
					}
					info.navi.StopVoice();
					info.navi.HideBalloon(true);
				} else {
					info.navi.TweenAlpha(duration, 1.0f);
				}
			}
		} else {
			this._charactersRoot.transform.localEulerAngles += new Vector3(0, forward ? angle : -angle, 0);
			foreach (AffiliationInfo info in list) {
				if (info.code != affiliation) {
					int dist = Mathf.Abs((int)(info.code - affiliation));
					if (dist == 2) {
						info.navi.alpha = 0.4f;
					} else if (info.code != affiliation) {
						info.navi.alpha = 0.7f;
					}
					info.navi.StopVoice();
					info.navi.HideBalloon(true);
				} else {
					info.navi.alpha = 1.0f;
				}
			}
			OnDetailShowFinished(null);
		}
	}
	private void OnEnable() {
		FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
	}
	private void OnDisable() {
		FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
	}
	private void FingerGestures_OnFingerSwipe (int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
		if (direction == FingerGestures.SwipeDirection.Left) {
			OnSwipeLeft();
		} else if (direction == FingerGestures.SwipeDirection.Right) {
			OnSwipeRight();
		}
    }
	/// <summary>
	/// A left swipe maps to the right-change handler, which steps backward in the list and turns
	/// the ring forward.
	/// </summary>
	private void OnSwipeLeft() {
		if (this.isAnimation || this.isStopSwipe) {
			return;
		}
		OnTapChangeRightAffilliation();
	}
	private void OnSwipeRight() {
		if (this.isAnimation || this.isStopSwipe) {
			return;
		}
		OnTapChangeLeftAffilliation();
	}
	/// <summary>
	/// Moves to the next list entry and turns the ring backward over one second; with four entries
	/// and the front at index 3, the index becomes 4 and wraps to 0, and a front code missing from
	/// the list gives -1 + 1 = 0.
	/// </summary>
	private void OnTapChangeLeftAffilliation() {
		if (list == null) {
			return;
		}
		if (!_btnChangeL.isEnabled) {
			return;
		}
		if (this.isAnimation || this.isStopSwipe) {
			return;
		}
		int index = list.FindIndex((AffiliationInfo o) => {
			return o.code == _affiliation;
		}) +1;
		if (index >= list.Count) {
			index = 0;
		}
		ShowAffliation(list[index].code, false, 1);
	}

	private void OnTapChangeRightAffilliation() {
		if (list == null) {
			return;
		}
		if (!_btnChangeL.isEnabled) {
			return;
		}
		if (this.isAnimation || this.isStopSwipe) {
			return;
		}
		// Previous entry, wrapping from the first to the last: index 0 gives -1 and becomes Count
		// - 1; a missing code gives -2, also the last entry.
		int index = list.FindIndex((AffiliationInfo o) => {
			return o.code == _affiliation;
		}) -1;
		if (index < 0) {
			index = list.Count - 1;
		}
		ShowAffliation(list[index].code, true, 1);
	}
	/// <summary>
	/// Looks up the front entry and rounds the root's y to a whole degree; if that differs from the
	/// entry's eulerAngle, it steps once more at once in the same direction and returns,
	/// re-entering here until the angles match. Only then are buttons, details and the incentive
	/// panel updated.
	/// </summary>
	private void OnDetailShowFinished(UITweener tweener) {
		if (list == null) {
			return;
		}
		this.info = list.Find((AffiliationInfo o) => {
			return o.code == _affiliation;
		});
		float angle = (int)(this._charactersRoot.transform.localEulerAngles.y + 0.5f);
		if (angle != this.info.eulerAngle) {
Debug.Log("" + angle + "!=" + this.info.eulerAngle);
			ShowAffliation(_affiliation, _forward, 0);
			return;
		}
		this.buttonEnabled = true;
		
		if (this.info != null) {
			this._affiliationDetailLabel.text = this.info.detail;
			// A voice plays only after a timed tween, not on the first load or on an instant
			// correction step; which set plays depends on whether the user has an affiliation yet.
			if (tweener != null && tweener.duration > 0) {
				if (TDDataManager.instance.userData.affiliation == (int)TDAffiliationCode.None) {
					this.info.navi.isStepVoiceToTap = false;
					this.info.navi.PlayVoice(new int[] { 10001, 10002 }, true);
				} else {
					this.info.navi.isStepVoiceToTap = false;
					this.info.navi.PlayVoice(new int[] { 10101 }, true);
				}
			}
			// Overrides the select button that buttonEnabled just turned on, so an entry built
			// with selectable false cannot be chosen.
			this._btnSelect.isEnabled = this.info.selectable;
			this._affiliationDetailName.text = TDWording.GetAffiliationFull(_affiliation);
			this._affiliationLeaderName.text = TDWording.GetAffiliationLeader(_affiliation);
			this._affiliationActressName.text = TDWording.GetAffiliationActress(_affiliation);
			//インセンティブ
			_incentivePanel.gameObject.SetActiveRecursively(_affiliation == incentiveAffiliation);
		}
		this.isAnimation = false;
	}
	/// <summary>
	/// Write-only switch for all four buttons; the back button is optional and skipped when
	/// unassigned.
	/// </summary>
	public bool buttonEnabled {
		set {
			_btnSelect.isEnabled = value;
			_btnChangeL.isEnabled = value;
			_btnChangeR.isEnabled = value;
			if (_btnBack != null) {
				_btnBack.isEnabled = value;
			}
		}
	}
	
}

/*
 * Shows one skill's icon, name and description, splitting the description into up to three
 * one-line labels made at runtime. Assigning skill pops the panel open with a short scale tween
 * and marks it dirty, and the next Update rebuilds the labels. A tap shrinks the panel. When that
 * tween ends, the owning object is told to close it; if no owner is set, the nearest CardDetail
 * parent is used.
 */
using UnityEngine;

/// <summary>
/// スキル詳細表示用コンポーネント
/// アーティファクト・書の時にカード詳細読み込む
/// </summary>
public class CardSkillDetail : MonoBehaviour {
	public UILabel label;								// カード名表示用
	public SkillDetailIcon skillIcon;					// アイコン
	public UITable detailLabels;
	public GameObject icons;							// アイコン
	public GameObject labels;							// ラベル
	public TweenScale tween;					// 開閉演出用
	public GameObject owner;					// 自分を表示・非表示したオブジェクト
	public bool isNormalSkill; // 武将スキルかの判定
	
	public int detailLabelWidth = 360;
	public Vector2 detailLabelScale = new Vector2(32.0f, 32.0f);
	
	public Vector3 iconsPosition = new Vector3(-200.0f, 0.0f, -20.0f); // アイコンの座標
	public Vector3 labelsPosition = new Vector3(-225.0f, 0.0f, -20.0f);// ラベルの座標
	public Vector3 noIconLabelsPosition = new Vector3(-300.0f, 0.0f, -20.0f);// ラベルの座標
	
	/// <summary>
	/// Used to split the wrapped text at newlines.
	/// </summary>
	protected char[] _separators = new char[]{'\n'};
		
	private bool _isTaping = false;
	
	private bool _isDirty = false;
	private SkillMap _skill = null;
	
	/***************************
	 * パブリック関数
	 ***************************/
	
	//効果先読み or お気に入りタップ時に手動で開く
	public SkillMap skill
	{
		get { return _skill; }
		set {			
			//書から開く
			if(tween){
				// The close handler is detached so a pending close from a tap does not fire on the
				// opening tween; _isTaping is reset so a new tap is accepted.
				tween.onFinished -= OnFinished;
				tween.enabled = false;
				TDGameObjectUtility.SetAndPlayTween(tween, Vector3.zero, Vector3.one, 0.1f);
				tween.enabled = true;
				_isTaping = false;
			}
			// Assigning the same skill again replays the open tween but skips the label rebuild.
			if (_skill != value) {
				_isDirty = true;
			}
			_skill = value;
		}
	}


	// Update is called once per frame
	void Update () {
		// スキルアイコンの表示位置を調制する
		if(!skillIcon.hasIcon){
			// Runs every frame before the dirty check, so the layout follows hasIcon even when the
			// skill hasn't changed; without an icon, the labels move further left into its place.
			labels.transform.localPosition = noIconLabelsPosition;
		}
		else{
			icons.transform.localPosition = iconsPosition;
			labels.transform.localPosition = labelsPosition;
		}
		
		if (!_isDirty) {
			return;
		}
		_isDirty = false;
		if(_skill != null){
			
			skillIcon.skillId = _skill.skillId;
			label.text = _skill.skillName;
			
			if(detailLabels != null){
				// Earlier line labels are removed before new ones are made.
				foreach (Transform child in detailLabels.children){
					if (child.gameObject != null) {
						GameObject.Destroy(child.gameObject);
					}
				}
			
				// A throwaway label carries the font, scale and style; each line is cloned from
				// it, and it is destroyed at the end.
				GameObject probeLabelGO = new GameObject();
				UILabel probeLabel = probeLabelGO.AddComponent<UILabel>();
				probeLabel.transform.localScale = detailLabelScale;
				probeLabel.maxLineCount = 1;
				probeLabel.color = new Color(1,1,1,1);
				probeLabel.font = label.font;
				probeLabel.pivot = UIWidget.Pivot.Left;
				probeLabel.effectStyle = UILabel.Effect.Outline;
				
				// The wrap width is in font units: 360 / 32 = 11.25 with the defaults, and at most
				// 3 lines are kept.
				string[] separated = probeLabel.font.WrapText(skill.text, detailLabelWidth / detailLabelScale.x, 3).Split(_separators);
				int i = 0;
				foreach (string lineText in separated) {
					UILabel itemLabel = TDGameObjectUtility.CreateObjectFromPrefab(probeLabelGO, detailLabels.transform).GetComponent<UILabel>();
					itemLabel.gameObject.layer = detailLabels.gameObject.layer;
					itemLabel.text = lineText;
					itemLabel.name = i.ToString() + "_lbl";
					++i;
				}
				Vector3 newPosition = detailLabels.transform.localPosition;
				// Centres the block by line count: 3 lines give y = 13, 2 give 3, 1 gives -7.
				newPosition.y = 13.0f - 10.0f * (3 - i);
				detailLabels.transform.localPosition = newPosition;
				
				detailLabels.repositionNow = true;
				GameObject.Destroy(probeLabelGO);
			}
		}
	}
	
	
	/***************************
	 * Unity
	 ***************************/			
	void Awake() {
		
	}

	// Use this for initialization
	void Start () {

	}
	
	void OnEnable(){
		if(detailLabels != null){
			detailLabels.repositionNow = true;
		}
	}

	/***************************
	 * Event
	 ***************************/		
	//タップされたときに戻る
	void OnTap(){
		// Repeat taps are ignored until the skill setter resets _isTaping.
		if(_isTaping){return;}
		_isTaping = true;
		TDGameObjectUtility.SetAndPlayTween(tween, Vector3.one, Vector3.zero, 0.1f);
		tween.enabled = true;
		tween.onFinished += OnFinished;
	}
	
	
	//アニメーション終了
	void OnFinished(UITweener tween){
		// Detached first so the handler runs once per close.
		tween.onFinished -= OnFinished;
		if(owner == null){
			//詳細カード
			CardDetail cardDetail = NGUITools.FindInParents<CardDetail>(gameObject);
			if(cardDetail != null){
				owner = cardDetail.gameObject;
			}
		}
		if(owner != null){
			owner.SendMessage("OnCloseSkillDetail");
		}
		if(detailLabels != null){
			detailLabels.repositionNow = true;
		}
	}
}

/*
 * Base for area panels. It holds the shared widgets, plus the stage id and area info that the
 * creator assigns. On Start it shows the area name and an open or closed tint, and it passes taps
 * along with the info to root.
 */
using UnityEngine;

public class S103_AreaPanelBase : MonoBehaviour {

	[SerializeField] protected UISprite _background;
	[SerializeField] protected UILabel _areaNumber;

	[SerializeField] protected UISprite _connectDown; // 通過した碑石なら下に出す繋ぎのラインを非表示にする
	[SerializeField] protected bool _isTail;          // 繋ぎ設定
	public bool isNew = false;

	public bool isTail {
		get { return _isTail; }
		// Setting true hides the connector line below the panel, and false shows it. A value set
		// in the inspector does not touch the sprite until this property is assigned.
		set {
			_isTail = value;
			if (_connectDown != null) {
				_connectDown.enabled = !value;
			}
		}
	}

	public UIRoot root {
		get;
		set;
	}

	public ProtocolStruct.AreaInfo info {
		get;
		set;
	}

	public int stageId {
		get;
		set;
	}

	private void Awake() {
		root = null;
	}

	// Use this for initialization
	private void Start () {
		if (info != null) {
			AreaMap area = AreaMap.GetArea(stageId, info.areaId);
			StageMap stage = StageMap.GetStage(stageId);
			if (area != null) {
				_areaNumber.text = area.areaName;
			}
			// The background turns gray only when the area status is Close.
			_background.color = info.enabled != AreaMap.Status.Close ? Color.white : Color.gray;
		}
	}


	public void OnTapItem() {
		if(root != null) {
			root.SendMessage("OnTapItem", info);
		}
	}
}

/*
 * Displays one ranking entry. Assigning a ranker fills the rank, name, level, grade, battle-point
 * and win/loss labels, then reserves an asynchronous load of the leader card texture.
 * OnLoadComplete applies that texture only if it still matches the current ranker. Press and drag
 * events on the cell are forwarded to a ranking draggable panel, so dragging over a cell scrolls
 * the list. That panel is taken from the serialized panel in Awake or found among the parents in
 * Start.
 */
using UnityEngine;

public class S107_002_RankingCell : MonoBehaviour {
	[SerializeField] UILabel _label_Rank;
	[SerializeField] UILabel _label_Name;
	[SerializeField] UILabel _label_Level;
	[SerializeField] UILabel _label_Grade;
	[SerializeField] UILabel _label_BattlePoint;
	[SerializeField] UILabel _label_Record;
	[SerializeField] UITexture _texture_LeaderCard;
	[SerializeField] MultipleAssetLoader _loader;

	private ProtocolService.DominionRankingList.Ranker _rankerData;


	#region DraggablePanel
	#region ドラッグ回避コードがあるか確認する
	//下記コードをアタッチしたオブジェクトがドラック回避コードをアタッチしているかを確認する
	[HideInInspector][SerializeField] UIPanel panel;
	public S107_002_RankingDraggablePanel draggablePanel;

	void Awake()
	{
		// Finds the draggable component on the serialized panel, or adds one if it is missing,
		// then drops the panel reference so this runs only once.
		if (panel != null) //we're going to change this one to a new one
		{
		
			if (draggablePanel == null)
			{
				draggablePanel = panel.GetComponent<S107_002_RankingDraggablePanel>();

				if (draggablePanel == null)
				{
					draggablePanel = panel.gameObject.AddComponent<S107_002_RankingDraggablePanel>();
				}
			}

			panel = null;
		}
	}
	#endregion
	#endregion


	public ProtocolService.DominionRankingList.Ranker rankerData
	{
		get { return _rankerData;}
		set
		{
			// A null assignment is ignored, so the previous ranker and labels stay as they were.
			if(value != null)
			{
				SetRankerData(value);
			}
		}
	}


	/// <summary>
	/// 表示リセット
	/// </summary>
	public void ClearRankerData()
	{
		_label_Rank.text = "-位";
		_label_Name.text = "-";
		_label_Level.text = "-";
		_label_Grade.text = "-";
		_label_Record.text = "-勝-敗";
		_label_BattlePoint.text = "-";

		_texture_LeaderCard.enabled = false;
	}

	/// <summary>
	/// 表示情報設定
	/// </summary>
	/// <param name="value"></param>
	private void SetRankerData(ProtocolService.DominionRankingList.Ranker value)
	{
		_rankerData = value;

		_label_Rank.text = value.rank + "位";
		_label_Name.text = value.userInfo.nickname;
		_label_Level.text = value.userInfo.level.ToString();
		_label_BattlePoint.text = value.userInfo.battlePt.ToString();

		float scale;

		var splitGrade = TDWording.GetSplitGrade(value.userInfo.gradeId);

		_label_Grade.text = string.Join("\n", splitGrade);
		// Longer grades get smaller text: a grade split into 2 lines gives scale 28 - 4 = 24.
		scale = 28 - splitGrade.Length * 2;
		_label_Grade.transform.localScale = new Vector3(scale,scale,1);

		// A three-digit count shrinks the record text, e.g. 120 wins gives 24 instead of 32.
		if(_rankerData.winCnt < 100 && _rankerData.loseCnt < 100)
		{
			scale = 32;
		}
		else
		{
			scale = 24;
		}
		_label_Record.transform.localScale = new Vector3(scale,scale,1);


		_label_Record.text = string.Format("{0}勝{1}敗", _rankerData.winCnt, _rankerData.loseCnt);

		int cardId = value.userInfo.leaderCard.cardId;

		if(cardId > 0 )
		{
			_loader.LoadReserve(TDAssetName.GetCardTexture(cardId, Card.CardSize.M), typeof(Texture2D),  new MultipleAssetLoader.AssetHandlerArg(OnLoadComplete), cardId, MultipleAssetLoader.ReserveMode.None);
		}
		else
		{
			
			// Without a valid card id, the null asset makes OnLoadComplete hide the texture.
			OnLoadComplete(null, cardId);
		}
	}

	public void OnLoadComplete(UnityEngine.Object asset, object data)
	{
		int cardId = (int)data;

		// Results for a card id that no longer matches the current ranker are ignored.
		if(_rankerData != null && _rankerData.userInfo.leaderCard.cardId == cardId)
		{
			Texture2D tex = asset as Texture2D;

			if(tex != null)
			{
				_texture_LeaderCard.enabled = true;
				_texture_LeaderCard.mainTexture = tex; 
			}
			else
			{
				_texture_LeaderCard.enabled = false;
			}
		}
	}









	#region Drop_Down
	//アタッチしているオブジェクトに対して他のオブジェクトをドラックした時にスクロール処理を行わせるコード
	void Start()
	{
		if (draggablePanel == null)
		{
			// Used when Awake had no serialized panel to take the component from.
			draggablePanel = NGUITools.FindInParents<S107_002_RankingDraggablePanel>(gameObject);
		}
	}

	void OnPress(bool pressed)
	{
		// Input is forwarded only while the cell is enabled and active.
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
		{
			draggablePanel.Press(pressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null)
		{
			draggablePanel.Drag(delta);
		}
	}

	//フリックコードの為の予備
	UnityEngine.Vector2 _dir;
	bool _isDragging;
	#endregion

}

/*
 * Builds an NGUI widget tree from an XML string and keeps each widget's active state and the table
 * layout up to date. SetXml parses the text into a TDXMLRoot and runs CreateChild, which walks the
 * tree depth-first and makes one prefab instance per element under the matching parent transform.
 * The flags resetActiveNow and repositionNow are shared state: OnEnable and SetXml raise them, and
 * Update broadcasts ResetActive, repositions the child UITables and clears them. SetXml waits on
 * those flags, so Update has to keep running for it to finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 子要素を作成する時に親要素を参照するとき、この属性が必要
[ExecuteInEditMode]

public class TDXMLViewer : MonoBehaviour
{
	[SerializeField] private TDXMLViewerContainer	_containerPrefab	= null;
	[SerializeField] private TDXMLViewerTable		_tablePrefab		= null;
	[SerializeField] private TDXMLViewerLabel		_labelPrefab		= null;
	[SerializeField] private TDXMLViewerImage		_imagePrefab		= null;
	[SerializeField] private TDXMLViewerButton		_buttonPrefab		= null;
	[SerializeField] private TDXMLViewerButtonInput	_buttonInputPrefab	= null;
	[SerializeField] private TDXMLViewerButtonCopy	_buttonCopyPrefab = null;
	[SerializeField] private TDXMLViewerReward 		_rewardPrefab 		= null;
	/// <summary>
	/// Width forced onto the box collider each frame; zero or less means the fixed width 600 is
	/// used instead.
	/// </summary>
	[SerializeField] private int 					_colliderSize 		= 0;
	/// <summary>
	/// Hidden while SetXml builds; Start replaces the inspector value with the nearest UIPanel
	/// found upward from this object.
	/// </summary>
	[SerializeField] private UIPanel				parentPanel			= null;

	/// <summary>
	/// アクティブの状態を再設定する
	/// </summary>
	public bool resetActiveNow = false;
	
	/// <summary>
	/// 再配置する
	/// </summary>
	public bool repositionNow = false;
	
	/// <summary>
	/// 生成済み
	/// </summary>
	private bool isCreated = false;

	/// <summary>
	/// Start メソッド
	/// </summary>
	private void Start()
	{
		this.parentPanel = NGUITools.FindInParents<UIPanel>(this.gameObject);
	}
	
	/// <summary>
	/// Update メソッド
	/// </summary>
	private void Update()
	{
		// ExecuteInEditMode makes this run in the editor too, so the collider width below is
		// applied there as well.
		NGUITools.AddWidgetCollider(this.gameObject);
		BoxCollider boxCollider = this.collider as BoxCollider;
		if (boxCollider != null)
		{
			if (this._colliderSize > 0)
			{
				Vector3 size = boxCollider.size;
				size.x = this._colliderSize;
				boxCollider.size = size;
			}
			else
			{
				// UITableにInfinityが設定されている場合、
				// UIPanelの範囲が画面サイズ相当の大きさになってしまうので暫定対応としてこの値を入れる。
				Vector3 size = boxCollider.size;
				size.x = 600;
				boxCollider.size = size;
			}
		}
		
		// The flags are only consumed while the object is active; otherwise they stay raised and
		// SetXml keeps waiting.
		if (this.gameObject.active)
		{
			if (this.resetActiveNow)
			{
				this.SetActive();
				this.resetActiveNow = false;
			}
			if (this.repositionNow)
			{
				this.Reposition();
				this.repositionNow = false;
			}
		}
	}
	
	/// <summary>
	/// OnEnable メソッド
	/// </summary>
	private void OnEnable()
	{
		// 毎回再設定が必要
		this.resetActiveNow = true;
		// Raised on every enable so that children created earlier get their active state and
		// layout applied again.
		this.repositionNow = true;
	}

	public void SetActive()
	{
		// Every component on this object or its descendants that has a ResetActive method gets the
		// call; a missing receiver is not an error.
		this.gameObject.BroadcastMessage("ResetActive", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Reposition()
	{
		UITable[] ut = this.gameObject.GetComponentsInChildren<UITable>();
		foreach (var k in ut)
		{
			k.Reposition();
			// Besides repositioning now, the table's own flag asks it to reposition again on its
			// next update.
			k.repositionNow = true;
		}
	}
	
	/// <summary>
	/// サンプル
	/// </summary>
	public void CreateXml()
	{
		// Example tree: root holds table1, which holds table2 (label1, image1) and table3 (label2,
		// image2).
		TDXMLRoot root = new TDXMLRoot();
		
		TDXMLLabel label1 = new TDXMLLabel();
		label1.position = new Vector3(0f		, 0f		, 0f);
		label1.scale = new Vector3(32f, 32f, 1f);
		label1.text = "label1";
		label1.effect = UILabel.Effect.Outline;
		label1.name = "label1";
		
		TDXMLLabel label2 = new TDXMLLabel();
		label2.position = new Vector3(0f		, 0f		, 0f);
		label2.scale = new Vector3(32f, 32f, 1f);
		label2.text = "label2";
		label2.effect = UILabel.Effect.Shadow;
		label2.name = "label2";
		
		TDXMLImage image1 = new TDXMLImage();
		image1.position = new Vector3(0f, 0f, 0f);
		image1.scale = new Vector3(96f, 120f, 1f);
		image1.pivot = UIWidget.Pivot.TopLeft;
		image1.fileName = "Card_00019L";
		image1.name = "image1";
		
		TDXMLImage image2 = new TDXMLImage();
		image2.position = new Vector3(0f, 0f, 0f);
		image2.scale = new Vector3(96f, 120f, 1f);
		image2.pivot = UIWidget.Pivot.Center;
		image2.fileName = "Card_00242L";
		image2.name = "image2";
		
		TDXMLTable table1 = new TDXMLTable();
		TDXMLTable table2 = new TDXMLTable();
		TDXMLTable table3 = new TDXMLTable();
		table1.tables = new TDXMLTable[]{table2, table3};

		table2.labels = new TDXMLLabel[]{label1};
		table2.images = new TDXMLImage[]{image1};
		
		table3.labels = new TDXMLLabel[]{label2};
		table3.images = new TDXMLImage[]{image2};

		root.tables = new TDXMLTable[]{table1};
		
		// The built tree and a file name are handed to TDFileUtility; no widgets are created here.
		TDFileUtility.DeserializeXML<TDXMLRoot>(root, "RaidReward.xml");
	}

	/// <summary>
	/// XMLの文字列をセット
	/// </summary>
	public IEnumerator SetXml(string xml)
	{
		// 生成済みなら終了
		if (this.isCreated)
		{
			// Only the first call builds; later calls end at once, even while the first is still
			// running.
			yield break;
		}
		
		// ビューワー作成処理が既に行われているのであれば作成しない
		this.isCreated = true;
		
		// XMLの生成だけ行う場合を想定してpanelのみ無効化して描画をしないように
		if (this.parentPanel != null)
		{
			// Uses the panel found in Start, or the inspector value if Start has not run yet; it
			// is disabled so the half-built tree is not drawn.
			this.parentPanel.enabled = false;
		}

		// 文字列(文字列には string パラメータに指定するファイルが格納されています)を取得
		TDXMLRoot root = TDFileUtility.SerializeXML<TDXMLRoot>(xml);

		// Waits for the whole tree, including every image load, before going on.
		yield return this.StartCoroutine( this.CreateChild(root, this.transform) );

		// 文字列から内容を作成
		this.resetActiveNow = true;
		this.repositionNow = true;
		// Update clears both flags after broadcasting ResetActive and repositioning the tables.
		while (this.resetActiveNow || this.repositionNow)
		{
			yield return 0;
		}
		
		// Two more frames cover the one-frame delay in the buttons' CoResetActive, whose
		// Reposition runs after the flags are cleared.
		yield return 0;
		yield return 0;
		
		// XMLの生成だけ行う場合を想定してpanelのみ無効化して描画をしないように
		if (this.parentPanel != null)
		{
			this.parentPanel.enabled = true;
		}
	}

	/// <summary>
	/// 再起
	/// </summary>
	public IEnumerator CreateChild(TDXMLContainer root, Transform parent)
	{
		// Children are created by element type, not in document order: containers, tables,
		// buttons, input buttons, copy buttons, labels, images, then rewards.
		if (root.containers != null)
		{
			foreach (var container in root.containers)
			{
				TDXMLViewerContainer item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerContainer>(this._containerPrefab, parent);
				item.SetXML(container);
				item.viewer = this;
				item.gameObject.name = container.name;

				// The recursion is awaited, so a container's whole subtree exists before its next
				// sibling is created.
				yield return this.StartCoroutine( this.CreateChild(container, item.gameObject.transform) );
			}
		}

		if (root.tables != null)
		{
			foreach (var table in root.tables)
			{
				TDXMLViewerTable item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerTable>(this._tablePrefab, parent);
				item.SetXML(table);
				item.viewer = this;
				item.gameObject.name = table.name;
				
				yield return this.StartCoroutine( this.CreateChild(table, item.gameObject.transform) );
			}
		}
		
		if (root.buttons != null)
		{
			foreach (var button in root.buttons)
			{
				TDXMLViewerButton item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerButton>(this._buttonPrefab, parent);
				item.SetXML(button);
				item.viewer = this;
				item.gameObject.name = button.name;
				
				// Child elements of a button go under its content object, not under the button
				// itself.
				yield return this.StartCoroutine( this.CreateChild(button, item.content.transform) );
			}
		}
		
		// Skipped entirely when no prefab is assigned; elements nested inside these buttons are
		// never created.
		if (root.buttonsInput != null && this._buttonInputPrefab != null)
		{
			foreach (var buttonInput in root.buttonsInput)
			{
				TDXMLViewerButtonInput item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerButtonInput>(this._buttonInputPrefab, parent);
				item.SetXML(buttonInput);
				item.viewer = this;
				item.gameObject.name = buttonInput.name;
			}
		}
		
		if (root.buttonsCopy != null && this._buttonCopyPrefab != null)
		{
			foreach (var buttonCopy in root.buttonsCopy)
			{
				TDXMLViewerButtonCopy item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerButtonCopy>(this._buttonCopyPrefab, parent);
				item.SetXML(buttonCopy);
				item.viewer = this;
				item.gameObject.name = buttonCopy.name;
			}
		}
		
		if (root.labels != null)
		{
			foreach (var label in root.labels)
			{
				TDXMLViewerLabel item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerLabel>(this._labelPrefab, parent);
				item.SetXML(label);
				item.viewer = this;
				item.gameObject.name = label.name;
			}
		}
		
		if (root.images != null)
		{
			foreach (var image in root.images)
			{
				TDXMLViewerImage item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerImage>(this._imagePrefab, parent);
				item.SetXML(image);
				item.viewer = this;
				item.gameObject.name = image.name;

				// Images are created one at a time; the next one starts only after this one
				// reports loadComplete.
				while (item.loadComplete == false)
				{
					yield return 0;
				}
			}
		}

		if (root.rewards != null)
		{
			foreach(var reward in root.rewards)
			{
				TDXMLViewerReward item = TDGameObjectUtility.CreateObjectFromPrefab<TDXMLViewerReward>(this._rewardPrefab, parent);
				item.SetXML(reward);
				item.viewer = this;
				item.gameObject.name = reward.name;
				
			}
		}
	}
}

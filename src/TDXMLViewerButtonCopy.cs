/*
 * Shows a copy button built from a TDXMLButtonCopy. On tap it passes the stored serial code to
 * TDNativePlugin.ClipboardText and shows an alert. SetXML places and sizes the button, fits its
 * box collider to the pivot and puts the caption over the middle of the collider. ResetActive,
 * which TDXMLViewer broadcasts, passes the element's active flag to _ResetActive and asks the
 * viewer to reposition one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TDXMLViewerButtonCopy : TDXMLViewerContent
{
	private TDXMLButtonCopy xml = null;
	public UIButton button = null;

	//--------------------------------------------------------------------------
	private void Start()
	{
		// SetXML runs right after creation, before Start, so the prefab has to assign this field
		// already.
		if (this.button == null)
		{
			this.button = this.gameObject.GetComponent<UIButton>();
		}
	}
	
	/// <summary>
	/// XMLをセット
	/// </summary>
	/// <param name="xml"></param>
	public void SetXML(TDXMLButtonCopy xml)
	{
		this.xml = xml;
		
		this.button.gameObject.transform.localPosition	= xml.position;
		this.button.background.transform.localScale		= xml.scale;
		this.button.gameObject.transform.localEulerAngles = xml.rotate;
		
		this.button.background.pivot = xml.pivot;
		
		// Stays zero when there is no box collider, so the caption then sits at the local origin.
		Vector3 collidersPosition = Vector3.zero;
		BoxCollider buttonCollider = this.button.gameObject.collider as BoxCollider;
		if (buttonCollider != null)
		{
			buttonCollider.size = xml.scale;
			
			collidersPosition = buttonCollider.center;
			// Moves the collider centre from the pivot to the middle of the sprite; for TopLeft
			// and scale (200, 60, 1) the centre becomes (100, -30, -1).
			switch (xml.pivot)
			{
				case UIWidget.Pivot.TopLeft:
					collidersPosition.x = buttonCollider.size.x * 0.5f;
					collidersPosition.y = buttonCollider.size.y * -0.5f;
					break;
				
				case UIWidget.Pivot.Top:
					collidersPosition.x = 0f;									
					collidersPosition.y = buttonCollider.size.y * -0.5f;
					break;
				
				case UIWidget.Pivot.TopRight:
					collidersPosition.x = buttonCollider.size.x * -0.5f;		
					collidersPosition.y = buttonCollider.size.y * -0.5f;
					break;
				
				case UIWidget.Pivot.Left:
					collidersPosition.x = buttonCollider.size.x * 0.5f;		
					collidersPosition.y = 0f;		
					break;
				
				case UIWidget.Pivot.Center:
					collidersPosition.x = 0f;		
					collidersPosition.y = 0f;	
					break;
				
				case UIWidget.Pivot.Right:
					collidersPosition.x = buttonCollider.size.x * -0.5f;
					collidersPosition.y = 0f;		
					break;
				
				case UIWidget.Pivot.BottomLeft:
					collidersPosition.x = buttonCollider.size.x * 0.5f;		
					collidersPosition.y = buttonCollider.size.y * 0.5f;
					break;
				
				case UIWidget.Pivot.Bottom:
					collidersPosition.x = 0f;		
					collidersPosition.y = buttonCollider.size.y * 0.5f;
					break;
				
				case UIWidget.Pivot.BottomRight:
					collidersPosition.x = buttonCollider.size.x * -0.5f;
					collidersPosition.y = buttonCollider.size.y * 0.5f;
					break;
			}
			
			collidersPosition.z = -xml.scale.z;
			buttonCollider.center = collidersPosition;
		}
		
		TDGameObjectUtility.ChangeSpriteName(this.button.background, xml.imageName);
		this.button.label.text = xml.text;
		
		// The caption reuses the collider centre but at z -5; in the example above it lands at
		// (100, -30, -5).
		collidersPosition.z = -5f;
		this.button.label.transform.localPosition = collidersPosition;
	}

	//--------------------------------------------------------------------------
	public override void ResetActive()
	{
		// SetXML must have run first, since this reads the stored element.
		this._ResetActive(this.xml.active);

		this.viewer.StartCoroutine(CoResetActive());
	}
	
	private IEnumerator CoResetActive()
	{
		// Reposition runs one frame after the active-state change, not inside the broadcast.
		yield return 0;
		this.viewer.Reposition();
	}
	//--------------------------------------------------------------------------
	public void OnTapButton()
	{
		CommonDebug.Log("▽▼▽▼▽▼ コピー開始 ▽▼▽▼▽▼");
		string code = TDDataManager.instance.copySerialCode;
		CommonDebug.Log(string.Format("CoppyText:{0}", code));
		string version = SystemInfo.operatingSystem;
		// Takes the last space-separated word before the first dot; "Android OS 4.4.2 / API-19"
		// gives "Android OS 4" and then 4. int.Parse throws if that word is not a number.
		version = version.Split('.')[0];
		var tmp = version.Split(' ');
		version = tmp[tmp.Length - 1];
		int intVersion = int.Parse(version);
		
		//	AndroidProjectにコピーを依頼
		CommonDebug.Log(string.Format("--- Call AndroidProject:{0}:{1}" ,code , intVersion));
		// The parsed major version goes to the plugin as text, along with the code.
		TDNativePlugin.ClipboardText(code, intVersion.ToString());
		
		//	アラート表示
		TDSceneManager.instance.ShowAlertDialog(DialogStyle.AlertDialog, string.Empty, null,
		                                        "イベントコードをコピーしました。", "イベントコードコピー", false);
	}
	//--------------------------------------------------------------------------
}

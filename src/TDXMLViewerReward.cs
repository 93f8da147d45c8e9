/*
 * Shows a reward icon described by a TDXMLReward record. SetXML passes type, id and count to the
 * icon and applies the record's transform to this object. It also offsets the icon so the fixed 88
 * by 88 icon box lines up with the chosen pivot. ResetActive reloads the icon one frame after
 * activation and repositions the viewer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerReward : TDXMLViewerContent
{
	private TDXMLReward xml;

	public UIRewardIcons icon;
	static readonly int			icon_width = 88;
	static readonly int			icon_height = 88;

	void Start()
	{
		if(icon == null)
			icon = gameObject.GetComponent<UIRewardIcons>();
	}
	
	public void	SetXML(TDXMLReward xml)
	{
		this.xml = xml;
 
		icon.data = new TDRewardData( xml.type, xml.id, xml.count);

		transform.localPosition		= xml.position;  
		transform.localScale		= xml.scale;  
		transform.localEulerAngles	= xml.rotate;  

		Vector3 icon_position = Vector3.zero;

		// The icon is centred on its own transform, so half the box is added away from the pivot
		// edge; TopLeft gives (44, -44) and Bottom gives (0, 44).
		switch (xml.pivot)
		{
		case UIWidget.Pivot.TopLeft:
		{
			icon_position.x = icon_width * 0.50f;
			icon_position.y = icon_height * -0.50f;
		}
		break;
		case UIWidget.Pivot.Top:
		{
			icon_position.x = 0;
			icon_position.y = icon_height * -0.50f;
		}
		break;
		case UIWidget.Pivot.TopRight:
		{
			icon_position.x = icon_width * -0.50f;
			icon_position.y = icon_height * -0.50f;
		}
		break;
		case UIWidget.Pivot.Left:
		{
			icon_position.x = icon_width * 0.50f;
			icon_position.y = 0;
		}
		break;
		case UIWidget.Pivot.Center:
		{
			icon_position.x = 0;
			icon_position.y = 0;
		}
		break;
		case UIWidget.Pivot.Right:
		{
			icon_position.x = icon_width * -0.50f;
			icon_position.y = 0;
		}
		break;
		case UIWidget.Pivot.BottomLeft:
		{
			icon_position.x = icon_width * 0.50f;
			icon_position.y = icon_height * 0.50f;
		}
		break;
		case UIWidget.Pivot.Bottom:
		{
			icon_position.x = 0;
			icon_position.y = icon_height * 0.50f;
		}
		break;
		case UIWidget.Pivot.BottomRight:
		{
			icon_position.x = icon_width * -0.50f;
			icon_position.y = icon_height * 0.50f;
		}
		break;
		}

		// The offset is multiplied by the record's scale; with scale (2, 2, 1) TopLeft becomes
		// (88, -88), and z stays zero.
		icon_position.x *= xml.scale.x;
		icon_position.y *= xml.scale.y;
		icon_position.z *= xml.scale.z;

		icon.gameObject.transform.localPosition = icon_position;
	}

	public override void ResetActive()
	{
		_ResetActive(xml.active);

		if (gameObject.activeInHierarchy)
			StartCoroutine(CoResetActive());
		else
			viewer.Reposition();
	}

	IEnumerator CoResetActive()
	{
		yield return 0;
		icon.Reload();
		viewer.Reposition();
	}
}

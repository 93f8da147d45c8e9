/*
 * Lays out an NGUI button from a TDXMLButton record and makes it toggle the visibility of a
 * content object. SetXML places the button, sizes its background and BoxCollider, and shifts the
 * collider centre to match the pivot. ResetActive applies the record's active flag. One frame
 * later, the content is shown or hidden from defaultValue, and the viewer is repositioned after
 * each change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerButton : TDXMLViewerContent
{
	private TDXMLButton xml;
	public UIButton button;
	public GameObject content;

	public bool defaultValue = true;
	

	void Start()
	{
		if(button == null)
			button = gameObject.GetComponent<UIButton>();
	}

	public void	SetXML(TDXMLButton xml)
	{
		this.xml = xml;

		button.gameObject.transform.localPosition = xml.position;
		button.background.transform.localScale = xml.scale;
		button.gameObject.transform.localEulerAngles = xml.rotate;

		UISlicedSprite background = button.background;
		background.pivot = xml.pivot;

		Vector3 collider_center = Vector3.zero;

		BoxCollider collider = button.gameObject.collider as BoxCollider;
		if(collider != null)
		{
			collider.size = xml.scale;
			collider_center = collider.center;

			// The background grows away from its pivot, so the collider centre is offset by half
			// the size toward the opposite side; for TopLeft with size (200, 80) the centre
			// becomes (100, -40).
			switch (xml.pivot)
			{
			case UIWidget.Pivot.TopLeft:
			{
				collider_center.x = collider.size.x * 0.50f;
				collider_center.y = collider.size.y * -0.50f;
			}
			break;
			case UIWidget.Pivot.Top:
			{
				collider_center.x = 0;
				collider_center.y = collider.size.y * -0.50f;
			}
			break;
			case UIWidget.Pivot.TopRight:
			{
				collider_center.x = collider.size.x * -0.50f;
				collider_center.y = collider.size.y * -0.50f;
			}
			break;
			case UIWidget.Pivot.Left:
			{
				collider_center.x = collider.size.x * 0.50f;
				collider_center.y = 0;
			}
			break;
			case UIWidget.Pivot.Center:
			{
				collider_center.x = 0;
				collider_center.y = 0;
			}
			break;
			case UIWidget.Pivot.Right:
			{
				collider_center.x = collider.size.x * -0.50f;
				collider_center.y = 0;
			}
			break;
			case UIWidget.Pivot.BottomLeft:
			{
				collider_center.x = collider.size.x * 0.50f;
				collider_center.y = collider.size.y * 0.50f;
			}
			break;
			case UIWidget.Pivot.Bottom:
			{
				collider_center.x = 0;
				collider_center.y = collider.size.y * 0.50f;
			}
			break;
			case UIWidget.Pivot.BottomRight:
			{
				collider_center.x = collider.size.x * -0.50f;
				collider_center.y = collider.size.y * 0.50f;
			}
			break;
			}

			collider_center.z = -xml.scale.z;
			collider.center = collider_center;
		}

		TDGameObjectUtility.ChangeSpriteName(button.background, xml.imageName);
		
		button.label.text = xml.text;

		// The label reuses the pivot-adjusted centre so it sits at the middle of the background;
		// if there is no BoxCollider, the centre stays at zero.
		collider_center.z = -5.0f;
		button.label.transform.localPosition = collider_center;

		defaultValue = xml.defaultValue;
	}

	public override void ResetActive()	
	{
		_ResetActive(xml.active);
		// An inactive object cannot run coroutines, so the viewer is repositioned immediately
		// instead.
		if (gameObject.activeInHierarchy)
			StartCoroutine(CoResetActive());
		else
			viewer.Reposition();
	}

	IEnumerator CoResetActive()
	{
		yield return 0;
		content.gameObject.SetActiveRecursively(defaultValue);
		viewer.Reposition();
	}

	public void OnTapButton()
	{
		defaultValue = !defaultValue;
		content.gameObject.SetActiveRecursively(defaultValue);
		viewer.Reposition();
	}
}

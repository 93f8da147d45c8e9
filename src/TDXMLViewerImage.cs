/*
 * Loads an image named by a TDXMLImage record through the asset bundle loader. Once the asset
 * arrives, it is put on a UITexture with the record's transform and pivot.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerImage : TDXMLViewerContent
{
	private TDXMLImage xml;
	public bool loadComplete = false;
	public UITexture texture;

	void Start()
	{
		if(texture == null)
			texture = gameObject.GetComponentInChildren<UITexture>();
	}
	
	public void	SetXML(TDXMLImage xml)
	{
		this.xml = xml;

		AssetBundleLoader.instance.LoadAsset(xml.fileName, OnLoadTexture, null, null, xml.fileName);
	}

	protected virtual void	OnLoadTexture(UnityEngine.Object assetBundle, System.Object data = null)
	{
		if(assetBundle != null && texture != null)
		{
			Texture texture = assetBundle as Texture;
			if(texture != null)
			{
				this.texture.mainTexture = texture;
				this.texture.transform.localPosition = xml.position;
				this.texture.transform.localScale = xml.scale;
				this.texture.transform.localEulerAngles = xml.rotate;
				this.texture.pivot = xml.pivot;
			}
		}
		
		// loadComplete is set whether or not a Texture was applied, so it marks the end of the
		// load rather than its success.
		loadComplete = true;
	}

	public override void ResetActive()
	{
		_ResetActive(xml.active);
	}
}

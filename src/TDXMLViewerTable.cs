/*
 * Configures a UITable from a TDXMLTable record. It sets this transform and the table's columns,
 * direction, padding, sorting, inactive-child hiding and keep-within-panel option. The record is
 * kept so ResetActive can reapply its active flag.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerTable : TDXMLViewerContent
{
	private TDXMLTable xml;
	public UITable table;

	void Start()
	{
		if(table == null)
			table = gameObject.GetComponent<UITable>();
	}
	
	public void	SetXML(TDXMLTable xml)
	{
		this.xml = xml;
		

		transform.localPosition	= xml.position;
		transform.localScale	= xml.scale;
		transform.localEulerAngles = xml.rotate;

		table.columns		= xml.columns;
		table.direction		= xml.direction;
		table.padding		= xml.padding;
		table.sorted		= xml.sorted;
		table.hideInactive	= xml.hideInactive;
		table.keepWithinPanel = xml.keepWithinPanel;
	}

	public override void ResetActive()
	{
		_ResetActive(xml.active);
	}
}

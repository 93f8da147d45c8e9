/*
 * Base for viewer elements, holding the owning viewer; subclasses override ResetActive to set
 * activation recursively from their record.
 */
using UnityEngine;
using System.Xml.Serialization;
using Ionic.Zlib;

[ExecuteInEditMode]
public class TDXMLViewerContent : MonoBehaviour
{
	public TDXMLViewer viewer { get; set; }

	public virtual void ResetActive()			{}
	protected void _ResetActive(bool value)	{	gameObject.SetActiveRecursively(value);	} 
}

/*
 * An empty NGUI widget; the table container reads its y scale as the row height.
 */
using UnityEngine;

public class UIDummyWidget : UIWidget
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}

/*
 * Shows one feed entry as a single label line: the zero-padded month and day, then the title, for
 * example 04/09 Title.
 */
using UnityEngine;

public class S102_FeedListItem : MonoBehaviour 
{
	public UILabel label;
	public TDFeedData data;
	
	void Awake()
	{
	}
	
	public void SetData( TDFeedData fd )
	{
		data = fd;
		string text = string.Format("{0:D2}/{1:D2} {2}", fd.date.Month, fd.date.Day, fd.title );
		label.text = text;
	}
}

// Stand-in for UniWebView's UniWebViewHelper: the screen size as the web view measures it.
using UnityEngine;

public static class UniWebViewHelper
{
	public static int screenHeight
	{
		get { return Screen.height; }
	}
}

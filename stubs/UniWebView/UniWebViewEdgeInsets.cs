// Stand-in for UniWebView's UniWebViewEdgeInsets: the margins, in points, between the screen's edges and
// the web view.
public class UniWebViewEdgeInsets
{
	private int _top;
	private int _left;
	private int _bottom;
	private int _right;

	public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
	{
		_top = top;
		_left = left;
		_bottom = bottom;
		_right = right;
	}
}

/*
 * Makes a label act as a tappable link. Awake points the required UIButtonMessage at this object,
 * so a tap reaches OnTapTextLink, which opens targetUrl. Each frame Update compares the label text
 * with the last text it saw. When the text changes, it resizes the required BoxCollider to the
 * label's drawn size and stretches the underline sprite to the same width. An empty or missing
 * label hides the underline.
 */
using UnityEngine;

[RequireComponent( typeof( UnityEngine.BoxCollider ))]
[RequireComponent( typeof( UIButtonMessage ))]
[ExecuteInEditMode]
public class S102_LinkText : MonoBehaviour 
{
	[SerializeField] UILabel	_label;
	string	_prevText;

	[SerializeField] UISprite	_underBarSprite;
	public string targetUrl;

	public string labelText {
		get { return ( _label == null ) ? null : _label.text; }
		set { if ( _label != null )  _label.text = value; }
	}
	
	void Awake()
	{
		UIButtonMessage message = GetComponent< UIButtonMessage >();
		message.target = gameObject;
	}
	
	void Update()
	{
		if ( _label == null || _label.text == string.Empty ) {
			if ( _underBarSprite	!= null)
				_underBarSprite.gameObject.SetActiveRecursively( false );
			return;
		}
		if ( _label.text == _prevText )
			return;
		_prevText = _label.text;
		
		var box = GetComponent< BoxCollider >();
		var boxSize = box.size;
		var boxCenter = box.center;

		var labelPos = _label.transform.localPosition;
		var labelSize = new Vector2( _label.relativeSize.x * _label.transform.localScale.x, _label.relativeSize.y * _label.transform.localScale.y );
		boxSize.x = labelSize.x;
		boxSize.y = labelSize.y;
		// A center of minus half the width makes the box span from -width to 0 in local x; a
		// 200-wide label gives a center of -100.
		boxCenter.x = labelSize.x * -0.5f;
		box.size = boxSize;
		box.center = boxCenter;
		
		if ( _underBarSprite	!= null)
		{
			var padding = _underBarSprite.transform.localScale;
			padding.x = labelSize.x ;
			_underBarSprite.transform.localScale = padding;
			_underBarSprite.gameObject.SetActiveRecursively( true );
		}
	}

	void OnTapTextLink()
	{
		if ( targetUrl != string.Empty ) {
			Application.OpenURL( targetUrl );
		}
	}
}

/*
 * A slider that acts as a two-position toggle: on release it snaps to 0 or 1, and it mirrors its
 * value into a left fill and a right fill.
 */
using UnityEngine;

public class TDToggleSlider : UISlider {
	
	[SerializeField] UIFilledSprite _left;
	[SerializeField] UIFilledSprite _right;
	private float prevValue;

    public bool IsRight()
    {
        // True only when the value is exactly 1, which RoundSlider ensures after each release.
        return sliderValue == 1;
    }
	
	/** 初期化 */
	protected override void Start() {
        base.Start();
		
		prevValue = sliderValue;
	}
	
	/** sliderValueの代入 */
	protected override void _onValueChange() {
		if (_left != null) {
			// The two fills always add up to 1, so a value of 0.3 gives left 0.7 and right 0.3.
			_left.fillAmount = 1f - sliderValue;
		}
		if (_right != null) {
			_right.fillAmount = sliderValue;
		}

        base._onValueChange();		
	}
	
	protected override void OnPressThumb (GameObject go, bool pressed)
	{	
		if( pressed )
		{
			// Remembers the value at press time so RoundSlider can tell a tap from a drag.
			prevValue = sliderValue;
		}
		
        if (pressed)
            UpdateDrag();
		
		RoundSlider(pressed);
	}
	
	protected override void OnPress (bool pressed)
	{
		if( pressed )
		{
			prevValue = sliderValue;
		}
		
		base.OnPress (pressed);
		
		RoundSlider(pressed);
	}
	
	
	/** Press時にSliderの値を0or1に丸める */
	protected void RoundSlider(bool pressed) {
		float absMoved = Mathf.Abs(prevValue - sliderValue);
		// A release that moved the value by less than 0.1 counts as a tap and flips the toggle, so
		// prevValue 1 goes to 0. Otherwise the value rounds to the nearer end, so 0.6 becomes 1.
		if( !pressed && absMoved < 0.1 )
		{
			// サムをDragしないで移動を開始
			if( prevValue > 0 )
			{
				this.Set( 0 );
			}
			else
			{
				this.Set( 1 );
			}
		}
		else
		{
			if (sliderValue < 0.5f) {
				this.Set(0);
			} else {
				this.Set(1);
			}
		}
	}
		
}

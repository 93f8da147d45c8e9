using UnityEngine;

/// <summary>
/// Attaching this script to a widget and assigning an audio clip will make it so that clip
/// is played when the widget is pressed, or when the mouse hovers over it, or gets clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Sound")]
public class UIButtonSound : MonoBehaviour
{
	public UISound uiSound;
	
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
	}
	
	public Trigger trigger = Trigger.OnClick;
	public float pitch = 1f;

	public AudioClip audioClip
	{
		get {
			var manager = TDSoundManager.Instance;
			// With no sound manager present, the clip is null rather than an error.
			return (manager != null)  ? manager.GetSE(uiSound) : null;
		}
	}
	
	public float volume
	{
		get {
			var manager = TDSoundManager.Instance;
			return (manager != null)  ? manager.SEVolume : 0;
		}
	}
	
	void OnHover (bool isOver) { 
		// Unity messages still reach a disabled component, so each handler checks enabled itself.
		if (enabled)
		{
			// One hover message covers both entering and leaving; isOver decides which trigger
			// matches.
			if ( (isOver && trigger == Trigger.OnMouseOver) ||
			    (!isOver && trigger == Trigger.OnMouseOut) )
			{
				TDSoundManager.Instance.PlaySE( uiSound, false );
			}
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if ( (isPressed && trigger == Trigger.OnPress) ||
			    (!isPressed && trigger == Trigger.OnRelease) )
			{
				TDSoundManager.Instance.PlaySE( uiSound, false );
			}
		}
	}
	
	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			TDSoundManager.Instance.PlaySE( uiSound, false );
		}
	}
}

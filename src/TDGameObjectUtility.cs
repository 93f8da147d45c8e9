/*
 * Helper and extension methods for common Unity and NGUI object tasks: setting a layer on a whole
 * hierarchy, playing clips forward or in reverse, cloning prefabs under a new parent, swapping
 * sprites and restarting tweens. CoPlayAnimation calls share one static flag, so they run one
 * after another. Each call waits until the flag is clear, sets it once its clip starts, and waits
 * again until OnFinishAnimation clears it from the clip's finish callback.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ゲームオブジェクト共通処理パック
/// </summary>
public static class TDGameObjectUtility
{
	/// <summary>
	/// True while a clip started by CoPlayAnimation is playing; because it is static, every caller
	/// shares it.
	/// </summary>
	private static bool isPlayAnimation = false;
	#region レイヤー操作
	public static void SetLayerRecursively( this GameObject target, int layer )
	{
		// Sets the layer on this object and then recurses depth-first into each child, so every
		// descendant gets the same layer.
		target.layer = layer;
		
		int count = target.transform.GetChildCount();
		for( int i = 0; i <  count; ++i )
		{
			SetLayerRecursively(
				target.transform.GetChild(i).gameObject, layer );
		}
	}
	#endregion
	
	#region Animation
	public static ActiveAnimation PlayAnimation(
		Animation target, string clipName, bool forward = true,
		AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward,
		AnimationOrTween.DisableCondition disableDirection
			= AnimationOrTween.DisableCondition.DoNotDisable )
	{
		if( target != null )
		{
			// When forward is false, the direction is reversed by negating its integer value: in
			// NGUI's enum, Forward and Reverse are 1 and -1, and Toggle at 0 stays unchanged.
			int pd = - (int) playDirection;
			AnimationOrTween.Direction dir
				= forward ? playDirection
					: (AnimationOrTween.Direction) pd;
			var anim
				= ActiveAnimation.Play(
					target, clipName, dir,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					disableDirection );
			return anim;
		}
		// A null target plays nothing and returns null, so callers must check the result before
		// using it.
		return null;
	}
	
	public static IEnumerator CoPlayAnimation(
		Animation target, string clipName, bool forward = true,
		AnimationOrTween.Direction playDirection = AnimationOrTween.Direction.Forward,
		AnimationOrTween.DisableCondition disableDirection
			= AnimationOrTween.DisableCondition.DoNotDisable )
	{
		// Waits one frame at a time until any other CoPlayAnimation has finished, so clips do not
		// overlap.
		while( isPlayAnimation )
		{
			yield return 0;
		}
		
		if( target != null )
		{
			int pd = - (int) playDirection;
			AnimationOrTween.Direction dir
				= forward ? playDirection
					: (AnimationOrTween.Direction) pd;
			var anim
				= ActiveAnimation.Play(
					target, clipName, dir,
					AnimationOrTween.EnableCondition.EnableThenPlay,
					disableDirection );
			// The finish callback clears the shared flag, which is set just after Play, so the
			// wait below lasts until the clip ends. A null target skips playing, and the coroutine
			// ends at once.
			anim.onFinished
				= new ActiveAnimation.OnFinished( OnFinishAnimation );
			isPlayAnimation = true;
			while( isPlayAnimation )
			{
				yield return 0;
			}
		}
	}
	
	private static void OnFinishAnimation( ActiveAnimation anim )
	{
		// Removes itself from the animation and releases the flag, so the next waiting
		// CoPlayAnimation can start.
		anim.onFinished = null;
		isPlayAnimation = false;
	}
	#endregion
	
	#region ゲームオブジェクト生成
	public static GameObject CreateObjectFromPrefab( GameObject prefab, Transform parent )
	{
		GameObject obj = null;
		if( prefab != null )
		{
			// The clone starts at the prefab's world pose, then is reparented and given the
			// prefab's local position, rotation and scale, so it sits under parent as the prefab's
			// root sits in its own space. A null prefab returns null.
			obj = (GameObject)GameObject.Instantiate( prefab,
				prefab.transform.position, prefab.transform.rotation );
			obj.transform.parent = parent;
			obj.transform.localPosition = prefab.transform.localPosition;
			obj.transform.localRotation = prefab.transform.localRotation;
			obj.transform.localScale = prefab.transform.localScale;
		}
		return obj;
	}

	public static T CreateObjectFromPrefab<T>( T prefab, Transform parent )
		where T: Component
	{
		T component = null;
		if( prefab != null )
		{
			GameObject obj = null;
			obj = (GameObject)GameObject.Instantiate( prefab.gameObject,
			                                         prefab.transform.position, prefab.transform.rotation );
			obj.transform.parent = parent;
			obj.transform.localPosition = prefab.transform.localPosition;
			obj.transform.localRotation = prefab.transform.localRotation;
			obj.transform.localScale = prefab.transform.localScale;
			// Returns the T component on the clone's root object, which has the same type as the
			// prefab component.
			component = obj.GetComponent<T>();
		}
		return component;
	}
	#endregion
	
	#region Sprite操作
	public static void ChangeSpriteName( UISprite sprite, string newName )
	{
		if( sprite != null )
		{
			sprite.spriteName = newName;
			// MakePixelPerfect resizes the widget to the new sprite's native pixel size.
			sprite.MakePixelPerfect();
		}
	}
	#endregion
	
	#region Tween操作
	public static void SetAndPlayTween(
		TweenPosition tween,
		Vector3 from, Vector3 to, float duration )
	{
		tween.from = from;
		tween.to = to;
		// The delay is zeroed and the tween reset before playing forward, so it restarts from from
		// at once, even if it was mid-play or already finished.
		tween.delay = 0.0f;
		tween.duration = duration;
		tween.Reset();
		tween.Play(true);
	}
	public static void SetAndPlayTween(
		TweenPosition tween,
		Vector3 from, Vector3 to, float duration, UITweener.Method method )
	{
		// Sets the easing method and then uses the plain overload; the method stays set on the
		// tween for later plays.
		tween.method = method;
		SetAndPlayTween( tween, from, to, duration);
	}
	
	public static void SetAndPlayTween(
		TweenRotation tween,
		Vector3 from, Vector3 to, float duration )
	{
		tween.from = from;
		tween.to = to;
		tween.delay = 0.0f;
		tween.duration = duration;
		tween.Reset();
		tween.Play(true);
	}
	public static void SetAndPlayTween(
		TweenRotation tween,
		Vector3 from, Vector3 to, float duration, UITweener.Method method )
	{
		tween.method = method;
		SetAndPlayTween( tween, from, to, duration );
	}
	
	public static void SetAndPlayTween(
		TweenPositionX tween, float from, float to, float duration)
	{
		tween.from = from;
		tween.to = to;
		tween.delay = 0.0f;
		tween.duration = duration;
		tween.Reset();
		tween.Play(true);
	}
	
	public static void SetAndPlayTween(
		TweenPositionY tween, float from, float to, float duration)
	{
		tween.from = from;
		tween.to = to;
		tween.delay = 0.0f;
		tween.duration = duration;
		tween.Reset();
		tween.Play(true);
	}
	
	public static void SetAndPlayTween(
		TweenScale tween,
		Vector3 from, Vector3 to, float duration )
	{
		tween.from = from;
		tween.to = to;
		tween.delay = 0.0f;
		tween.duration = duration;
		tween.Reset();
		tween.Play(true);
	}
	#endregion
}

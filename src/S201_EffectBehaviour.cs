/*
 * Drives one effect object's lifetime from its Effect component. Start caches that component,
 * routes its bone animation's user triggers to the registered callback, starts the animation and
 * plays the mapped sound. Update counts time while the object is active and hands the object to
 * the effect manager's unsetEffect once the mapped time is exceeded or no map exists.
 */
using UnityEngine;


[AddComponentMenu("OlympusBattle/EffectBehaviour")]
public class S201_EffectBehaviour : MonoBehaviour
{
	public Effect effect{get;set;}
	public AnimeCallbackObject animationCallback;
	
	public void Play()
	{
		if(effect.boneAnimation != null)
		{
			effect.boneAnimation.Play();
		}
	}
	
	public void Stop()
	{
		if(effect.boneAnimation != null)
		{
			effect.boneAnimation.Stop();
		}
	}
	
	public bool isPlaying
	{
		get
		{
			if(effect.boneAnimation != null)
			{
				return effect.boneAnimation.isPlaying;
			}
			return false;
		}
	}
	
	public Vector3 animationEulerAngles
	{
		get
		{
			if(effect.boneAnimation != null)
			{
				return effect.boneAnimation.gameObject.transform.localEulerAngles;
			}
			return Vector3.zero;
		}
		set
		{
			if(effect.boneAnimation != null)
			{
				effect.boneAnimation.gameObject.transform.localEulerAngles = value;
			}
		}
	}
	
	public Vector2 gridPosition
	{
		get
		{
			return Grid.WorldPositionToGridLocale(this.gameObject.transform.position);
		}
	}
	
	public void OnUserTrigger(SmoothMoves.UserTriggerEvent e)
	{
		if ( animationCallback != null) {
			// Passes this behaviour and the registered parameter to the callback on every user
			// trigger event.
			animationCallback.function (this, animationCallback.param);
		}
	}
	
	public void RegisterUserTrigger(AnimeCallback callback, object param)
	{
		if (animationCallback != null)
		{
			Debug.LogWarning("すでにコールバックが登録されています。");
		}
		
		// Any earlier callback is replaced after the warning, so only the latest registration
		// fires.
		animationCallback = new AnimeCallbackObject(callback, param);
	}
	
	[SerializeField] float _viewTime = 0;
	[SerializeField] float _showTime = 0;
	
	void Start()
	{
		effect = this.gameObject.GetComponent<Effect>();
		if(effect != null)
		{
			if(effect.boneAnimation != null)
			{
				effect.boneAnimation.RegisterUserTriggerDelegate(OnUserTrigger);
				effect.boneAnimation.Play();
			}
			
			TDSoundManager.Instance.PlaySE(effect.effectMap.seName, false);
		}
		_viewTime = 0;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(effect != null)
		{
			if(this.gameObject.active)	// Inactive だったら止まる
			{
				_viewTime += Time.deltaTime;
			}

			bool isDestroy = false;
			if(effect.effectMap != null)
			{
				// The map time is in milliseconds, so 1500 becomes 1.5 s. Unsetting happens on the
				// first frame whose accumulated time is strictly greater.
				_showTime = effect.effectMap.time / 1000.0f;
				if(_showTime < _viewTime)
				{
					isDestroy = true;
				}
			}
			else
			{
				isDestroy = true;
			}
			if(isDestroy)
			{
				TDEffectManager.instance.unsetEffect(this.gameObject);
			}
		}
	}
}

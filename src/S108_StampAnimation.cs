/*
 * Waits for the stamp bone animation to stop, then plays the stamp sound, destroys its own object
 * and sends OnEndStampAnimation to the object found by name at Start. Invoke with a zero delay
 * schedules Remove, and the IsInvoking and _isPlaying checks keep it from being scheduled or run
 * twice.
 */
using System;
using UnityEngine;
using SmoothMoves;

public class S108_StampAnimation : MonoBehaviour
{
	[SerializeField]
	private BoneAnimation _animation;

	private bool _isPlaying = true;
	
	public UnityEngine.GameObject animationEventReceiver { get; set; }

	private void Start()
	{
		animationEventReceiver = GameObject.Find("UIRoot_S108_LoginBonus");
	}

	private void Update()
	{
		// 再生終了時の処理
		if (_animation != null && _isPlaying && _animation.isPlaying == false)
		{
			if (base.IsInvoking("Remove") == false)
				base.Invoke("Remove", 0);
		}
	}

	private void Remove()
	{
		_isPlaying = false;

		TDSoundManager.Instance.PlaySE(TDSoundManager.SE_Stamp);
		
		this.gameObject.SetActiveRecursively(false);
		UnityEngine.Object.Destroy(this.gameObject);
		if (animationEventReceiver != null)
		{
			animationEventReceiver.SendMessage("OnEndStampAnimation");
		}
	}
}

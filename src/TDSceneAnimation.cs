/*
 * Plays configured Animation clips when the scene starts and when it is removed, and on a chosen
 * protocol while the scene is active. OnStartScene registers a listener for _protocolId by method
 * name, and OnRemoveScene removes it, so the two run as a pair.
 */
using UnityEngine;

/// <summary>
/// シーンが切り替わり時にAnimationを再生するスクリプト
/// </summary>
[RequireComponent (typeof(Animation))]
[AddComponentMenu("TD/Scene/TDSceneAnimation")]
public class TDSceneAnimation : MonoBehaviour
{
	/// <summary>
	/// シーン開始時のAnimation名
	/// </summary>
	[SerializeField] private string _animationNameOnStart;

	/// <summary>
	/// シーン終了時のAnimation名
	/// </summary>
	[SerializeField] private string _animationNameOnRemove;

	/// <summary>
	/// シーン内容更新のプロトコルを受けたら、
	/// 実行するアニメーション名
	/// </summary>
	[SerializeField] private string _animationNameOnProtocol;

	/// <summary>
	/// シーン開始時のAnimation再生方向
	/// </summary>
	[SerializeField] private AnimationOrTween.Direction _animationDirectionOnStart = AnimationOrTween.Direction.Forward;
	
	/// <summary>
	/// シーン終了時のAnimation再生方向
	/// </summary>
	[SerializeField] private AnimationOrTween.Direction _animationDirectionOnRemove = AnimationOrTween.Direction.Forward;
	
	/// <summary>
	/// シーン内容更新のプロトコルを受けた時に実行する
	/// Animation再生方向
	/// </summary>
	[SerializeField] private AnimationOrTween.Direction _animationDirectionOnProtocol = AnimationOrTween.Direction.Forward;
	
	/// <summary>
	/// シーン内容更新のプロトコルを監視
	/// </summary>
	[SerializeField] private ProtocolId _protocolId;

	/// <summary>
	/// シーンが開始した時に実行する
	/// </summary>
	private void OnStartScene()
	{
		if (!string.IsNullOrEmpty(_animationNameOnStart))
		{
			// An empty name skips playback; the call passes the chosen direction and leaves the
			// object enabled after playing.
			TDGameObjectUtility.PlayAnimation(this.animation, _animationNameOnStart, true, _animationDirectionOnStart, AnimationOrTween.DisableCondition.DoNotDisable);
		}
		
		if (_protocolId != ProtocolId.Null && !string.IsNullOrEmpty(_animationNameOnProtocol))
		{
			// The listener is found through the string method name, so renaming
			// _TDSceneAnimation_OnReceiveProtocol breaks it. It is registered only when both a
			// protocol and a clip name are set.
			TDProtocolManager.AddProtocolListener(_protocolId, this.gameObject, "_TDSceneAnimation_OnReceiveProtocol", 0, false);
		}
	}
	
	/// <summary>
	/// プロトコルを受けた時に実行する
	/// </summary>
	private void _TDSceneAnimation_OnReceiveProtocol()
	{
		TDGameObjectUtility.PlayAnimation(this.animation, _animationNameOnProtocol, true, _animationDirectionOnProtocol, AnimationOrTween.DisableCondition.DoNotDisable);
	}

	/// <summary>
	/// シーンが終了した時に実行する
	/// </summary>
	private void OnRemoveScene()
	{
		if (!string.IsNullOrEmpty(_animationNameOnRemove))
		{
			TDGameObjectUtility.PlayAnimation(this.animation, _animationNameOnRemove, true, _animationDirectionOnRemove, AnimationOrTween.DisableCondition.DoNotDisable);
		}
		
		// Removal runs whenever a protocol is set, even if no listener was added because the clip
		// name was empty.
		if (_protocolId != ProtocolId.Null)
		{
			TDProtocolManager.RemoveProtocolListener(_protocolId, this.gameObject, "_TDSceneAnimation_OnReceiveProtocol");
		}
	}
}

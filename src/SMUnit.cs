/*
 * Adapts a SmoothMoves BoneAnimation to the BaseUnit interface. Playback calls pass straight to
 * the bone animation. Its user-trigger events are routed to callbacks that RegisterUserTrigger
 * stores per animation name, and to onTrigger.
 */
using System;
using System.Collections.Generic;

using SmoothMoves;

public class SMUnit : BaseUnit{

    private SmoothMoves.BoneAnimation _boneAnimation;

    public override BaseUnit.AssetType assetType { get { return BaseUnit.AssetType.SmoothMoves; } }
    public override UnityEngine.GameObject root
    {
        get
        {
            return boneAnimation.gameObject;
        }
    }

    public SmoothMoves.BoneAnimation boneAnimation 
	{
		get 
		{ 
			return _boneAnimation; 
		}
		set 
		{
			_boneAnimation = value;
			// Each non-null assignment registers OnUserTrigger, so triggers arrive only after this
			// setter has been used.
			if(this.boneAnimation != null)
			{
				boneAnimation.RegisterUserTriggerDelegate(OnUserTrigger);
			}
		}
	}
	
	/// <summary>
	/// loop is not passed on to BoneAnimation, here or in CrossFade and PlayQueued.
	/// </summary>
	public override void Play(string animation, int loop = 1) {
		boneAnimation.Play(animation);
	}
	public override void CrossFade(string animation, int loop = 1) {	
		boneAnimation.CrossFade(animation);
	}

	public override void Stop(){
		boneAnimation.Stop();
	}

	

	public override void Stop(string animation) {
		boneAnimation.Stop(animation);
	}
	
	public override bool IsPlaying (string animation) {
		return boneAnimation.IsPlaying(animation);
	}

	public override bool isPlaying {
		get {
			return boneAnimation.isPlaying;
		}
	}
	
	/// <summary>
	/// Cancelling stops all bone animation.
	/// </summary>
	public override void CancelAnimation() {
		Stop();
	}

	public override bool hasAnimation(string name) {
		return boneAnimation.AnimationClipExists(name);
	}

	public override void PlayQueued(string name, int loop = 1)
	{
		boneAnimation.PlayQueued(name);
	}
	
	protected override void Start () {
		base.Start();
	}

    /// <summary>
    /// Runs every callback stored for the triggering animation, then drops them, so each
    /// registration fires once. onTrigger, if set, hears every trigger.
    /// </summary>
    public void OnUserTrigger(UserTriggerEvent e) {
		if(animationCallbacks.ContainsKey(e.animationName)) {
			
			foreach(AnimeCallbackObject acb in animationCallbacks[e.animationName]) {
				
				acb.function(this, acb.param);				
			}
			animationCallbacks[e.animationName].RemoveRange(0, animationCallbacks[e.animationName].Count);
			animationCallbacks.Remove(e.animationName);
		}
		
		if(onTrigger != null)
		{
			onTrigger(e.boneAnimation.gameObject, e.animationName);
		}
	}
	
	/// <summary>
	/// Callbacks for one name accumulate in registration order until that animation next triggers.
	/// </summary>
	public override void RegisterUserTrigger(String animationName, AnimeCallback callback, object param){
		if(!animationCallbacks.ContainsKey(animationName))
			animationCallbacks.Add(animationName, new List<AnimeCallbackObject>());
		
		animationCallbacks[animationName].Add(new AnimeCallbackObject(callback, param));
	}

	public override UnityEngine.Color meshColor {
		get{
			return boneAnimation.mMeshColor;
		}
		set{
			boneAnimation.SetMeshColor(value);
		}
	}
}

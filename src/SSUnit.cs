/*
 * Adapts a SpriteStudio SsSprite to the BaseUnit interface. CrossFade swaps the sprite's animation
 * outright, looked up by unit id and motion name, and clears any queued motions. Update then
 * starts queued motions one at a time whenever playback stops. Callbacks from RegisterUserTrigger
 * fire when the sprite reports its animation finished, or a frame after CrossFade switches away
 * from that motion, and are dropped after firing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SSUnit : BaseUnit {
    
   
    private Dictionary<string, float> triggerFrameList;
    protected List<AnimationQueue> playQueue = new List<AnimationQueue>(); 
    
    private SSUnitInfo _unitInfo;
    public SSUnitInfo unitInfo
    {
        get{return _unitInfo;}
        set{
            _unitInfo = value;
            triggerFrameList = new Dictionary<string, float>();
            triggerFrameList = value.GetTriggerFrameList();
        }
    }
    
    
    public override BaseUnit.AssetType assetType { get { return BaseUnit.AssetType.SpriteStudio; } }
    public string currentMotionName;    
    /// <summary>
    /// Holds names passed to CrossFade while onTrigger was set; each entry is removed when
    /// onTrigger fires for it, so a registration notifies once.
    /// </summary>
    private Dictionary<string, bool> onTriggerList = new Dictionary<string, bool>();	

	[SerializeField]
    private SsSprite _sprite;
    /// <summary>
    /// The colour is stored already halved, so the 0.5 grey default matches a white input.
    /// </summary>
    private Color _color = new Color(0.5f,0.5f,0.5f);   
    private List<Material> materials = new List<Material>();
	
    public override GameObject root
    {
        get
        {
            return sprite.gameObject;
        }
    }

	public override Color meshColor {
		get{
		    return _color;
		}
		set{
            
            // Nothing changes, not even the stored colour, unless isUpdateColor is set.
            if (isUpdateColor && (materials != null) )
			{
			    // Only RGB is halved, so (1, 1, 1, 1) becomes (0.5, 0.5, 0.5, 1), and the getter
			    // then returns this halved value.
			    var newColor = value * 0.5f;
                newColor.a = value.a;

                SsPart[] parts = sprite.GetParts();
                
                if(parts != null)
                {
                    
        	        foreach(SsPart part in parts)
        	        {
                        if( part != null && part.GetMaterial() != null )
                        {
            		        Material mat = part.IndividualizeMaterial(false);
                            mat.color =  newColor;
            		        part.ChangeMaterial(mat);
                        }
        		    }		  
        		}   
        		
        	 _color = newColor;
               	 
            }	
            
        }
     }

    public SsSprite sprite
    {
        get {return _sprite;}
        set
        {
            _sprite = value;
            if(_sprite != null)
            {
                _sprite.UpdateCollider = true;
            }
        }
    }
    
    /// <summary>
    /// Works like CrossFade but rewinds to StartFrame, so replaying the current motion restarts it.
    /// </summary>
    public override void Play(string animation, int loop = 1)
    {
        CrossFade(animation, loop);
        sprite.AnimFrame = sprite.StartFrame;
    }
    public override void CrossFade(string animation, int loop = 1)
    {	
		if(onTrigger != null && !onTriggerList.ContainsKey(animation)){
			onTriggerList.Add(animation, false);
		}
		
		// Callbacks still waiting on the motion being replaced are fired a frame later through
		// CoForceAnimeFinished.
		if(currentMotionName != animation) {
            StartCoroutine(CoForceAnimeFinished(currentMotionName));
        }
        
        // Clearing here drops every queued motion; Update works around this when it plays the
        // queue head.
        playQueue.Clear();
			
        // CrossFadeはサポートしていません
        var animeName = GetAnimeName(animation);
        SsAnimation ssAnime = SsAssetDatabase.Instance.GetAnime(animeName);
        
        sprite.Animation = ssAnime;        
        sprite.PlayCount = loop;
        sprite.AnimationFinished = OnAnimeFinished;
        currentMotionName = animation;   
        
        // Resetting Speed to 1 means a zero AnimationSpeed, which IsPlaying and isPlaying treat as
        // not playing, lasts only until the next motion starts.
        sprite.Speed = 1f;
        sprite.Play();
    }
    
    public override void Stop()
    {
        sprite.Pause();
    }
    
    public override void Stop(string animation)
    {
        // Pauses only if the named motion is the current one; other names are ignored.
        if(currentMotionName.CompareTo(animation) == 0)
        {    
            sprite.Pause();
        }
    }
    
    public override bool IsPlaying (string animation)
    {
        
		if(currentMotionName.CompareTo(animation) == 0 && sprite.Speed > 0f)
        {    
            return sprite.IsPlaying();
        }

        return false;
    }
    
    public override bool isPlaying
    {
        get
        {
            if(sprite.Speed > 0f){
                var result = sprite.IsPlaying();
            	return result;
            }

			return false;
        }
    }
    
    public override void CancelAnimation()
    {
        sprite.Pause();
    }
    
    public override bool hasAnimation(string name)
    {
        SsAnimation anime = SsAssetDatabase.Instance.GetAnime(GetAnimeName(name));
        return anime != null;
    }
    
    public override void PlayQueued(string name, int loop = 1)
    {
        playQueue.Add(new AnimationQueue(name, loop));
    }
    
    public string GetAnimeName(string name){
        return TDAssetName.GetAnimeName(unitId, name);
    }
    
    /// <summary>
    /// Starts the queue head once nothing plays. Entries behind the head stay queued.
    /// </summary>
    protected void Update(){
        
        if(!isPlaying){
            
            if(playQueue.Count > 0){
                
                var queueObj = playQueue[0];
                playQueue.RemoveAt(0);
                // Play clears playQueue through CrossFade, so the entries behind the head are
                // copied first and appended afterwards. With the queue [A, B, C], A plays and [B,
                // C] remain.
                var remainingQueue = new List<AnimationQueue>(playQueue);
                            
                Play(queueObj.name, queueObj.loop);
                playQueue.AddRange(remainingQueue);
                
                
            }
        }
    }
    
    /// <summary>
    /// Holds one pending motion and its play count for Update.
    /// </summary>
    public class AnimationQueue{
        public string name = string.Empty;
        public int loop = 1;
        
        public AnimationQueue(string name, int loop){
            this.name = name;
            this.loop = loop;
        }
    }	
	
	public float AnimationSpeed{
		set{
			sprite.Speed = value;
		}
		
		get{
			return sprite.Speed;
		}
	}
	
	public bool hFlip {
		get {
		    return sprite.hFlip;
 		}  
		set {
		    sprite.hFlip = value;  
		}  
	}

    /// <summary>
    /// The motion name is the second '_'-separated piece of the asset name, so a_b_c gives b; with
    /// no sprite or animation it stays empty.
    /// </summary>
    private void OnAnimeFinished(SsSprite sprite)
    {
        string rawAnimeName = string.Empty;

        if( (null != sprite)
        &&  (null != sprite.Animation) )
        { 
            string[] splitAnimeNames = sprite.Animation.name.Split('_');
            rawAnimeName = splitAnimeNames[1];
        }

        if (animationCallbacks != null
        &&  animationCallbacks.ContainsKey(rawAnimeName))
        {
    		foreach(AnimeCallbackObject acb in animationCallbacks[rawAnimeName]){
				
    				acb.function(this, acb.param);				
            }
    		animationCallbacks[rawAnimeName].RemoveRange(0, animationCallbacks[rawAnimeName].Count);
    		animationCallbacks.Remove(rawAnimeName);
    	} 
		
		if(onTrigger != null && onTriggerList.ContainsKey(rawAnimeName))
		{
			onTrigger(sprite.gameObject, rawAnimeName);
			onTriggerList.Remove(rawAnimeName);
		}
    }

    /// <summary>
    /// Waits one frame, then runs and drops the named motion's callbacks. It also fires onTrigger
    /// if that motion is still pending.
    /// </summary>
    private IEnumerator CoForceAnimeFinished(string motion)
    {
        yield return 0;
        
        if(animationCallbacks != null 
        && animationCallbacks.ContainsKey(motion))
        {
            foreach(AnimeCallbackObject acb in animationCallbacks[motion]){
				
				acb.function(this, acb.param);				
            }
            animationCallbacks[motion].RemoveRange(0, animationCallbacks[motion].Count);
            animationCallbacks.Remove(motion);
        }
		
		if(onTrigger != null && onTriggerList.ContainsKey(motion))
		{
			onTrigger(this.sprite.gameObject, motion);
			onTriggerList.Remove(motion);
		}
        yield return 0;
    }
    
    /// <summary>
    /// Keys are raw motion names, matching what OnAnimeFinished extracts and what CrossFade passes
    /// to CoForceAnimeFinished.
    /// </summary>
    public override void RegisterUserTrigger(String animationName, AnimeCallback callback, object param)
    {
        var animeKey =  animationName;
       
        if(!animationCallbacks.ContainsKey(animeKey)){
            animationCallbacks.Add(animeKey, new List<AnimeCallbackObject>());
        }
        
        animationCallbacks[animeKey].Add(new AnimeCallbackObject(callback, param));         
    }
}

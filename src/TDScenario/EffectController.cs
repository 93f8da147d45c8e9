/*
 * Queues visual effects per target, turns each into an NGUI tweener or an immediate transform or
 * colour change, and reports through onFinished once all work has drained. Effects queued with
 * AddEffect are grouped by effect type. Queues of different types run side by side, while the
 * effects within one type run one after another, each started from the finish callback of the
 * previous tweener. Tweeners passed to AddTweener instead all play at once when RunEffect starts.
 * CheckFinished treats the controller as done only when the parallel list, the per-type queues and
 * the running sequence tweeners are all empty, and StepEffect forces current and later tweeners to
 * zero delay and duration so the whole set completes at once.
 */
using UnityEngine;
using System.Collections;
using TDScenario;
using System.Collections.Generic;
using System;

namespace TDScenario
{
	public class EffectController
	{
		/// <summary>
		/// Pairs a queued effect with the GameObject it will change; one entry is made per
		/// AddEffect call, so the same effect can be queued more than once.
		/// </summary>
		class EffectStorage
		{
			public GameObject target;
			public TDScenarioElement.IEffect effect;
			public EffectStorage( GameObject target, TDScenarioElement.IEffect effect )
			{
                this.target = target;
                this.effect = effect;
			}
		}
		
		private delegate UITweener RegisterTweener();
        
        /// <summary>
        /// Pending effects keyed by type, each list in queue order; the head of a list stays in
        /// place while its tweener runs and is removed in the finish callback, and a type's key is
        /// removed once its list empties.
        /// </summary>
        Dictionary<TDScenarioElement.EffectType,List<EffectStorage>> _reserves = new Dictionary<TDScenarioElement.EffectType, List<EffectStorage>>();
        /// <summary>
        /// Tweeners added with AddTweener; they all start together in RunEffect and each removes
        /// itself from this list when it finishes.
        /// </summary>
        List<UITweener> _pararelles = new List<UITweener>();
        /// <summary>
        /// The tweener currently playing for each type queue; an entry leaves this list in the
        /// sequence finish callback before the next effect of that type starts.
        /// </summary>
        List<UITweener> _sequencies = new List<UITweener>();
		
		
		public delegate void OnFinished( EffectController controller );
		/// <summary>
		/// Called from CheckFinished whenever it finds no work left, which can happen inside
		/// RunEffect itself when no queued effect produces a tweener.
		/// </summary>
		public OnFinished onFinished = null;
		
		/// <summary>
		/// The actor supplies scenarioParam, which turns effect strings into times, scales,
		/// positions, values and easing methods, plus the width and height used when resolving
		/// positions.
		/// </summary>
		public EffectController( TDScenarioIActor actor, OnFinished onFinished )
		{
            this.actor = actor;
            this.onFinished = onFinished;
            this.isRunning = false;
            
		}
        
        TDScenarioIActor actor { get; set; }

        /// <summary>
        /// Set by RunEffect and cleared by CheckFinished; while true, further RunEffect calls
        /// return true without starting anything.
        /// </summary>
        public bool isRunning { get; private set; }
        
        /// <summary>
        /// Set by StepEffect and cleared by CheckFinished; while set, RunEffect(type, seq) zeroes
        /// the delay and duration of each newly started sequence tweener, so later effects in a
        /// queue also finish at once.
        /// </summary>
        bool _isStepping = false;
        
        
        /// <summary>
        /// These fields hold the last from or to string applied by the matching Affect method,
        /// shared across all targets. A timed tween of that kind is only built when the field is
        /// already non-null, so the first effect of a kind that has a to but no from is applied
        /// instantly instead of tweened.
        /// </summary>
        string _lastScale = null;
        string _lastPosition = null;
        string _lastAlpha = null;
        string _lastColor = null;

        /// <summary>
        /// Returns true if at least one effect was queued; a null sequence, or one holding only
        /// null entries, returns false. Every non-null effect is queued, not just the first.
        /// </summary>
        public bool AddEffect( GameObject target, IEnumerable<TDScenarioElement.IEffect> effects )
        {
            if ( effects != null )
            {
                bool result = false;
                foreach ( TDScenarioElement.IEffect effect in effects )
                {
                    if ( AddEffect( target, effect ) )
                    {
                        result = true;
                    }
                }
                return result;
            }
            return false;
        }   
        
        
        
        /// <summary>
        /// Appends the effect to the end of its type's queue, creating the queue on first use.
        /// Nothing starts here; queued effects run when RunEffect starts their type's chain or, for
        /// a type whose chain is running, when the chain reaches them.
        /// </summary>
        public bool AddEffect( GameObject target, TDScenarioElement.IEffect effect )
        {
            if ( effect == null )
            {
                return false;
            }

            List<EffectStorage> reserve;
            if ( !_reserves.TryGetValue( effect.effectType, out reserve ) )
            {
                reserve = new List<EffectStorage>();
                _reserves[ effect.effectType ] = reserve;
            }
            reserve.Add( new EffectStorage( target, effect ) );
            return true;
		}
        
        /// <summary>
        /// Makes the current effects finish at once: each parallel and running sequence tweener
        /// gets zero delay and duration and is replayed forward, and _isStepping keeps later
        /// sequence tweeners at zero too. Repeated calls return early until CheckFinished clears
        /// the flag.
        /// </summary>
        public void StepEffect()
        {
            if ( this._isStepping )
            {
                return;
            }
            
            this._isStepping = true;
            
            foreach ( UITweener tweener in _pararelles )
            {
                tweener.delay = 0;
                tweener.duration = 0;
                tweener.Play( true );
            }
            
            foreach ( UITweener tweener in _sequencies )
            {
                tweener.delay = 0;
                tweener.duration = 0;
                tweener.Play( true );
            }

        }
        

        
        /// <summary>
        /// Tweeners added here are not started until RunEffect, which attaches the parallel finish
        /// callback and plays them forward without a Reset.
        /// </summary>
        public void AddTweener( UITweener tweener )
        {
            _pararelles.Add( tweener );
        }
        

        
		/// <summary>
		/// Starts everything queued. Returns true if a run is already in progress or has just been
		/// started, and false if there was nothing to do, in which case CheckFinished has already
		/// invoked onFinished. With no parallel tweeners and no queued effect that yields a
		/// tweener, onFinished fires before this method returns.
		/// </summary>
		public bool RunEffect()
		{
            if ( isRunning )
            {
                return true;
            }
            
			if ( CheckFinished() )
			{
				return false;
			}
            
            isRunning = true;

            foreach ( UITweener tweener in _pararelles )
            {
                tweener.onFinished = OnFinishedParallesTweener;
                tweener.Play( true );
            }
            
            
            // The pairs are copied first because RunEffect(type, seq) removes a type from
            // _reserves when its queue drains, and changing the dictionary while enumerating it
            // would throw.
            List<KeyValuePair<TDScenarioElement.EffectType,List<EffectStorage>>> seqs
                = new List<KeyValuePair<TDScenarioElement.EffectType, List<EffectStorage>>>();
            foreach ( KeyValuePair<TDScenarioElement.EffectType,List<EffectStorage>> pair in _reserves )
            {
                seqs.Add( pair );
            }
            
            foreach ( KeyValuePair<TDScenarioElement.EffectType,List<EffectStorage>> pair in seqs )
            {
                // Each type starts its own chain here, so the head effects of all type queues
                // begin together.
                RunEffect( pair.Key, pair.Value );
            }
            
            return true;
		}


        /// <summary>
        /// Dispatches on effectType to the matching Affect method. A null return, also given for
        /// unlisted types, means the effect was applied on the spot or had nothing to do, and there
        /// is no tweener to wait for.
        /// </summary>
        UITweener RunEffect( EffectStorage storage )
        {
            switch ( storage.effect.effectType )
            {
            case TDScenarioElement.EffectType.Position:
                return AffectPosition( actor, storage.target, storage.effect as TDScenarioElement.Effect_Position );
            case TDScenarioElement.EffectType.Scale:
                return AffectScale( actor, storage.target, storage.effect as TDScenarioElement.Effect_Scale );
            case TDScenarioElement.EffectType.Shake:
                return AffectShake( actor, storage.target, storage.effect as TDScenarioElement.Effect_Shake );
            case TDScenarioElement.EffectType.Color:
                return AffectColor( actor, storage.target, storage.effect as TDScenarioElement.Effect_Color );
            case TDScenarioElement.EffectType.Alpha:
                return AffectAlpha( actor, storage.target, storage.effect as TDScenarioElement.Effect_Alpha );
		    default:
                return null;
            }
        }
        
        /// <summary>
        /// A tweener not in the parallel list only logs a warning, so a stray or repeated callback
        /// cannot remove anything twice; otherwise the tweener is removed and completion is
        /// checked.
        /// </summary>
        private void OnFinishedParallesTweener( UITweener tweener )
        {
            if ( ! _pararelles.Contains( tweener ) )
            {
                CommonDebug.LogWarning( "不正なエフェクト完了通知:" + tweener.ToString() );
                return;
            }
            _pararelles.Remove( tweener );

            CommonDebug.Log( "エフェクト完了:" + tweener.ToString() );
            CheckFinished();
        }

        /// <summary>
        /// Builds a finish callback bound to one effect type. When that type's tweener finishes, it
        /// leaves _sequencies, the finished effect is dropped from the head of the queue and the
        /// next one is started. If the tweener is not tracked or the type has no queue any more,
        /// only a warning is logged.
        /// </summary>
        private UITweener.OnFinished OnFinishedSequenceTweener( TDScenarioElement.EffectType type )
        {
            return new UITweener.OnFinished(
                delegate( UITweener tweener )
                {
                    List<EffectStorage> seq;
                    if ( _sequencies.Contains( tweener ) && _reserves.TryGetValue( type, out seq ) )
                    {
                        _sequencies.Remove( tweener );
                        seq.RemoveAt( 0 );
                        this.RunEffect( type, seq );
                    }
                    else
                    {
                        CommonDebug.LogWarning( "不正なエフェクト完了通知:" + tweener.ToString() );
                    }
                }
            );
        }
        
        
        /// <summary>
        /// Starts the next effect of one type. Head effects that produce no tweener are applied on
        /// the spot and removed, and the loop stops at the first one that returns a tweener, which
        /// stays at the head until its finish callback removes it. Example: a queue of [instant, 1
        /// s tween, instant] applies the first, starts the tween and returns; when the tween ends,
        /// the callback drops it and this method applies the third, empties the queue and removes
        /// the type.
        /// </summary>
        private void RunEffect( TDScenarioElement.EffectType type, List<EffectStorage> seq )
        {
            UITweener tween = null;
            while( seq.Count > 0 )
            {
                EffectStorage storage = seq[ 0 ];
                tween = RunEffect( storage );

                if ( tween != null )
                {
                    _sequencies.Add( tween );
                    if ( this._isStepping )
                    {
                        tween.delay = 0;
                        tween.duration = 0;
                    }
                    // Assigned on every start, so a tweener component that GetComponent hands back
                    // for a later effect reports to the type that started it last.
                    tween.onFinished = OnFinishedSequenceTweener( type );
                    break;
                }
                seq.RemoveAt( 0 );
            }
            
            if ( tween != null )
            {
                // Reset rewinds a reused component before it plays forward from its new from and
                // to values.
                tween.Reset();
                tween.Play( true );
            }
            
            // When a tweener was started the queue still holds its effect, so only a drained queue
            // removes its type and lets CheckFinished see the run as complete.
            if ( seq.Count == 0 )
            {
                _reserves.Remove( type );
                CheckFinished();
            }
        }

        
		/// <summary>
		/// Done only when no parallel tweener, no queued type and no running sequence tweener
		/// remains; then both flags are cleared and onFinished is called.
		/// </summary>
		private bool CheckFinished()
		{
			if ( _pararelles.Count == 0 &&
			     _reserves.Count == 0 &&
			     _sequencies.Count == 0 )
    	    {
                isRunning = false;
                this._isStepping = false;
                if ( onFinished != null )
                {
                    onFinished( this );
                }
                return true;
          	}
          	return false;
		}


        
        /// <summary>
        /// Always returns a tweener, so a shake is waited for in its queue even if its duration
        /// resolves to zero. A TweenShake already on the target is reused. power is read with
        /// float.Parse, which throws on text that is not a number.
        /// </summary>
        public TweenShake AffectShake( TDScenarioIActor actor, GameObject target, TDScenarioElement.Effect_Shake effect )
        {
            TweenShake tweenShake = target.GetComponent<TweenShake>();
            if ( tweenShake == null )
            {
                tweenShake = target.AddComponent<TweenShake>();
            }
            
            tweenShake.duration = actor.scenarioParam.GetTime( effect.duration );
            tweenShake.delay = actor.scenarioParam.GetTime( effect.delay );
            tweenShake.power = float.Parse( effect.power );

            return tweenShake;
        }   
        
        /// <summary>
        /// A given from is applied at once and recorded in _lastScale. With a to and a positive
        /// duration, and some scale already recorded, a TweenScale runs from the current scale
        /// (which already includes the from) to the parsed to. Otherwise the to scale is set
        /// immediately and null is returned. With no to, only the from is applied and null is
        /// returned.
        /// </summary>
        public TweenScale AffectScale( TDScenarioIActor actor, GameObject target, TDScenarioElement.Effect_Scale effect )
        {
            if ( effect.from != null )
            {
                _lastScale = effect.from;
                target.transform.localScale = actor.scenarioParam.GetScale( effect.from );
            }
            
            if ( effect.to != null )
            {
                float time = actor.scenarioParam.GetTime( effect.duration );
                // Example: the first scale effect this controller sees has a to, a duration of 1
                // and no from. _lastScale is still null, so the scale jumps straight to the
                // target, and a second such effect then tweens from that scale.
                if ( time > 0 && _lastScale != null )
                {
                    _lastScale = effect.to;
                    TweenScale tweenScale = target.GetComponent<TweenScale>();
                    if ( tweenScale == null )
                    {
                        tweenScale = target.AddComponent<TweenScale>();
                    }
                    
                    tweenScale.from = target.transform.localScale;
                    tweenScale.to = actor.scenarioParam.GetScale( effect.to );
                    tweenScale.delay = actor.scenarioParam.GetTime( effect.delay );
                    tweenScale.duration = time;
                    tweenScale.method = actor.scenarioParam.GetUITweenerMethod( effect.method );
                    return tweenScale;
                }
                else
                {
                    _lastScale = effect.to;
                    target.transform.localScale = actor.scenarioParam.GetScale( effect.to );
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Works on the target's UIWidget alpha when there is one, otherwise on the alpha of
        /// renderer.material.color. A from is applied at once. A timed to builds a TweenAlpha that
        /// starts at the current alpha, and an untimed to is set directly, following the same
        /// _lastAlpha rule as AffectScale.
        /// </summary>
        public TweenAlpha AffectAlpha( TDScenarioIActor actor, GameObject target, TDScenarioElement.Effect_Fade effect )
        {
            UIWidget uiWidget = target.GetComponent<UIWidget>();

            if ( effect.from != null )
            {
                _lastAlpha = effect.from;
                if ( uiWidget != null )
                {
                    uiWidget.alpha = actor.scenarioParam.GetValue(
                        effect.from,
                        uiWidget.alpha
                    );
                }
                else
                {
                    Color c = target.renderer.material.color;
                    c.a = actor.scenarioParam.GetValue(
                        effect.from,
                        c.a
                    );
                    target.renderer.material.color = c;
                }
            }

            if ( effect.to != null )
            {
                float time = actor.scenarioParam.GetTime( effect.duration );

                if ( time > 0 && _lastAlpha != null )
                {
                    _lastAlpha = effect.to;
                    TweenAlpha tweenAlpha = target.GetComponent<TweenAlpha>();
                    if ( tweenAlpha == null )
                    {
                        tweenAlpha = target.AddComponent<TweenAlpha>();
                    }
                    
                    tweenAlpha.from = uiWidget != null ? uiWidget.alpha : target.renderer.material.color.a;
                    // Resolved through GetValue, like from.
                    tweenAlpha.to = actor.scenarioParam.GetValue( effect.to, tweenAlpha.from );
                    tweenAlpha.delay = actor.scenarioParam.GetTime( effect.delay );
                    // Resolved again from the same duration string, so it equals time.
                    tweenAlpha.duration = actor.scenarioParam.GetTime( effect.duration );
                    tweenAlpha.method  = actor.scenarioParam.GetUITweenerMethod( effect.method );
                    return tweenAlpha;
                }
                else
                {
                    _lastAlpha = effect.to;
                    if ( uiWidget != null )
                    {
                        uiWidget.alpha = actor.scenarioParam.GetValue(
                            effect.to,
                            uiWidget.alpha
                        );
                    }
                    else
                    {
                        Color c = target.renderer.material.color;
                        c.a = actor.scenarioParam.GetValue(
                            effect.to,
                            c.a
                        );
                        target.renderer.material.color = c;
                    }
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Changes only RGB, because TweenColorRGB keeps the current alpha while interpolating.
        /// Colour strings are parsed from their start by NGUITools.ParseColor. A from and an
        /// untimed to are applied only to a UIWidget, so a target without one changes only through
        /// a timed tween, which starts from renderer.material.color.
        /// </summary>
        public TweenColor AffectColor( TDScenarioIActor actor, GameObject target, TDScenarioElement.Effect_Fade effect )
        {
            UIWidget uiWidget = target.GetComponent<UIWidget>();
            
            if ( effect.from != null )
            {
                _lastColor = effect.from;
                if ( uiWidget != null )
                {
                    uiWidget.color = NGUITools.ParseColor(
                        effect.from, 0
                    );
                }
            }

            if ( effect.to != null )
            {
                float time = actor.scenarioParam.GetTime( effect.duration );

                if ( time > 0 && _lastColor != null )
                {
                    _lastColor = effect.to;
                    TweenColorRGB tweenColor = target.GetComponent<TweenColorRGB>();
                    if ( tweenColor == null )
                    {
                        tweenColor = target.AddComponent<TweenColorRGB>();
                    }
                    
                    tweenColor.from = uiWidget != null ? uiWidget.color : target.renderer.material.color;
                    tweenColor.to = NGUITools.ParseColor( effect.to, 0 );
                    tweenColor.delay = actor.scenarioParam.GetTime( effect.delay );
                    tweenColor.duration = actor.scenarioParam.GetTime( effect.duration );
                    tweenColor.method  = actor.scenarioParam.GetUITweenerMethod( effect.method );
                    return tweenColor;
                }
                else
                {
                    _lastColor = effect.to;
                    if ( uiWidget != null )
                    {
                        uiWidget.color = NGUITools.ParseColor(
                            effect.to, 0
                        );
                    }

                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        
        
        
        /// <summary>
        /// from and to are resolved by scenarioParam.GetPosition from the actor's width and height
        /// and the current local position. As in AffectScale, a from is applied at once, and a
        /// timed to (with _lastPosition already set) tweens from the current position. Otherwise
        /// the to position is set directly and null is returned.
        /// </summary>
        public TweenPosition AffectPosition( TDScenarioIActor actor, GameObject target, TDScenarioElement.Effect_Position effect )
        {
            if ( effect.from != null )
            {
                _lastPosition = effect.from;
                target.transform.localPosition = actor.scenarioParam.GetPosition( 
                    effect.from,
                    actor.actorWidth,
                    actor.actorHeight,
                    target.transform.localPosition
                    );
            }
            
            if ( effect.to != null )
            {
                float time = actor.scenarioParam.GetTime( effect.duration ); 
                if ( time > 0 && _lastPosition != null )
                {
                    _lastPosition = effect.to;
                    TweenPosition tweenPosition = target.GetComponent<TweenPosition>();
                    if ( tweenPosition == null )
                    {
                        tweenPosition = target.AddComponent<TweenPosition>();
                    }
                    
                    // Read after any from has been applied, so the tween starts at the from
                    // position.
                    tweenPosition.from = target.transform.localPosition;
                    tweenPosition.to = actor.scenarioParam.GetPosition( 
                        effect.to,
                        actor.actorWidth,
                        actor.actorHeight,
                        tweenPosition.from
                    );

                    tweenPosition.delay = actor.scenarioParam.GetTime( effect.delay );
                    tweenPosition.duration = time;
                    tweenPosition.method = actor.scenarioParam.GetUITweenerMethod( effect.method );
                    return tweenPosition;
                }
                else
                {
                    _lastPosition = effect.to;
                    target.transform.localPosition = actor.scenarioParam.GetPosition( 
                        effect.to, 
                        actor.actorWidth,
                        actor.actorHeight,
                        target.transform.localPosition
                    );
                    return null;
                }
            }
            else
            {
                return null;
            }
        }
        
    }
}

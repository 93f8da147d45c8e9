/*
 * Base component for a unit game object. It holds the unit's animation root and its NGUI status
 * widgets, and keeps the health slider's active state matched to a stored flag. Its animation
 * playback members do nothing unless a subclass overrides them. Start creates the animation
 * callback table, applies the stored Euler angles to the animation root, and then reruns the
 * OnEnable reset, so the widgets are hidden again on first start and on each later re-enable.
 */
using System.Collections.Generic;
using UnityEngine;
using SmoothMoves;

/// <summary>
/// Pairs an animation callback with the argument to hand back to it; lists of these are kept per
/// key in animationCallbacks.
/// </summary>
public class AnimeCallbackObject
{
	public AnimeCallback function;
	public object param;
	
	public AnimeCallbackObject(AnimeCallback func , object param)
	{
		this.function = func;
		this.param = param;
	}
}
public abstract class BaseUnit : MonoBehaviour {
	// Animation Asset Type
	public enum AssetType
	{
		None,
		SmoothMoves,
		SpriteStudio
	}
	
	/// <summary>
	/// 状態異常の種類
	/// </summary>
	public enum StatusIndex
	{
		/// <summary>
		/// 攻撃UP
		/// </summary>
		AtkUp = 0,
		
		/// <summary>
		/// 攻撃DOWN
		/// </summary>
		AtkDown,
		
		/// <summary>
		/// スピードUP
		/// </summary>
		SpeedUp,
		
		/// <summary>
		/// スピードDOWN
		/// </summary>
		SpeedDown,
		
		/// <summary>
		/// 移動力UP
		/// </summary>
		MoveUp,
		
		/// <summary>
		/// 移動力DOWN
		/// </summary>
		MoveDown,
	}

	[SerializeField] private GameObject _animationRoot;
	/// <summary>
	/// Start copies this into the animation root's local rotation; the property setter only stores
	/// it, so changing it after Start does not rotate anything by itself.
	/// </summary>
	[SerializeField] private Vector3 _animationLocalEulerAngles;
	[SerializeField] private CommonTouch _touch;
	[SerializeField] private UISlider _slider;
	[SerializeField] private UISlider _abkBar;
	[SerializeField] private UISprite _skillReady;
	[SerializeField] private UISprite _leader;
	
	[SerializeField] private UISprite _guest;
	[SerializeField] private UITable _statusIcons;
	[SerializeField] private List<GameObject> _statusIcon;
	
	[SerializeField] private UISlicedSprite _lifeBarForeground;
	[SerializeField] private UISprite _attribute;
	
	[SerializeField] private GameObject _UIRoot;
	
	/// <summary>
	/// Starts true, so the first OnEnable shows the slider unless the flag was cleared beforehand.
	/// </summary>
	private bool _sliderVisible = true;
	public bool isUpdateColor = false;

	/// <summary>
	/// Stays null until Start runs, so any reader before then must allow for null.
	/// </summary>
	public Dictionary<string , List<AnimeCallbackObject>> animationCallbacks;
	
	public delegate void UnitTriggerDelegate(GameObject sender , string animationName);
	public UnitTriggerDelegate onTrigger;
	
	public abstract AssetType assetType { get; }
	/// <summary>
	/// Gets the root of the unit.
	/// </summary>
	/// <value>The root.</value>
	public virtual GameObject root	{ 
		get { return this.gameObject; }
	}
	public virtual Color meshColor {
		get{ return Color.white; }
		// The setter ignores the value; only an override can change the mesh colour.
		set {}
	}
	public GameObject animationRoot {
		get { return _animationRoot; }
		set { _animationRoot = value; }
	}
	public Vector3 animationLocalEulerAngles {
		get { return _animationLocalEulerAngles; }
		set { _animationLocalEulerAngles = value; }
	}
	public bool touchEnabled {
		get { return _touch.enabled; }
		set { _touch.enabled = value; }
	}
	public UISlider slider {
		get { return _slider; }
	}
	public UISlider atbBar {
		get { return _abkBar; }
	}
	/// <summary>
	/// Unit skill ready sprite
	/// </summary>
	public UISprite skillReady {
		get { return _skillReady; }
	}
	/// <summary>
	/// Unit Leader sprite.
	/// </summary>
	/// <value>The leader.</value>
	public UISprite leader {
		get { return _leader; }
	}
	
	/// <summary>
	/// Unit Guest sprite.
	/// </summary>
	/// <value>The guest.</value>
	public UISprite guest {
		get { return _guest; }
	}
	
	/// <summary>
	/// Table to display status icon.
	/// </summary>
	public UITable statusIcons {
		get { return _statusIcons; }
	}
	
	/// <summary>
	/// The status icon objects.
	/// </summary>
	/// <value>The status icon.</value>
	public List<GameObject> statusIcon {
		get { return _statusIcon; }
	}
	
	/// <summary>
	/// UISprite to display HPGage;
	/// </summary>
	/// <value>The life bar foreground.</value>
	public UISlicedSprite lifeBarForeground {
		get { return _lifeBarForeground; }
	}
	
	/// <summary>
	/// Default 非表示
	/// </summary>
	/// <value>The attribute.</value>
	public UISprite attribute {
		get { return _attribute; }
	}
	
	public GameObject UIRoot {
		get {
			return _UIRoot;
		}
	}
	
	public Camera viewCamera{
		get { return _touch.viewCamera; }
		set { _touch.viewCamera = value; }	
	}

	public int unitId{get; set;}
	/// <summary>
	/// By default playback does nothing and reports no animation playing or present; the loop count
	/// defaults to 1.
	/// </summary>
	public virtual void Play (string animation , int loop = 1) { }
	public virtual void CrossFade(string animation , int loop = 1) { }
	public virtual void Stop () { }
	public virtual void Stop (string animation) { }
	public virtual bool IsPlaying(string animation) { return false; }
	public virtual bool isPlaying { get { return false; } }
	public virtual bool hasAnimation(string name) { return false; }
	public virtual void PlayQueued(string name, int loop = 1) { }
	public virtual void CancelAnimation() { }
	
	/// <summary>
	/// スライダーの表示非表示を切り替えます
	/// </summary>
	/// <value><c>true</c> if slider visible; otherwise, <c>false</c>.</value>
	public bool sliderVisible{
		get { return _sliderVisible; }
		set {
			_sliderVisible = value;
			// Setting the flag also activates or deactivates the slider object with all its
			// children, so the flag and the slider stay matched.
			_slider.gameObject.SetActiveRecursively(_sliderVisible);
		}
	}
	
	void OnEnable()
	{
		// Every status icon, the attribute sprite and the skill-ready sprite are hidden; the ATB
		// bar is optional and skipped when unassigned.
		foreach(var obj in statusIcon) {
			obj.SetActiveRecursively(false);
		}
		attribute.gameObject.SetActiveRecursively(false);
		skillReady.gameObject.SetActiveRecursively(false);
		if(atbBar != null) atbBar.gameObject.SetActiveRecursively(false);
		// Reassigning the stored flag runs the setter, which turns the slider back on or off to
		// match it after enabling.
		sliderVisible = sliderVisible;

	}
		
	protected virtual void Start () {
		animationCallbacks = new Dictionary<string , List<AnimeCallbackObject>>();
		animationRoot.transform.localEulerAngles = animationLocalEulerAngles;
		// Unity runs OnEnable before Start, so this second pass reapplies the hidden state once
		// the callbacks and rotation are set.
		OnEnable();
	}

	public void OnUnitTap(CommonTouchEvent e){
	}

	public void OnUnitDrag(CommonTouchEvent e){
	}
	
	public virtual void RegisterUserTrigger(string animationName, AnimeCallback callback , object param)
	{}
}

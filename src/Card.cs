/*
 * Displays a card image on a GameObject that can be dragged by touch and slides back to a stored
 * position when it is released. LoadTexture builds an asset name from the card id and size and
 * requests it from AssetBundleLoader. OnLoadTexture hands a matching texture to CoSetTexture,
 * which waits for a TextureSprite child, sizes and offsets it through fitPivot, and sets
 * isLoadComplete. Drag and drop events from touch input move the card and are forwarded to the
 * receiver object by SendMessage, while Update returns an undragged card to oldPos. The texture,
 * layer and unload coroutines poll each frame for the child sprite, so they finish only once it
 * exists.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Card : MonoBehaviour
{
	public enum CardSize
	{
		S,
		M,
		L,
		X,	
	}

	[SerializeField]
	private GameObject _textureSprite = null;
	public GameObject textureSprite { get { return _textureSprite; } set { _textureSprite = value; } }

	[SerializeField]
	private UIWidget.Pivot _pivot = UIWidget.Pivot.Center;
	public UIWidget.Pivot pivot { get { return _pivot; } set { _pivot = value; fitPivot (); } }

	[SerializeField]
	private bool _dragable = false;
	public bool dragable { get { return _dragable; } set { _dragable = value; } }

	[SerializeField]
	private GameObject _reciever = null;
	public GameObject reciever { get { return _reciever; } set { _reciever = value; } }

	/// <summary>
	/// Pixel sizes for each CardSize, used as the sprite's localScale; GetCardSize picks one, so an
	/// S card is drawn 68 by 85 and an M card 96 by 120.
	/// </summary>
	public static readonly Vector2 sSize = new Vector2 (68, 85);
	public static readonly Vector2 mSize = new Vector2 (96, 120);
	public static readonly Vector2 lSize = new Vector2 (244, 305);
	public static readonly Vector2 xSize = new Vector2 (244, 305);
	/// <summary>
	/// Return speed in local units per second used by Update; at 60 frames per second one step is
	/// about 25 units.
	/// </summary>
	public static readonly float speed = 1500f;

	public Card.CardSize _size = Card.CardSize.M;

	public Vector2 scale { get; set; }

	public CardSize size { get; set; }

	public bool isLoadComplete { get; set; }

	/// <summary>
	/// Target local position that Update slides the card back to whenever it is not being dragged.
	/// </summary>
	public Vector3 oldPos
	{
		get{return _oldPos;} 
		set{ _oldPos = value;}
	}

	public bool isDraging { get { return _isDraging; } set { _isDraging = value; } }

	public int fingerId { get; set; }
	
	public bool isMoveToOldPosition { get { return _isMoveToOldPosition; } set { _isMoveToOldPosition = value; } }

	private Vector3 _oldPos;
	private bool _isDraging = false;
	private bool _isMoveToOldPosition = true;
	public bool _isLoadComplete = false;
	
	[SerializeField]
	private CommonTouch _touch;
	public bool touchEnabled { get { return _touch.enabled; } set { _touch.enabled = value; } }
	public Camera viewCamera { get {return _touch.viewCamera; } set { _touch.viewCamera = value; } }
	public CommonTouchEvent lastSendEvent { get; set; }

	//CharacterItem 등 유닛화되지 않은 개별 카드의 정보.
	public S201_UnitData unitData = null;
	//Deck 등 유닛화된 카드의 정보
	public BaseUnitBehaviour unit = null;

	/// <summary>
	/// When false, CoSetTexture turns off the sprite's collider; a true value never turns it back
	/// on.
	/// </summary>
	[SerializeField]
	private bool isColliderEnabled = true;
	
	/// <summary>
	/// Id of the most recent LoadTexture request; OnLoadTexture compares the loaded name against it
	/// to drop textures that arrive for an earlier request.
	/// </summary>
	private int _id = -1;
	
	// Use this for initialization
	protected void Awake() {}	
	/// <summary>
	/// Stops only coroutines started on this card, such as CoUnloadTexture; CoSetTexture and
	/// CoSetLayer run on TDSystemSetting.instance and keep going.
	/// </summary>
	protected void OnDisable() {
		StopAllCoroutines ();
	}
	protected void Start() {}
	/// <summary>
	/// Moves only while return is enabled, the card is dragable, it is not being dragged, and it is
	/// away from oldPos.
	/// </summary>
	protected void Update()
	{
		if(_isMoveToOldPosition && oldPos != transform.localPosition && !_isDraging && dragable)
		{
			Vector3 speedVec = (oldPos - transform.localPosition);//순수한 이동방향 벡터
			speedVec.Normalize();
			transform.localPosition += speedVec * Card.speed * Time.deltaTime;//방향 * 속도 * 시간
			
			// 목표 지점과의 거리가 1 * 속도 * 시간> 비교지점과 의거리 라면 움직이지 않는다.
			float distance = Vector3.Distance(oldPos, transform.localPosition);
			// After the step, a remaining distance within one frame's step snaps the card onto
			// oldPos, so it stops instead of overshooting and jittering around the target.
			if(distance <= Card.speed * Time.deltaTime)
			{
				transform.localPosition = oldPos;
			}
		}
	}

	/// <summary>
	/// 사용할 이미지를 미리 로딩합니다.
	/// </summary>
	/// <param name="id">card id</param>
	/// <param name="size">card size(S|M|L)</param>
	public virtual Coroutine LoadTexture(int id, CardSize size = CardSize.M, bool detachPrevImage=false)
	{
		// Resolves the enum to its pixel size and uses that as the scale, e.g. CardSize.L gives a
		// 244 by 305 sprite.
		return LoadTexture(id, GetCardSize(size), size, detachPrevImage);
	}

	/// <summary>
	/// 사용할 이미지를 미리 로딩합니다.
	/// </summary>
	/// <param name="id">card id</param>
	/// <param name="scale">이미지의 scale</param>
	/// <param name="size">card size(S|M|L)</param>
	public Coroutine LoadTexture(int id, Vector2 scale, CardSize size = CardSize.M, bool detachPrevImage = false)
	{
		// Stored before the request so the callback and fitPivot see the values of this latest
		// call.
		this.size = size;
		this.scale = scale;
		_id = id;
		
		// Id padded to five digits plus the size letter, e.g. id 12 with CardSize.M gives
		// Card_00012M.
		var fileName = string.Format("Card_{0:D5}{1}", id, size);
		
		// Optionally blanks the old image right away so it is not shown while the new one loads.
		if(detachPrevImage && _textureSprite != null)
		{
			_textureSprite.renderer.material.mainTexture = null;
			_textureSprite.renderer.enabled = false;
		}
		
		return AssetBundleLoader.instance.LoadAsset(fileName, OnLoadTexture, null, null, fileName, true, true);
	}

	// 메인 텍스처 로딩이 끝났을 때 불립니다.
	protected virtual void OnLoadTexture(UnityEngine.Object assetBundle, System.Object data = null)
	{
		if(assetBundle != null)
		{
			try
			{
				var texture = assetBundle as Texture;
				var fileName = string.Format("Card_{0:D5}{1}", _id, size);

				// Strips dot suffixes such as .png from the texture name, so Card_00012M.png
				// becomes Card_00012M; a name that no longer matches the current id and size
				// belongs to an older request and is ignored, leaving isLoadComplete untouched.
				if(Regex.Replace(texture.name, @"\.[a-zA-Z.0-9]+", string.Empty) != fileName) return;
				
				if(texture != null && gameObject != null)
				{
					// Run on TDSystemSetting.instance rather than on this card, so
					// StopAllCoroutines here does not cut off the assignment.
					TDSystemSetting.instance.StartCoroutine(CoSetTexture(texture));
				}
				else
				{
					Debug.LogWarning("CardLoadError!!");
					if(_textureSprite != null)
					{
						_textureSprite.renderer.material.mainTexture = null;
						_textureSprite.renderer.enabled = false;
					}
					isLoadComplete = true;
				}
			}
			catch
			{
				// Any exception while handling the asset is treated like a failed load: the image
				// is cleared and hidden, and isLoadComplete is still set so the card does not stay
				// marked as loading.
				Debug.LogWarning("CardLoadError!!");
				if(_textureSprite != null)
				{
					_textureSprite.renderer.material.mainTexture = null;
					_textureSprite.renderer.enabled = false;
				}
				isLoadComplete = true;
			}
		}
		else
		{
			Debug.LogWarning("CardLoadError!!");
			if(_textureSprite != null)
			{
				_textureSprite.renderer.material.mainTexture = null;
				_textureSprite.renderer.enabled = false;
			}
			isLoadComplete = true;
		}
	}


	// 로드된 이미지를 붙여줍니다.
	public IEnumerator CoSetTexture(Texture texture)
	{
		// 밑의 오브젝트가 유닛화 될때까지 기다립니다.
		while(_textureSprite == null)
		{
			var sprite = gameObject.GetComponentInChildren<TextureSprite>();
			if(sprite != null)
			{
				_textureSprite = sprite.gameObject;
			}
			
			yield return 0;
		}
		
		// This only disables the collider; a true setting leaves it as it is.
		if (!isColliderEnabled)
		{
			_textureSprite.collider.enabled = isColliderEnabled;
		}
		
		_textureSprite.renderer.enabled = true;
		// fitPivot reads scale, which LoadTexture has already set, while the sprite's localScale
		// is applied on the next line.
		fitPivot();
		_textureSprite.transform.localScale = scale;
		
		// 메인 텍스처
		_textureSprite.renderer.material.mainTexture = texture;
		
		// Points the touch handler at the UI camera and at the sprite's collider, so drags are
		// detected on the visible image.
		CommonTouch touch = gameObject.GetComponent<CommonTouch>();
		if(touch)
		{
			touch.viewCamera = TDApplication.instance.uiCamera;
			touch.targetCollider = _textureSprite.collider;
		}

		// 텍스쳐 로딩이 완료되었다.		
		isLoadComplete = true;
	}
	
	/// <summary>
	/// frame pool에서 카드를 가져왔을 경우 레이어가 보존되지 않아, 강제로 설정하는 메서드. 카드 프레임은 객체 풀에 의핸 로딩만 된다.
	/// </summary>
	/// <param name="layer"></param>
	public Coroutine SetLayer (int layer)
	{
		// Started on TDSystemSetting.instance, so it keeps waiting even if this card is disabled.
		return TDSystemSetting.instance.StartCoroutine(CoSetLayer(layer));
	}
	
	private IEnumerator CoSetLayer(int layer) {
		// 밑의 오브젝트가 유닛화 될때까지 기다립니다.
		while(_textureSprite == null) {
			var sprite = gameObject.GetComponentInChildren<TextureSprite>();
			if(sprite != null) {
				_textureSprite = sprite.gameObject;
			}
			yield return 0;
		}
		
		_textureSprite.layer = layer;
		gameObject.layer = layer;
	}
	
	/// <summary>
	/// Offsets the sprite so the chosen pivot of a width by height image lands on the card origin;
	/// with scale 96 by 120, Center puts the sprite at (-48, -60) and BottomLeft at (0, 0).
	/// Requires _textureSprite to be set, including when called from the pivot setter.
	/// </summary>
	private void fitPivot()
	{
		float x=0, y=0;
		switch(_pivot)
		{
		case UIWidget.Pivot.Left:
			x = 0;
			y = -1 * scale.y/2;
			break;
		case UIWidget.Pivot.Center:
			x = -1 * scale.x/2;
			y = -1 * scale.y/2;
			break;
		case UIWidget.Pivot.Right:
			x = -1 * scale.x;
			y = -1 * scale.y/2;
			break;
		case UIWidget.Pivot.TopLeft:
			x = 0;
			y = -1 * scale.y;
			break;
		case UIWidget.Pivot.Top:
			x = -1 * scale.x/2;
			y = -1 * scale.y;
			break;
		case UIWidget.Pivot.TopRight:
			x = -1 * scale.x;
			y = -1 * scale.y;
			break;
		case UIWidget.Pivot.BottomLeft:
			x = 0;
			y = 0;
			break;
		case UIWidget.Pivot.Bottom:
			x = -1 * scale.x/2;
			y = 0;
			break;
		case UIWidget.Pivot.BottomRight:
			x = -1 * scale.x;
			y = 0;
			break;
		}
		
		// Z is always 1, whatever the pivot.
		_textureSprite.transform.localPosition = new Vector3(x,y,1);
	}
		
	public static Vector2 GetCardSize(CardSize size)
	{
		switch(size)
		{
		case CardSize.S:
			return sSize;
		case CardSize.M:
			return mSize;
		case CardSize.L:
			return lSize;
		case CardSize.X:
			return xSize;
		}
		
		// Values outside the four sizes give a zero size.
		return Vector2.zero;
	}
	
	public void OnDragCard(CommonTouchEvent e)
	{
		if(this._dragable)
		{
			CommonTouch touch = gameObject.GetComponent<CommonTouch>();
			// Places the card under the touch in world space while keeping its own depth.
			Vector3 pos = touch.viewCamera.ScreenToWorldPoint(touch.touchPoint);
			pos.z = transform.position.z;
			transform.position = pos;

			// The finger is recorded only on the first drag event of a gesture; later events keep
			// it.
			if(!_isDraging)
			{
				fingerId = e.fingerId;
				_isDraging = true;
			}

			lastSendEvent = e;
			// The receiver gets the card object itself and reads the touch details from
			// lastSendEvent, which is why that is assigned first; _reciever must be set whenever
			// dragging is enabled.
			_reciever.SendMessage("OnDragCard", gameObject);
		}
	}
	
	public void OnDropCard(CommonTouchEvent e)
	{
		// Drops without a preceding drag are ignored; clearing the flag lets Update start sliding
		// the card back to oldPos.
		if(this._dragable && _isDraging == true)
		{
			fingerId = e.fingerId;
			_isDraging = false;

			lastSendEvent = e;
			_reciever.SendMessage("OnDropCard", gameObject);
		}
	}
	public Coroutine UnloadTexture()
	{
		// Does nothing before a load completes; with a known sprite it clears at once and returns
		// null, otherwise an active card polls for the sprite first.
		if(isLoadComplete)
		{
			if(_textureSprite != null)
			{
				isLoadComplete = false;
				_textureSprite.renderer.material.mainTexture = null;
				_textureSprite.renderer.enabled = false;
				return null;
			}
			else if(gameObject.active)
			{
				// Started on this card, so disabling or destroying it stops the unload before it
				// runs.
				return StartCoroutine(CoUnloadTexture());
			}
		}
		return null;
	}
	
	private IEnumerator CoUnloadTexture() {
		// 밑의 오브젝트가 유닛화 될때까지 기다립니다.
		while(_textureSprite == null) {
			var sprite = gameObject.GetComponentInChildren<TextureSprite>();
			if(sprite != null) {
				_textureSprite = sprite.gameObject;
			}
			yield return 0;
		}
		
		isLoadComplete = false;
		_textureSprite.renderer.material.mainTexture = null;
		_textureSprite.renderer.enabled = false;
	}
	
	protected void OnDestroy()
	{
		StopAllCoroutines ();
	}

}

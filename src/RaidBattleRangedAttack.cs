/*
 * Moves a thrown item from its owner toward its target over `duration` seconds, then calls back
 * and removes itself. Each frame, Update first makes sure the sprite has an atlas. It loads the
 * shared ranged atlas through TDQuestManager and picks the sprite from throwItemType, and it skips
 * all motion until that is done. After that it follows the current owner and target positions and
 * advances the elapsed time. It applies only the per-frame change of an arc offset to the tilt
 * child and of a depth offset to its own transform. Once the time reaches duration, it invokes
 * onHitArrow with the owner and destroys its game object.
 */
using UnityEngine;

public class RaidBattleRangedAttack : MonoBehaviour 
{
	public GameObject target
	{
		get
		{
			return _target;
		}
		set
		{
			_target = value;
			if (target != null)
			{
				// Update refreshes this every frame while target is non-null; once target is
				// cleared, the last stored position is used.
				_targetPosition = target.transform.position;
			}
		}
	}
	public GameObject owner
	{
		get
		{
			return _owner;
		}
		set
		{
			_owner = value;
		}
	}

	public float duration
	{
		get;
		set;
	}

	public Vector3 direction
	{
		get;
		set;
	}

	public S201_SkillData skill
	{
		get;
		set;
	}

	public float rate
	{
		get;
		set;
	}

	public delegate void OnHitArrow(GameObject obj);

	private GameObject _target;
	private GameObject _owner;
	private Vector3 _targetPosition;
	private Vector3 _ownerPosition;
	private float _time;

	/// <summary>
	/// These are the offsets reached last frame. Update translates by the difference, so the summed
	/// movement equals the current offset.
	/// </summary>
	private float _prevX;
	private float _prevY;
	private float _prevZ;
	
	public GameObject arrow;
	public Transform tilt;
	public UISprite  arrowTexture;
	bool isLoadingTexture;
	public OnHitArrow onHitArrow;
	
	private int _throwItemType = 101;
	public int throwItemType
	{
		get 
		{
			return _throwItemType;
		}
		set
		{
			_throwItemType = value;
		}
	}
		
	void Start () 
	{
		direction = new Vector3(0, -1, 0);
		direction.Normalize();
		_targetPosition = Vector3.zero;
	}

	void Update () 
	{
		// Textureが設定されていないなら生成命令を発行する
		if (arrowTexture.atlas == null)
		{
			TDQuestManager tdqmanager = TDQuestManager.instance;
			
			// Atlasがロードされていないので,ロード命令を発行する
			if (!tdqmanager.rangedAtlas)
			{
				TDQuestManager.instance.LoadRangedAtlas();
				return;
			}
			else
			{
				// Textureが設定されていないならアトラス情報を読み取りテクスチャを設定する
				string RangedArrowFileName = string.Format("throwItem_{0:D3}",throwItemType);

				arrowTexture.spriteName = RangedArrowFileName;
				arrowTexture.atlas = tdqmanager.rangedAtlas;
				arrowTexture.MakePixelPerfect();
			}
			return;
		}
		
		if (target != null)
		{
			_targetPosition = new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.z);
		}
		if (owner != null)
		{
			_ownerPosition = new Vector3(owner.transform.position.x, owner.transform.position.y, owner.transform.position.z);
		}
		
		float x = _targetPosition.x - _ownerPosition.x;
		float z = _targetPosition.z - _ownerPosition.z;
		// t is the reciprocal of duration, so _time * t runs from 0 toward 1 over the flight.
		float t = 1f / duration;

		_time += Time.deltaTime;
		// Sine of pi times the flight fraction: 0 at launch, 1 at the midpoint, back to 0 at the
		// end.
		float val = Mathf.Sin(_time * Mathf.PI * t);
		if (_time > duration)
		{
			_time = duration;
		}
		// The /180 and *180 cancel, so tx is x times the flight fraction. With x = 300, duration 2
		// and _time 1, tx = 150.
		var tx = x / 180f * (_time * t * 180);
		// Arc height is inversely proportional to horizontal distance: 60000 / 300 = 200 at the
		// peak, and x of zero gives no arc.
		var ty = (x != 0f) ? 60000f/Mathf.Abs(x) * val : 0f;
		var tz = z / 180f * (_time * t * 180);

		// Depth is left out here because it is applied to this transform separately below.
		direction = new Vector3(tx - _prevX, ty - _prevY, 0);

		Vector3	arrowPos	= arrow.transform.localPosition;
		// The arrow's local height rises linearly from 30 at launch to 150 when _time reaches
		// duration.
		arrowPos.y = 30.0F + 120.0F * _time * t;
		arrow.transform.localPosition = arrowPos;
		tilt.Translate(direction);
		transform.Translate(new Vector3(0, 0, tz - _prevZ));
		
		_prevX = tx;
		_prevY = ty;
		_prevZ = tz;
			
		if (_time < duration)
		{
			// Angle from straight down to this frame's step. The sign of x picks the rotation
			// axis, which mirrors the tilt for left or right throws.
			float rotateZ = Vector3.Angle(Vector3.down, direction);
			Quaternion qua;
			if (x > 0)
			{
				qua = Quaternion.AngleAxis(rotateZ, Vector3.forward);
			}
			else
			{
				qua = Quaternion.AngleAxis(rotateZ, Vector3.back);
			}
			arrow.gameObject.transform.localRotation = qua;
		}
		else
		{
			if (onHitArrow != null)
			{
				// The callback receives the owner, not the target.
				onHitArrow(owner);
			}
			GameObject.Destroy(this.gameObject);
		}
	}
}

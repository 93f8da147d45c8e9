/*
 * Flies a thrown item from its owner to its target along an arc over duration seconds, then
 * delivers the hit. Each frame it recomputes both endpoints 50 units above the units. It moves the
 * tilt transform by the change in horizontal and arc offset, and the root transform by the change
 * in depth, so the path follows a moving target. Until the ranged atlas is available, nothing is
 * drawn and the flight does not advance. At the end it sends OnHitArrow to the target unit's
 * receiver, calls onHitArrow and destroys itself.
 */
using UnityEngine;

public class S201_ArrowBehaviour : MonoBehaviour {
    public delegate void OnHitArrow();

    public GameObject       arrow;
    public Transform        tilt;
    public UISprite         arrowTexture;

    public OnHitArrow       onHitArrow;

    private GameObject _target;
    private GameObject _owner;
    private Vector3 _targetPosition;
    private Vector3 _ownerPosition;
    private float _time;
    private float _prevX;
    private float _prevY;
    private float _prevZ;
    private bool isLoadingTexture;
    /// <summary>
    /// Selects the sprite throwItem_NNN; the default of 101 gives "throwItem_101".
    /// </summary>
    private int _throwItemType = 101;

    public GameObject target
    {
        get { return _target;  }
        set
        {
            _target = value;
            if (target != null)
            {
                _targetPosition = new Vector3(target.transform.position.x, target.transform.position.y, target.transform.position.z);
            }
        }
    }

    public GameObject owner
    {
        get { return _owner; }
        set
        {
            _owner = value;
        }
    }

    public float duration { get; set; }
    public Vector3 direction { get; set; }
    public S201_SkillData skill { get; set; }
    public float rate { get; set;  }
    public int throwItemType
    {
        get { return _throwItemType; }
        set { _throwItemType = value; }
    }

    private void Start()
    {
        direction = new Vector3(0, -1, 0);
        direction.Normalize();

        _targetPosition = Vector3.zero;
    }

    private void Update()
    {
        // The global range-clear flag destroys the projectile without a hit. While paused, the
        // flight time does not advance.
        if (S201_QuestUtil.DestroyRange)
        {
            Destroy(gameObject);
            return;
        }
        if (S201_QuestUtil.Pause)
        {
            return;
        }

        // While the atlas is missing, its load is requested every frame. The sprite is set up
        // once, as soon as the manager holds the atlas.
        if (arrowTexture.atlas == null)
        {
            TDQuestManager manager = TDQuestManager.instance;
            if (manager.rangedAtlas == null)
            {
                TDQuestManager.instance.LoadRangedAtlas();
                return;
            }
            string itemName = string.Format("throwItem_{0:D3}", throwItemType);
            arrowTexture.spriteName = itemName;
            arrowTexture.atlas = manager.rangedAtlas;
            arrowTexture.MakePixelPerfect();
        }
        else
        {
            if (target != null)
            {
                _targetPosition = new Vector3(target.transform.position.x, target.transform.position.y + 50f, target.transform.position.z);
            }
            if (owner != null)
            {
                _ownerPosition = new Vector3(owner.transform.position.x, owner.transform.position.y + 50f, owner.transform.position.z);
            }

            float lengthX = _targetPosition.x - _ownerPosition.x;
            float lengthY = _targetPosition.z - _ownerPosition.z;

            // Inverse duration, so _time * t runs from 0 to 1 over the flight.
            float t = 1f / duration;

            _time += Time.deltaTime;
            // sin is taken before _time is clamped and follows sin(pi * progress): 0 at launch, 1
            // halfway, and near 0 at the end.
            float sin = Mathf.Sin(_time * Mathf.PI * t);
            if (_time > duration)
            {
                _time = duration;
            }

            // The /180 and *180 cancel, so x is lengthX * progress; for example, lengthX 300 at
            // halfway gives 150. z works the same way in depth.
            float x = (lengthX / 180f) * (_time * t * 180f);
            // The arc height is inversely proportional to the horizontal distance. At distance 300
            // the peak is 200, and a distance of 0 gives no arc.
            float y = (lengthX != 0f) ? ((60000f / Mathf.Abs(lengthX)) * sin) : 0f;
            float z = (lengthY / 180f) * (_time * t * 180f);

            // Translate moves relative to the current position, so only the change since the last
            // frame is applied, using the _prev offsets.
            direction = new Vector3(x - _prevX, y - _prevY, 0f);

            tilt.Translate(direction);
            transform.Translate(new Vector3(0, 0, z - _prevZ));

            _prevX = x;
            _prevY = y;
            _prevZ = z;

            if (_time < duration)
            {
                // Rotates the sprite by the angle between straight down and this frame's step,
                // around forward or back depending on which side the target lies in x, so that it
                // points along the path.
                float currentYAngle = Vector3.Angle(Vector3.down, direction);
                Quaternion q;
                if (lengthX > 0)
                {
                    q = Quaternion.AngleAxis(currentYAngle, Vector3.forward);
                }
                else
                {
                    q = Quaternion.AngleAxis(currentYAngle, Vector3.back);
                }
                arrow.gameObject.transform.localRotation = q;
            }
            else
            {
                // Runs only on the frame the clamped time reaches duration, and the object is then
                // destroyed, so the hit fires once.
                if (target != null)
                {
                    BaseUnitBehaviour unit = null;
                    if (target != null)
                    {
                        unit = target.GetComponent<BaseUnitBehaviour>();
                        if (unit != null)
                        {
                            unit.reciever.SendMessage("OnHitArrow", this);
                        }
                    }
                }
                if (onHitArrow != null)
                {
                    onHitArrow();
                }
                Destroy(gameObject);
            }
        }
    }
}

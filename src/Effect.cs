using UnityEngine;

/// <summary>
/// One effect object made by TDEffectManager from its effect prefab: keeps the effect id, the bone
/// animation attached under animationRoot once its bundle is loaded, and the tilt to give that
/// animation.
/// </summary>
public class Effect : MonoBehaviour
{
	[SerializeField] private GameObject _animationRoot;
	[SerializeField] private Vector3 _animationLocalEulerAngles;

	public int effectId { get; set; }

	public SmoothMoves.BoneAnimation boneAnimation { get; set; }

	public GameObject animationRoot {
		get { return _animationRoot; }
		set { _animationRoot = value; }
	}

	/// <summary>
	/// 傾き: applied to animationRoot at Start.
	/// </summary>
	public Vector3 animationLocalEulerAngles {
		get { return _animationLocalEulerAngles; }
		set { _animationLocalEulerAngles = value; }
	}

	/// <summary>
	/// The master data of this effect (its sound and how long it shows); null for an unknown id.
	/// </summary>
	public EffectMap effectMap {
		get { return EffectMap.GetEffect(effectId); }
	}

	void Start()
	{
		if (_animationRoot != null) {
			_animationRoot.transform.localEulerAngles = _animationLocalEulerAngles;
		}
	}
}

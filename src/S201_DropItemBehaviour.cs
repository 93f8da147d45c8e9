/*
 * Animates a dropped reward until it is collected, then reports its data to whichever quest UI
 * root exists and destroys itself. In the first phase, Update waits for the bone animation to stop
 * and queues Remove half a second later. ToLightBall moves the object into UI space under the
 * effect controller and switches Update to a second phase. In that phase the object flies toward a
 * fixed local point at constant speed. MoveComplete then plays the arrival animation, and Remove
 * runs once that animation stops.
 */
using UnityEngine;

[AddComponentMenu("OlympusBattle/DropItemBehaviour")]
public class S201_DropItemBehaviour : MonoBehaviour
{
	[SerializeField] SmoothMoves.BoneAnimation _boneAnimation;
	[SerializeField] bool isLightBall = false;

	public EffectController effectController;
	public S201_DropItemData data;
	public bool isSol = false;
	private bool _moveComplete = false;
	private static readonly Vector3 targetPosition = new Vector3(285, -230, 0);
	private static readonly float speed = 5000;

	//-----------------------------------------------------
	// MonoBehaviour
	//-----------------------------------------------------
	void Start()
	{
		if(_boneAnimation == null)
		{
			_boneAnimation = this.GetComponent<SmoothMoves.BoneAnimation>();
		}
	}

	void Update()
	{
		if(!isLightBall)
		{
			if(_boneAnimation != null)
			{
				if(_boneAnimation.isPlaying == false)
				{
					// Skipping while either invoke is pending keeps Remove queued at most once and
					// lets a pending ToLightBall run first.
					if(!IsInvoking("ToLightBall") && !IsInvoking("Remove"))
					{
						Invoke("Remove", 0.5f);
					}
				}
			}
		}
		else
		{
			if(!_moveComplete && targetPosition != this.transform.localPosition)
			{
				Vector3 distance = (targetPosition - this.transform.localPosition);
				distance.Normalize();
				this.transform.localPosition += distance * speed * Time.deltaTime;
				
				float dist = Vector3.Distance(targetPosition, this.transform.localPosition);
				// Snaps once the remaining gap is within one frame's step, so the item lands
				// exactly instead of stepping past the target. For example, at 0.02 s per frame
				// the step is 5000 × 0.02 = 100 units.
				if(dist <= speed * Time.deltaTime)
				{
					this.transform.localPosition = targetPosition;
					MoveComplete();
				}
			}
			else if(_moveComplete && _boneAnimation != null)
			{
				if(_boneAnimation.isPlaying == false)
				{
					Remove();
				}
			}
		}
	}
	
	//-----------------------------------------------------
	// Public Method
	//-----------------------------------------------------
	private void Remove()
	{
		// The quest root is used first and the tutorial root only when it is absent. Without data
		// or either root nothing is recorded, but the object is still destroyed.
		if(data != null)
		{
			UIRoot_S201_Quest uiRoot = UIRoot_S201_Quest.instance;
			if(uiRoot != null)
			{
				if(isSol)
				{
					uiRoot.AddDropSol(data);
				}
				else
				{
					uiRoot.AddDropItem(data);
				}
			}
			else
			{
				Tutorial_QuestBattle_UIRoot_Quest tu_uiRoot = Tutorial_QuestBattle_UIRoot_Quest.instance;
				if(tu_uiRoot != null)
				{
					if(isSol)
					{
						tu_uiRoot.AddDropSol(data);
					}
					else
					{
						tu_uiRoot.AddDropItem(data);
					}
				}
			}
		}
		Destroy(gameObject);
	}
	
	public void Play(string animationName)
	{
		if(_boneAnimation == null)
		{
			_boneAnimation = this.GetComponent<SmoothMoves.BoneAnimation>();
		}
		_boneAnimation.playAutomatically = false;
		_boneAnimation.Stop();
		_boneAnimation.Play(animationName);
		_boneAnimation.Play(animationName, PlayMode.StopSameLayer);
	}

	public void ToLightBall()
	{
		isLightBall = true;
		TDGameObjectUtility.SetLayerRecursively(this.gameObject, LayerMask.NameToLayer("UIMainLayer"));
		
		//座標変更処理
		Vector3 screenPos = TDQuestManager.instance.QuestCamera.WorldToScreenPoint(this.gameObject.transform.position);
		this.gameObject.transform.position = TDApplication.instance.uiCamera.ScreenToWorldPoint(screenPos);
		Vector3 tempPosition = this.gameObject.transform.position;
		tempPosition.z = 0;
		this.gameObject.transform.position = tempPosition;

		this.gameObject.transform.parent = effectController.gameObject.transform;
		this.gameObject.transform.localEulerAngles = Vector3.zero;
		this.gameObject.transform.localScale = Vector3.one;
		Play("ITEM_0005");
	}
	
	public void MoveComplete()
	{
		_moveComplete = true;
		Play("ITEM_0006");
	}
}

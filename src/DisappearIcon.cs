/*
 * Once isCount is set, moves the object along direction at speed units per second and fades the
 * sprite's alpha linearly from 1 to 0 over duration seconds. It destroys the object when the
 * elapsed time exceeds duration. With duration 2, alpha is 0.75 after half a second.
 */
using UnityEngine;

/// <summary>
/// DisappearIcon.
/// EquipDropItem.requestFlyDropItems.ExecuteにてAddComponentしているので使う場合Nullチェックしないと落ちる.
/// </summary>
public class DisappearIcon : MonoBehaviour 
{
    private float _count;

    public bool isCount = false;
    public UISprite sprite = null;

    public float duration = 2.0f;
    public float speed = 0.1f;
    public UnityEngine.Vector3 direction = UnityEngine.Vector3.up;

    void Start () {
	}

    void Update() {
        if (isCount)
        {
            gameObject.transform.Translate(direction * UnityEngine.Time.deltaTime * speed);

		    _count += Time.deltaTime;
            
            if(sprite != null)
            {
                sprite.alpha = 1.0f - Mathf.Clamp01(_count / duration);
            }

		    if (_count > duration)
		    {
			    Destroy(gameObject);
		    }
        }
	}
}

/*
 * On Start, replaces this placeholder with an instance of _origin under the same parent, with the
 * same local position, rotation and scale. It then destroys the placeholder, and it does so even
 * when _origin is unset.
 */
using UnityEngine;

/// <summary>
/// DummyPrefab.
/// </summary>
public class DummyPrefab : MonoBehaviour {
    [SerializeField]
    GameObject _origin;

    GameObject _child;

    public void Start()
    {
        if(_origin != null)
        {
            _child = (GameObject)Instantiate(_origin, transform.position, transform.rotation);

            _child.transform.parent = gameObject.transform.parent;
            _child.transform.localPosition = transform.localPosition;
            _child.transform.localRotation = transform.localRotation;
            _child.transform.localScale = transform.localScale;
        }

        Destroy(gameObject);
    }
}

/*
 * Each frame this moves toward _target by _velocity plus _distanceAffect times the remaining
 * distance, snaps onto the target once within _velocity, and copies the target's rotation;
 * _isLocal picks local or world space. The position is first reset to the value stored last frame,
 * so any other movement of this transform between frames is undone.
 */
using UnityEngine;
//移動目標との距離に応じて追いつく量が変わるChaser
//Update用
public class PositionChaser : MonoBehaviour
{

    [SerializeField]
    Transform _target;

    [SerializeField]
    bool _isLocal;

    [SerializeField]
    float _velocity = 1 / 100f;

    [SerializeField]
    float _distanceAffect = 1 / 10f;

    Vector3 _prevPos;
    Transform _transform;

    void Start()
    {
        _transform = transform;
        _prevPos = _transform.position;
    }


    void Update()
    {
        if (_target == null)
        {
            return;
        }

        // Restoring the previous world position first makes the chase ignore outside movement of
        // this transform.
        transform.position = _prevPos;

        if (_isLocal)
        {
            Vector3 dir = Vector3.Normalize(_target.localPosition - transform.localPosition);
            float distance = Vector3.Distance(transform.localPosition, _target.localPosition);
            if (distance > _velocity)
            {
                // With the defaults and 2 units left, the step is 0.01 + 0.1 * 2 = 0.21 per frame,
                // so it shrinks as the object closes in; the speed depends on the frame rate.
                transform.localPosition += (distance * _distanceAffect + _velocity) * dir;
            }
            else
            {
                // Within _velocity the object jumps exactly onto the target; at zero distance
                // nothing moves.
                if (distance != 0)
                {
                    transform.localPosition = _target.transform.localPosition;
                }
            }

            _transform.localRotation = _target.localRotation;
        }
        else
        {
            Vector3 dir = Vector3.Normalize(_target.position - _transform.position);
            float distance = Vector3.Distance(_transform.position, _target.position);
            if (distance > _velocity)
            {
                _transform.position += (distance * _distanceAffect + _velocity) * dir;
            }
            else
            {
                if (distance != 0)
                {
                    _transform.position = _target.position;
                }
            }

            _transform.rotation = _target.rotation;
        }

        _prevPos = _transform.position;
    }
}

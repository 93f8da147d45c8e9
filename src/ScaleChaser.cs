/*
 * Each frame this steps localScale toward the target's localScale multiplied by _scale per axis,
 * by _velocity plus _distanceAffect times the remaining distance, and snaps onto the goal once one
 * step would reach it.
 */
using UnityEngine;


//移動目標への距離に応じて追いつく速度が変化するChaser
public class ScaleChaser : MonoBehaviour
{

    [SerializeField]
    Transform _target;

    [SerializeField]
    float _velocity = 1 / 100f;

    [SerializeField]
    float _distanceAffect = 0;

    [SerializeField]
    Vector3 _scale = Vector3.one;

    Vector3 _prevScale;
    Transform _transform;

    void Start()
    {
        _transform = transform;
        _prevScale = transform.localScale;
    }


    void Update()
    {
        if (_target == null)
        {
            return;
        }

        // A target scale of (2,2,1) with _scale (0.5,0.5,1) gives a goal of (1,1,1).
        Vector3 targetScale = Vector3.Scale(_target.localScale, _scale);
        float distance = Vector3.Distance(transform.localScale, targetScale);

        if(distance == 0)
        {
            return;
        }

        Vector3 dir = Vector3.Normalize(targetScale - transform.localScale);
        // With the default _distanceAffect of 0, the step is a constant 0.01 per frame, so closing
        // a 0.5 gap takes 50 frames.
        float v = distance * _distanceAffect + _velocity; 

        if (distance > v)
        {
            _transform.localScale = _prevScale + v * dir;
        }
        else
        {
			_transform.localScale = targetScale;
        }
        
        _prevScale = _transform.localScale;
    }

}

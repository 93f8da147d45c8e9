/*
 * Shows either the front or the back set of objects, depending on whether the target faces the
 * same way as the camera: a dot product of the two forward vectors of at least 0 counts as front.
 * Update switches only when the sign changes, and a dot of exactly 0 keeps the current side. Start
 * and OnEnable force a refresh.
 */
using System.Collections.Generic;

using UnityEngine;


public class ReversibleBillboard : MonoBehaviour
{
	public Transform target;
	public Camera viewCamera;

	public GameObject _frontBillboard;
	public GameObject _backBillboard;

	public List<GameObject> _frontBillborads;
	public List<GameObject> _backBillborads;

	bool _isFront = true;

	// Use this for initialization
	void Start()
	{
		if (viewCamera == null) {
			// Unity runs OnEnable before Start, so on first enable viewCamera may still be null
			// and that first refresh returns early.
			viewCamera = Camera.mainCamera;
		}

		ReloadReversible(true);
	}
	
	void OnEnable() 
	{
		if (target == null) {
			// The target defaults to this object's own transform, which is set in OnEnable before
			// ReloadReversible needs it.
			target = transform;
		}

		ReloadReversible(true);
	}
	
	public void ReloadReversible(bool force = false)
	{
		if (viewCamera == null) {
			return;
		}
		
		float fDot = Vector3.Dot(target.forward, viewCamera.transform.forward);

		// A forced refresh always reapplies the sprites, even when the side is unchanged.
		if(force) {
			_isFront = fDot >= 0 ? true : false;
			ReloadSprite();
		} else {
			if(_isFront) {
				if(fDot < 0) {
					_isFront = false;
					ReloadSprite();
				}
			} else {
				if(fDot > 0) {
					_isFront = true;
					ReloadSprite();
				}
			}
		}
	}


	void Update()
	{
		ReloadReversible();
	}

	void ReloadSprite()
	{
		// Each single object and list is optional; front objects follow _isFront and back objects
		// follow its opposite.
		if(_frontBillboard != null) {
			_frontBillboard.SetActiveRecursively(_isFront);
		}

		if(_frontBillborads != null) {
			_frontBillborads.ForEach( g => { g.SetActiveRecursively(_isFront); } );
		}

		if(_backBillboard != null) {
			_backBillboard.SetActiveRecursively(!_isFront);
		}

		if(_backBillborads != null) {
			_backBillborads.ForEach( g => {	g.SetActiveRecursively(!_isFront); } );
		}

	}
}

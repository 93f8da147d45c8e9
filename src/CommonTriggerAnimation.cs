/*
 * Plays a named clip on the required Animation component when the object starts and each time it
 * is enabled.
 */
using UnityEngine;

[RequireComponent(typeof( Animation ))]
public class CommonTriggerAnimation : MonoBehaviour {
	// Inspector
	[SerializeField]
	private string			_start;

	[SerializeField]
	private string			_onEnabled;

	[SerializeField]
	private string			_onDisable;

	void Start()
	{
		// An empty name skips playback.
		if (_start != string.Empty)
			animation.Play(_start);
	}

	void OnEnable()
	{
		if (_onEnabled != string.Empty)
			animation.Play(_onEnabled);
	}

	void OnDisable()
	{

	}
}

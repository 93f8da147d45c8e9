using UnityEngine;
using System;
using System.Linq;

public class TweenVolumeEnabled : UITweener
{
	public float from;
	public float to = 1f;

	AudioSource mSource;

	/// <summary>
	/// Object's cachedAudioSource. If you access cachedAudioSource often, it's better to use this variable rather than .cachedAudioSource property
	/// </summary>

	public AudioSource audioSource
	{
		get
		{
			if (mSource == null)
			{
				mSource = audio;

				if (mSource == null)
				{
					mSource = GetComponentInChildren<AudioSource>();

					if (mSource == null)
					{
						enabled = false;
					}
				}
			}
			return mSource;
		}
	}

	/// <summary>
	/// Audio volume property affects the AudioSource volume.
	/// </summary>

	public float volume { get { return audioSource.volume; } set { audioSource.volume = value; } }

	/// <summary>
	/// Writes a straight blend of from and to. At factor 0.5 with from 0 and to 1, volume is 0.5.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) { volume = from * (1f - factor) + to * factor; }
}

using System.Collections.Generic;

/// <summary>
/// スプライトスタジオの各キャラクター情報を扱います.
/// </summary>
public class SSUnitInfo
{
	/// <summary>
	/// The triggerframes.
	/// </summary>
	Dictionary<string, float> triggerframes;

	/// <summary>
	/// Initializes a new instance of the <see cref="SSUnitInfo"/> class.
	/// </summary>
	public SSUnitInfo ()
	{
		triggerframes = new Dictionary<string, float>();
	}

	/// <summary>
	/// Adds the trigger frame.
	/// </summary>
	/// <param name='key'>
	/// Key.
	/// </param>
	/// <param name='frame'>
	/// Frame.
	/// </param>
	public void AddTriggerFrame(string key, float frame)
	{
		// Frames of zero or below are ignored, so GetTriggerFrame keeps returning its 256 default
		// for that key.
		if(frame > 0) {
			if(triggerframes == null) {
				triggerframes = new System.Collections.Generic.Dictionary<string, float>();
			}
			// For a duplicate key the last value wins.
			if(triggerframes.ContainsKey(key)) {
				triggerframes[key] = frame;
			}
			else {
				triggerframes.Add(key, frame);
				
			}
		}
	}
	/// <summary>
	/// Gets the trigger frame.
	/// </summary>
	/// <returns>
	/// The trigger frame.
	/// </returns>
	/// <param name='motion'>
	/// Motion.
	/// </param>
	public float GetTriggerFrame(string motion)
	{
		if(triggerframes != null && triggerframes.ContainsKey(motion)) {
			return triggerframes[motion];
		} else {
			// 256 is the fallback for a motion with no trigger frame, or for an empty map.
			return 256f;
		}
	}
	/// <summary>
	/// Gets the trigger frame list.
	/// </summary>
	/// <returns>
	/// The trigger frame list.
	/// </returns>
	public Dictionary<string, float> GetTriggerFrameList()
	{
		// This returns the live dictionary, not a copy.
		return triggerframes;
	}
}

/*
 * Shows an integer as a row of digit sprites, one DamageNumber per character, centred on this
 * object. Assigning value rebuilds the row through Initialize, and isDisapper must be set
 * beforehand for fade components to be added. PlayAnimation then reveals the digits one after
 * another and starts their DisappearIcon countdowns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageNumbers : MonoBehaviour
{
	[SerializeField]
	private DamageNumber numberPrefab = null;

	private List<DamageNumber> numbers = new List<DamageNumber>();

	private long _value = 0;

	private float duration = 1;
	public bool isDisapper;

	/// <summary>
	/// Every assignment, even of the same value, destroys and recreates all digit objects.
	/// </summary>
	public long value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
			Initialize();
		}
	}

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{

	}

	void OnEnable()
	{
		// Hides any existing digits each time the object is enabled; Unity reports destroyed
		// objects as null, so those are skipped.
		foreach (var number in numbers)
		{
			if(number != null)
			{
				number.gameObject.SetActiveRecursively(false);
			}
		}
	}

	void Initialize()
	{
		for (int i = 0; i < numbers.Count; i++)
		{
			// DestroyImmediate removes the old digits now, so they are gone before the new ones
			// are created.
			DestroyImmediate(numbers[i].gameObject);
		}
		numbers.Clear();

		// Each character of the decimal string becomes one sprite named after it; a negative value
		// also yields a '-' sprite.
		string tempString = _value.ToString();
		int length = tempString.Length;

		float bottomTextWidth = 0;

		for (int i = 0;i < length;i++)
		{
			string _char = tempString.Substring(i, 1);

			DamageNumber number = TDGameObjectUtility.CreateObjectFromPrefab<DamageNumber>(numberPrefab, this.transform);
			number.SetSpriteName(_char);
			number.gameObject.name = string.Format("{0:D2}", i);
			numbers.Add(number);

			Vector3 localPos = number.gameObject.transform.localPosition;
			localPos.x = bottomTextWidth;
			number.gameObject.transform.localPosition = localPos;
			// Each digit advances the cursor by its sprite width minus 8, so neighbours overlap
			// slightly; three digits of width 30 sit at x 0, 22 and 44 and total 66.
			bottomTextWidth += (number.sprite.gameObject.transform.localScale.x - 8);

			if(isDisapper)
			{
				DisappearIcon numberIcon = number.gameObject.AddComponent<DisappearIcon>();
				numberIcon.direction = Vector3.zero;
				numberIcon.speed = 1f;
				numberIcon.duration = duration;
				numberIcon.sprite = number.sprite;
			}
		}

		Vector3 localPos2 = this.gameObject.transform.localPosition;
		// Shifts this object left by half the total advance to centre the row on its parent; a
		// total of 66 gives x -33.
		localPos2.x = -1.0f * (bottomTextWidth / 2);
		this.gameObject.transform.localPosition = localPos2;

		if(isDisapper)
		{
			DisappearIcon icon = this.gameObject.AddComponent<DisappearIcon>();
			icon.direction = Vector3.zero;
			icon.duration = duration;
		}
	}

	/// <summary>
	/// Hides every digit, then shows and animates them left to right, waiting wait seconds between
	/// digits when it is positive.
	/// </summary>
	public IEnumerator PlayAnimation(float wait, string clipName = "NumberAnim")
	{
		foreach (var number in numbers)
		{
			number.gameObject.SetActiveRecursively(false);
		}

		foreach (var number in numbers)
		{
			number.gameObject.SetActiveRecursively(true);
			
			Animation anime = number.sprite.animation;
			TDGameObjectUtility.PlayAnimation(anime, clipName, true, AnimationOrTween.Direction.Forward, AnimationOrTween.DisableCondition.DoNotDisable);
			
			if(wait > 0.0f)
			{
				yield return new WaitForSeconds(wait);
			}

			// Each digit's fade timer starts only after that digit has been revealed.
			var numberIcon = number.GetComponent<DisappearIcon>();
			if(numberIcon != null)
			{
				numberIcon.isCount = true;
			}
		}

		var comp = this.GetComponent<DisappearIcon>();
		if(comp != null)
		{
			comp.isCount = true;
		}

		// Yields a single frame for each digit still playing, so it ends at most one frame per
		// digit later rather than waiting for the clips to finish.
		foreach (var number in numbers)
		{
			if(number.sprite.animation.isPlaying)
			{
				yield return 0;
			}
		}
	}
}

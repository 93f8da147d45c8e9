using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the battle's windows (result, level up, friend, continue...): fades all the widgets of
/// the window in, or out and then hides the window.
/// </summary>
public class FadeWindow : MonoBehaviour
{
	/// <summary>
	/// The widgets start transparent and reach full alpha after duration seconds. Callers start
	/// this and then activate the window.
	/// </summary>
	public virtual IEnumerator CoFadein(float duration)
	{
		SetAlpha(0f);
		float time = 0f;
		while (time < duration) {
			yield return 0;
			time += Time.deltaTime;
			SetAlpha(duration > 0f ? Mathf.Clamp01(time / duration) : 1f);
		}
		SetAlpha(1f);
	}

	/// <summary>
	/// Fades the widgets to transparent over duration seconds, then hides the window and gives the
	/// widgets their alpha back for the next show.
	/// </summary>
	public virtual IEnumerator CoFadeout(float duration)
	{
		float time = 0f;
		while (time < duration) {
			SetAlpha(1f - Mathf.Clamp01(time / duration));
			yield return 0;
			time += Time.deltaTime;
		}
		SetAlpha(0f);
		gameObject.SetActiveRecursively(false);
		SetAlpha(1f);
	}

	private void SetAlpha(float alpha)
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true)) {
			widget.alpha = alpha;
		}
	}
}

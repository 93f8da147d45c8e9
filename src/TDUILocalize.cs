/*
 * Once, at Start, picks the Japanese or English string from the system language setting and
 * applies it to the widget: as text on a label, as sprite name on a sprite.
 */
using UnityEngine;

[AddComponentMenu("TD/UI/Localize"), RequireComponent(typeof(UIWidget))]
public class TDUILocalize : MonoBehaviour
{
	[SerializeField] private string _japanease = string.Empty;
	[SerializeField] private string _english = string.Empty;
	
	void Start ()
	{
		UIWidget widget = GetComponent<UIWidget>();
		UILabel label = widget as UILabel;
		UISprite sprite = widget as UISprite;
		string currentText = null;
		switch (TDSystemSetting.instance.language) {
		case TDLanguageCode.Japanease:
			currentText = _japanease;
			break;
		// Any language other than Japanese falls back to the English string.
		case TDLanguageCode.English:
		default:
			currentText = _english;
			break;
		}
		if (label != null) {
			label.text = currentText;
		} else if (sprite != null) {
			sprite.spriteName = currentText;
		}
	}
}

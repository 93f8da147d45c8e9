/// <summary>
/// オプション画面: switching its buttons on and off while it slides.
/// </summary>
public partial class S201_Option
{
	/// <summary>
	/// Enables or disables every button of the option window, hidden ones too.
	/// </summary>
	public bool buttonEnable
	{
		set
		{
			foreach (UIButton button in GetComponentsInChildren<UIButton>(true))
			{
				button.isEnabled = value;
			}
		}
	}
}

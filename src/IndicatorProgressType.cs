/// <summary>
/// Progress indicator modes start at 1, so default(0) matches neither.
/// </summary>
public enum IndicatorProgressType{
	Percentage = 1,
	Count      = 2,
}

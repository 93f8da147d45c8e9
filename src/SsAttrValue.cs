/// <summary>
/// Contract for animation attribute values: presence flag, key reference index, setter.
/// </summary>
public interface SsAttrValue {
	bool HasValue	{ get; }
	int RefKeyIndex { get; set; }
	void SetValue (
		object	v
	);
}

public interface SsAttrValueInterface {
	SsAttrValueInterface Clone();
}

public class CommonMethodChainEvent : CommonEvent
{
	/// <summary>
	/// This uses the base parameterless constructor, so type and data are null.
	/// </summary>
	public CommonMethodChainEvent()
	{
	}

    /// <summary>
    /// MethodChain
    /// </summary>
    public CommonMethodChain methodChain { get; private set; }

    /// <summary>
    /// chainData
    /// </summary>
    public object chainData { get; private set; }
}

/*
 * Wraps a protocol service as an event whose type is the service's protocolId and whose data is
 * the service itself.
 */
using ProtocolService;

/// <summary>
/// プロトコルイベント
/// </summary>
public class CommonProtocolEvent : CommonEvent
{
	public CommonProtocolEvent(ProtocolServiceBase protocolService) : base(protocolService.protocolId, protocolService)
	{
		this.protocolService = protocolService;
	}

	/// <summary>
	/// プロトコルサービス
	/// </summary>
	public ProtocolServiceBase protocolService { get; private set; }
}

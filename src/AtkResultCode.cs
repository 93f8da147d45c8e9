/// <summary>
/// Server result codes that the dialogs tell apart.
/// </summary>
public static class AtkResultCode
{
	/// <summary>
	/// The session was not accepted (ProtocolResultCode.SessionError): the status dialog then asks
	/// the player to confirm rather than reporting an error.
	/// </summary>
	public const int ER_AUTHENTICATION = (int)ProtocolResultCode.SessionError;
}

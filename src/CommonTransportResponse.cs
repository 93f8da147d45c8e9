/// <summary>
/// Values common to the responses of the game server.
/// </summary>
public class CommonTransportResponse
{
	/// <summary>
	/// A response's status: 0 is success, any other value an error the service defines.
	/// </summary>
	public enum ResponseStatus
	{
		SUCCEED = 0,
	}
}

/// <summary>
/// TDWebResrouceServer.
/// </summary>
public class TDWebResrouceServer
{
}

/// <summary>
/// TDWebScriptServer.
/// </summary>
public class TDWebScriptServer
{
}

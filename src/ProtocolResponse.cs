/// <summary>
/// 共通Response.bodyの中帒Dataが入り,パラメータが格納される。
/// </summary>
public class ProtocolResponse
{
    public long userId;
    public string session;
    public int result;
    public string date;
    public string iphoneVer;
    public string androidVer;
    public string materialVer;
    public string serverVer;
    /// <summary>
    /// Typed as object, so callers must cast it to the payload type they expect.
    /// </summary>
    public object param;
}

/*
 * Holds the service and indicator position of a failed request so TDProtocolManager.RetryRequest
 * can resend it.
 */
using ProtocolService;

public class ErrorRequest
{
    public ProtocolServiceBase service;
    public IndicatorPosition indicatorPosition;
}

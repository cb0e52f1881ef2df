/*
 * Lists resource flow directions; Undefined is zero and is the default value.
 */
namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }
}

/*
 * Lists progression statuses; Undefined is zero and is the default value.
 */
namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }
}

/*
 * Lists gender values; Undefined is zero, so it is the default value.
 */
namespace GameAnalyticsSDK
{
    public enum GAGender
    {
        Undefined,
        male,
        female
    }
}

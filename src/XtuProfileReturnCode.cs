/*
 * Outcome codes that the profile methods set through out parameters; Success is zero.
 */
namespace ProfilesApi
{
    public enum XtuProfileReturnCode
    {
        Success = 0,
        InvalidProfileID,
        FailedToGetProfile,
        ProfileNotAvailable,
        FailedToStartService,
        InitilizeMethodNotCalled,
        AccessRestricted,
    }
}

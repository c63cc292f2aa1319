/*
 * Fixed storage key names; being const, they are compiled into each caller, which needs a rebuild
 * when one changes.
 */
namespace ElleTra.Shared.Constants.Storage;

public static class StorageConstants
{
    /// <summary>Keys of the browser's local storage.</summary>
    public static class Local
    {
        public const string AuthToken = "authToken";
        public const string RefreshToken = "refreshToken";
        public const string UserImageURL = "userImageURL";
    }
}

/*
 * Tells whether the device currently has internet access, using the platform's connectivity check.
 */
namespace RenriRen.Shared.Helpers
{
    public class NetworkHelper
    {
        public static bool HasInternet => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}

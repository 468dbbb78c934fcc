// Stand-in for the Syncfusion.Licensing package (not served here): only the members this app calls.
namespace Syncfusion.Licensing;

public static class SyncfusionLicenseProvider
{
    /// <summary>Takes the call and nothing more: the stand-ins need no licence.</summary>
    public static void RegisterLicense(string licenseKey)
    {
    }
}

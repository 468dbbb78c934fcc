namespace MigrationHelpers;

/// <summary>
/// The secure storage of the app's earlier Xamarin version. Only its Android and iOS builds kept
/// one, so elsewhere there is nothing to read.
/// </summary>
public static class LegacySecureStorage
{
    public static Task<string> GetAsync(string key) => Task.FromResult<string>(null);
}

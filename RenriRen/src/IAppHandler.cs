namespace RenriRen;

/// <summary>
/// The platform's hooks into the app; the platform that starts the app registers its handler.
/// </summary>
public interface IAppHandler
{
}

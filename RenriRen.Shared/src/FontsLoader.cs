namespace RenriRen.Shared;

/// <summary>The font aliases that code sets directly.</summary>
public static class FontsLoader
{
    public const string RobotoRegular = "RobotoRegular";
}

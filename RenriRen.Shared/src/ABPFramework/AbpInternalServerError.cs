namespace AbpFramework;

/// <summary>
/// The error body of a failed server call, read as error.message. The member names are lowercase
/// as the callers write them; JSON names are matched without regard to case.
/// </summary>
public class AbpInternalServerError
{
    public AbpInternalServerErrorInfo error { get; set; }
}

public class AbpInternalServerErrorInfo
{
    public int code { get; set; }

    public string message { get; set; }

    public string details { get; set; }
}

namespace AbpFramework.Models;

/// <summary>
/// ABP's response envelope: Result on success; Error (always present) when Success is false.
/// </summary>
public class AjaxResponse<TResult>
{
    public bool Success { get; set; }

    public TResult Result { get; set; }

    public ErrorInfo Error { get; set; }

    public bool UnAuthorizedRequest { get; set; }

    public string TargetUrl { get; set; }

    /// <summary>
    /// True on every envelope the server writes, which tells it apart from a bare answer.
    /// </summary>
    public bool __abp { get; set; }
}

public class ErrorInfo
{
    public int Code { get; set; }

    public string Message { get; set; }

    public string Details { get; set; }
}

namespace AbpFramework.Models;

/// <summary>
/// Each value equals the period's length in days, for example Monthly is 30.
/// </summary>
public enum PaymentPeriodType
{
    Daily = 1,
    Weekly = 7,
    Monthly = 30,
    Annual = 365//12 month for one year
}

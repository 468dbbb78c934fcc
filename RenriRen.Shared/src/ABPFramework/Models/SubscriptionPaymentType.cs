namespace AbpFramework.Models;

/// <summary>
/// Values are implicit from 0, so reordering members changes the numbers stored or sent.
/// </summary>
public enum SubscriptionPaymentType
{
    /// <summary>
    /// System does not watch for the payments
    /// </summary>
    Manual,

    /// <summary>
    /// Payment is taken from a payment gateway.
    /// </summary>
    RecurringAutomatic,

    /// <summary>
    /// Users manually make payments.
    /// </summary>
    RecurringManual
}

/*
 * Supplies the current time and its DateTimeKind, and normalizes DateTime values.
 */
using System;

namespace AbpFramework.Interfaces;

public interface IClockProvider
{
    DateTime Now { get; }

    DateTimeKind Kind { get; }

    bool SupportsMultipleTimezone { get; }

    DateTime Normalize(DateTime dateTime);
}

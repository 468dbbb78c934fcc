using System.Collections.Generic;

namespace ABPConnector.Interfaces;

/// <summary>
/// Wraps a list result; consumers get the items as a read-only list.
/// </summary>
public interface IListResult<T>
{
    /// <summary>
    /// List of items.
    /// </summary>
    IReadOnlyList<T> Items { get; set; }
}

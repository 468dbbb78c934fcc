using ABPConnector.Interfaces;

namespace ABPConnector;

/// <summary>
/// A list answer, sent as { "items": [...] }. Items is never null: a missing list reads as empty.
/// </summary>
public class ListResultDto<T> : IListResult<T>
{
    private IReadOnlyList<T> _items;

    public IReadOnlyList<T> Items
    {
        get => _items ??= new List<T>();
        set => _items = value;
    }

    public ListResultDto()
    {
    }

    public ListResultDto(IReadOnlyList<T> items)
    {
        _items = items;
    }
}

using System.Collections.Generic;

/// <summary>
/// A list that holds at most the given number of items: adding to a full list drops the oldest
/// (first) item first.
/// </summary>
public class FixedSizeList<T> : List<T>
{
    private readonly int _maxSize;

    public FixedSizeList(int maxSize) : base(maxSize)
    {
        _maxSize = maxSize;
    }

    public new void Add(T item)
    {
        while (Count >= _maxSize && Count > 0)
        {
            RemoveAt(0);
        }

        base.Add(item);
    }
}

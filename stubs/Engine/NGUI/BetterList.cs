// Stand-in for NGUI's BetterList (not the real library): a growable array whose buffer and size are open.
public class BetterList<T>
{
	public T[] buffer;
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (buffer == null || size == buffer.Length)
		{
			T[] newList = new T[(buffer == null) ? 32 : buffer.Length * 2];
			if (buffer != null && size > 0) buffer.CopyTo(newList, 0);
			buffer = newList;
		}
		buffer[size++] = item;
	}

	/// <summary>Empties the list; the buffer is kept for reuse.</summary>
	public void Clear() { size = 0; }
}

/*
 * Priority queue backed by a list kept sorted ascending; Push re-sorts after every add, and Pop
 * and Peek take the last element, the greatest by the comparer.
 */
using System.Collections.Generic;
namespace Belvevik.StateManager.Collections {
    public class PriorityQueue<T> {
	public PriorityQueue() {
	    _queue = new List<T>();
	    _comparer = null;
	}

	public PriorityQueue(IComparer<T> comparer) {
	    _queue = new List<T>();
	    _comparer = comparer;
	}

	public PriorityQueue(IComparer<T> comparer, int capacity) {
	    _queue = new List<T>(capacity);
	    _comparer = comparer;
	}

	public int Count {
	    get {
		return _queue.Count;
	    }
	}

	/// <summary>
	/// Without a comparer, Comparer&lt;T&gt;.Default is used and throws if T is not comparable.
	/// List.Sort is unstable, so equal items may change order; pushing 3, 1, 2 gives [1, 2, 3] and
	/// Pop returns 3 then 2.
	/// </summary>
	public void Push(T item) {
	    _queue.Add (item);
	    if( _comparer != null) {
		_queue.Sort (_comparer);
	    } else {
		_queue.Sort ();
	    }
	}

	/// <summary>
	/// On an empty queue the index is -1 and the list throws ArgumentOutOfRangeException; Peek does
	/// the same.
	/// </summary>
	public T Pop() {
	    T item = _queue [this.Count - 1];
	    _queue.RemoveAt (this.Count - 1);
	    return item;
	}

	public T Peek() {
	    return _queue [this.Count - 1];
	}

	public bool Contains(T item) {
	    return _queue.Contains (item);
	}

	public void Clear() {
	    _queue.Clear ();
	}

	public IEnumerator<T> GetEnumerator() {
            return (IEnumerator<T>)_queue.GetEnumerator();
	}

	private List<T> _queue;
	private IComparer<T> _comparer;
    }
}

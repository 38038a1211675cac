/*
 * Wraps a Queue<T> with a single lock taken on every access and offers only Enqueue and Peek. Peek
 * on an empty queue returns default(T) instead of throwing.
 */
using System.Collections.Generic;

public class ConcurrentQueue<T>
{
    private Queue<T> queue;
    private readonly object syncLock = new object();

    public ConcurrentQueue()
    {
        queue = new Queue<T> ();
    }

    public T Peek ()
    {
        lock (syncLock) {
            if (queue.Count == 0) {
                return default (T);
            }
            return queue.Peek ();
        }
    }

    public void Enqueue (T obj)
    {
        lock (syncLock) {
            queue.Enqueue (obj);
        }
    }
}

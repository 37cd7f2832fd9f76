/*
 * Yields every element except the last count ones, buffering count items in a queue so the source
 * is enumerated only once. With a count of 0, every element is yielded; if the count exceeds the
 * source length, nothing is yielded.
 */
using System.Collections.Generic;

namespace Service.Device.Extensions.UCBCommands
{
    public static class Extensions
    {
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source, int count)
        {
            var queue = new Queue<T>();
            using (var e = source.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    // Once the queue holds count items, each new element is enqueued and the
                    // oldest is yielded; for [1,2,3,4] with count 2 this yields 1 and 2, and 3 and
                    // 4 stay queued.
                    if (queue.Count == count)
                    {
                        do
                        {
                            queue.Enqueue(e.Current);
                            yield return queue.Dequeue();
                        }
                        while (e.MoveNext());
                    }
                    else
                    {
                        queue.Enqueue(e.Current);
                    }
                }
            }
        }
    }
}

using System.Collections.Concurrent;

internal static class QueueHelper
{
	/// <summary>
	/// Drops every item still in the queue.
	/// </summary>
	public static void Clear<T>(ConcurrentQueue<T> queue)
	{
		T item;
		while (queue.TryDequeue(out item))
		{
		}
	}
}

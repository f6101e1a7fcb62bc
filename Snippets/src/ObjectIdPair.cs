/// <summary>
/// Statement parameters: an object key and a sync queue ID, named as the statement's placeholders.
/// </summary>
internal sealed class ObjectIdPair<T1, T2>
{
	public ObjectIdPair(T1 key, T2 queueID)
	{
		this.key = key;
		this.queueID = queueID;
	}

	public T1 key { get; }
	public T2 queueID { get; }
}

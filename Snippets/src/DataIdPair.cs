/// <summary>
/// Statement parameters: serialized item data and a sync queue ID, named as the statement's
/// placeholders.
/// </summary>
internal sealed class DataIdPair<T1, T2>
{
	public DataIdPair(T1 item, T2 queueID)
	{
		this.item = item;
		this.queueID = queueID;
	}

	public T1 item { get; }
	public T2 queueID { get; }
}

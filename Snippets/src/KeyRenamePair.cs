/// <summary>
/// Statement parameters: an old and a new key, named as the statement's placeholders.
/// </summary>
internal sealed class KeyRenamePair<T1, T2>
{
	public KeyRenamePair(T1 oldKey, T2 newKey)
	{
		this.oldKey = oldKey;
		this.newKey = newKey;
	}

	public T1 oldKey { get; }
	public T2 newKey { get; }
}

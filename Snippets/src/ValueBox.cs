/// <summary>
/// A single value as a statement parameter object: the statement names it @Value.
/// </summary>
internal sealed class ValueBox<T>
{
	public ValueBox(T value)
	{
		Value = value;
	}

	public T Value { get; }
}

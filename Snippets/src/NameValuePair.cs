/// <summary>
/// Holds a name and value pair, with optional extra data kept alongside it. The setters do not
/// check their input, so any field can be null.
/// </summary>
public sealed class NameValuePair
{
	private string _name;
	private string _value;
	private object _data;

	/// <summary>
	/// Creates a new instance of the name and value pair.
	/// </summary>
	/// <param name="pName">The name.</param>
	/// <param name="pValue">The value.</param>
	/// <param name="pData"></param>
	public NameValuePair(string pName, string pValue, object pData)
	{
		SetName(pName);
		SetValue(pValue);
		SetData(pData);
	}

	public string GetName()
	{
		return _name;
	}

	public void SetName(string pValue)
	{
		_name = pValue;
	}

	public string GetValue()
	{
		return _value;
	}

	public void SetValue(string pValue)
	{
		_value = pValue;
	}

	public object GetData()
	{
		return _data;
	}

	public void SetData(object pValue)
	{
		_data = pValue;
	}
}

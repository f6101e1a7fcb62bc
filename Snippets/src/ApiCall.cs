/// <summary>
/// Holds a command name or SQL text and its argument for the data store's ExecuteCommands; the
/// empty constructor leaves both null.
/// </summary>
internal sealed class ApiCall
{
	private string _methodName;
	private object _argument;

	public ApiCall()
	{
	}

	public ApiCall(string methodName, object argument)
	{
		SetMethodName(methodName);
		SetArgument(argument);
	}

	public string GetMethodName()
	{
		return _methodName;
	}

	public void SetMethodName(string methodName)
	{
		_methodName = methodName;
	}

	public object GetArgument()
	{
		return _argument;
	}

	public void SetArgument(object argument)
	{
		_argument = argument;
	}
}

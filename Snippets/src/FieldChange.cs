/// <summary>
/// One name/value pair of a request: a form field, a query parameter or an OAuth parameter.
/// </summary>
internal sealed class FieldChange
{
    public FieldChange(string name, string value)
    {
        Name = name;
        Value = value;
    }

    public string Name { get; set; }

    public string Value { get; set; }
}

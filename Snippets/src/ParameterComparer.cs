using System.Collections.Generic;

/// <summary>
/// Order of the parameters in an OAuth signature base string: by name, then by value, ordinal.
/// </summary>
internal sealed class ParameterComparer : IComparer<FieldChange>
{
    public int Compare(FieldChange x, FieldChange y)
    {
        int byName = string.CompareOrdinal(x.Name, y.Name);
        return byName != 0 ? byName : string.CompareOrdinal(x.Value, y.Value);
    }
}

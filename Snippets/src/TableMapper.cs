using System;
using System.Reflection;

/// <summary>
/// Maps one column to the property of the same meaning.
/// </summary>
internal sealed class TableMapper : Dapper.SqlMapper.IMemberMap {
    public TableMapper(string columnName, PropertyInfo property) {
        ColumnName = columnName;
        Property = property;
    }

    public string ColumnName { get; private set; }

    public Type MemberType {
        get { return Property.PropertyType; }
    }

    public PropertyInfo Property { get; private set; }

    public FieldInfo Field {
        get { return null; }
    }

    public ParameterInfo Parameter {
        get { return null; }
    }
}

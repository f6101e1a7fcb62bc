/*
 * Dapper type map for one type that resolves each column name to a property through a
 * caller-supplied function. Objects are always built through the parameterless constructor,
 * mapping constructor parameters is not supported, and a column the resolver cannot match gives
 * null.
 */
using System;
using System.Reflection;

public sealed class TypeMemberMapper : Dapper.SqlMapper.ITypeMap {
    private readonly Type _Type;

    private readonly Func<Type, string, PropertyInfo> _propertyResolver;

    public TypeMemberMapper(Type type, Func<Type, string, PropertyInfo> propertyResolver) {
        if(type == null)
            throw new ArgumentNullException(StringTable.Get(-644040749));
        if(propertyResolver == null)
            throw new ArgumentNullException(StringTable.Get(-644040730));

        this._Type = type;
        this._propertyResolver = propertyResolver;
    }

    #region ITypeMap Members

    public ConstructorInfo FindConstructor(string[] propertyNames, Type[] args) {
        // Ignores the column names and types; GetConstructor returns null when the type has no
        // public parameterless constructor.
        return _Type.GetConstructor(new Type[0]);
    }

    public ConstructorInfo FindExplicitConstructor() {
        return null;
    }

    public Dapper.SqlMapper.IMemberMap GetConstructorParameter(ConstructorInfo cInfo, string propertyName) {
        throw new NotSupportedException();
    }

    public Dapper.SqlMapper.IMemberMap GetMember(string propertyName) {
        PropertyInfo pi = _propertyResolver.Invoke(_Type, propertyName);
        if(pi == null)
            return null;
        return new TableMapper(propertyName, pi); ;
    }

    #endregion
}

/*
 * Converts contract objects to and from flat lists of named string values. The static constructor
 * reflects over five contract types once and caches, for each type, the properties that carry a
 * DataMemberAttribute; every other method reads that cache and throws for any type not registered
 * there. On the way out, BuildChangeList, BuildFieldEditList and BuildHeaderFields produce
 * FieldChange entries through ToFieldChanges and FormatValue, which flatten arrays into one entry
 * per element. On the way in, ApplyValues sets properties on an object, while ApplyValuesToEntity
 * writes through an EntityContext. ConvertValue turns the incoming strings back into each
 * property's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Snippets.Storage.Entities.Models;
using Snippets.Sync.DataContracts;
using Snippets.Sync.SyncQueueSerialization;

internal static class DataContractMapper
{
    /// <summary>
    /// Maps a contract type to its attributed properties, each paired with its DataMemberAttribute;
    /// it is filled only by the static constructor and only read afterwards.
    /// </summary>
    private static readonly Dictionary<Type, Dictionary<PropertyInfo, DataMemberAttribute>> contractMembers;

    /// <summary>
    /// Only the five types registered here can be mapped; GetMembers throws NotImplementedException
    /// for any other type.
    /// </summary>
    static DataContractMapper()
    {
        contractMembers = new Dictionary<Type, Dictionary<PropertyInfo, DataMemberAttribute>>();
        RegisterContract(typeof(LabelContract));
        RegisterContract(typeof(HighlightContract));
        RegisterContract(typeof(LicenseContract));
        RegisterContract(typeof(SidebarItemContract));
        RegisterContract(typeof(SnippetContract));
    }

    private static void RegisterContract(Type contractType)
    {
        // Properties without a DataMemberAttribute are left out here, so the mapper never reads or
        // writes them.
        var properties = contractType.GetProperties();
        var members = new Dictionary<PropertyInfo, DataMemberAttribute>();

        foreach (var property in properties)
        {
            var attribute = Attribute.GetCustomAttribute(property, typeof(DataMemberAttribute));
            if (attribute != null)
            {
                members.Add(property, (DataMemberAttribute)attribute);
            }
        }

        // Indexer assignment means a second registration of the same type replaces the first
        // instead of throwing.
        contractMembers[contractType] = members;
    }

    private static Dictionary<PropertyInfo, DataMemberAttribute> GetMembers(Type contractType)
    {
        Dictionary<PropertyInfo, DataMemberAttribute> members;
        if (!contractMembers.TryGetValue(contractType, out members))
        {
            throw new NotImplementedException(string.Format(StringTable.wd(-644028150), contractType.Name));
        }

        return members;
    }

    private static string GetDataMemberName(Type contractType, string propertyName)
    {
        // Looks the member up by CLR property name and returns its data member name; First throws
        // InvalidOperationException when no attributed property has that name.
        return GetMembers(contractType).First(member => member.Key.Name == propertyName).Value.Name;
    }

    /// <summary>
    /// The result starts with a timestamp entry, followed by each member's entries. A member is
    /// kept if it is required, or if its value is non-null and not an empty array. For example, an
    /// optional null string and an optional empty array are both dropped, while a required null
    /// yields one empty-valued entry.
    /// </summary>
    public static List<FieldChange> BuildChangeList(object entity, DateTime timestamp)
    {
        if (entity == null)
        {
            throw new ArgumentNullException(StringTable.wd(-644032824));
        }

        var changes = new List<FieldChange>();

        // The timestamp goes through FormatValue, so it is sent as Unix time.
        changes.Add(new FieldChange(StringTable.wd(-644032803), FormatValue(timestamp)));

        foreach (var member in GetMembers(entity.GetType()))
        {
            var property = member.Key;
            var dataMember = member.Value;

            var value = property.GetValue(entity, null);
            var fieldChanges = ToFieldChanges(dataMember.Name, value);

            // && binds tighter than ||, so IsRequired alone is enough to include the member.
            if (dataMember.IsRequired || value != null && (!(value is Array) || ((Array) value).Length != 0))
            {
                changes.AddRange(fieldChanges);
            }
        }

        return changes;
    }

    /// <summary>
    /// Edits name CLR properties, which are translated to data member names; an unknown field name
    /// throws from First in GetDataMemberName.
    /// </summary>
    public static List<FieldChange> BuildFieldEditList(Type contractType, string key, FieldEditActionContainer container, DateTime timestamp)
    {
        var changes = new List<FieldChange>();

        changes.Add(new FieldChange(StringTable.wd(-644041698), key));
        changes.Add(new FieldChange(StringTable.wd(-644032803), FormatValue(timestamp)));

        foreach (var edit in container.Edits)
        {
            var dataMemberName = GetDataMemberName(contractType, edit.FieldName);
            changes.AddRange(ToFieldChanges(dataMemberName, edit.NewValue));
        }

        return changes;
    }

    /// <summary>
    /// Produces the same two leading entries, key then timestamp, that BuildFieldEditList starts
    /// with.
    /// </summary>
    public static List<FieldChange> BuildHeaderFields(string key, DateTime timestamp)
    {
        return new List<FieldChange>
        {
            new FieldChange(StringTable.wd(-644041698), key),
            new FieldChange(StringTable.wd(-644032803), FormatValue(timestamp))
        };
    }

    /// <summary>
    /// An array of three items gives three entries under the same name. A non-array value,
    /// including null, gives exactly one entry.
    /// </summary>
    private static IEnumerable<FieldChange> ToFieldChanges(string name, object value)
    {
        var changes = new List<FieldChange>();
        if (value != null && value.GetType().IsArray)
        {
            var items = (Array) value;
            if (items.Length > 0)
            {
                foreach (var item in items)
                {
                    changes.Add(new FieldChange(name, FormatValue(item)));
                }
            }
            else
            {
                // An empty array still produces one entry with an empty value, so a required empty
                // array field is still present in the list.
                changes.Add(new FieldChange(name, string.Empty));
            }
        }
        else
        {
            changes.Add(new FieldChange(name, FormatValue(value)));
        }

        return changes;
    }

    /// <summary>
    /// Null becomes the empty string, and numbers and strings use ToString. Booleans and DateTimes
    /// are handled specially, and any other type throws NotImplementedException.
    /// </summary>
    private static string FormatValue(object value)
    {
        if (value == null)
        {
            return string.Empty;
        }

        var type = value.GetType();

        if (type == typeof(int) || type == typeof(int?) || type == typeof(long) || type == typeof(long?) || type == typeof(string))
        {
            return value.ToString();
        }

        if (type == typeof(bool) || type == typeof(bool?))
        {
            // bool.ToString gives "True" or "False", so lowercasing yields "true" or "false".
            return value.ToString().ToLower();
        }

        if (type == typeof(DateTime))
        {
            // For example, the Unix epoch itself would format as "0", assuming UnixTimeConverter
            // counts from the epoch.
            return UnixTimeConverter.ToUnixTime((DateTime) value).ToString();
        }

        if (type == typeof(DateTime?))
        {
            return UnixTimeConverter.ToNullableUnixTime((DateTime?) value).ToString();
        }

        throw new NotImplementedException(string.Format(StringTable.wd(-644032792), type, value));
    }

    /// <summary>
    /// Incoming names are matched against data member names, not property names. Unknown names are
    /// logged and skipped, and matched values are converted to the property type and then set
    /// through reflection.
    /// </summary>
    public static void ApplyValues(object entity, ChangeItems changes)
    {
        var members = GetMembers(entity.GetType());

        foreach (var change in changes.bpg())
        {
            var fieldName = change.Key;
            var value = change.Value;

            // When nothing matches, FirstOrDefault on the dictionary returns a default pair whose
            // Key is null, which is what the next check detects.
            var member = members.FirstOrDefault(candidate => candidate.Value.Name == fieldName);
            if (member.Key == null)
            {
                Logger.bau(StringTable.wd(-644032858), fieldName);
                continue;
            }

            member.Key.SetValue(entity, ConvertValue(value, member.Key.PropertyType), null);
        }
    }

    /// <summary>
    /// Uses the same matching as ApplyValues, but writes each value through the context for
    /// snippetKey instead of onto an object. For SnippetContract, two properties, matched by name,
    /// are treated as link sets to a SidebarItem and a Label. Current links whose Key1 is
    /// snippetKey are compared with the requested keys: with current {a,b} and requested {b,c}, a
    /// is removed, c is added and b is left alone.
    /// </summary>
    public static void ApplyValuesToEntity<TEntity>(EntityContext context, Type contractType, string snippetKey, ChangeItems changes) where TEntity : class, IEntity
    {
        var members = GetMembers(contractType);

        foreach (var change in changes.bpg())
        {
            var fieldName = change.Key;
            var value = change.Value;

            var member = members.FirstOrDefault(candidate => candidate.Value.Name == fieldName);
            if (member.Key == null)
            {
                Logger.bau(StringTable.wd(-644032858), fieldName);
                continue;
            }

            if (contractType == typeof(SnippetContract) && member.Key.Name == StringTable.wd(-644027897))
            {
                // Reads the existing links from the repository. Only the keys that differ from the
                // request are touched through the context.
                var currentSidebarKeys = ServiceLocator.Resolve<LinkRepository>().__nbdf1d62b78ac53191060d3da<Snippet, SidebarItem>()
                    .Where(link => link.Key1 == snippetKey).Select(link => link.Key2).ToArray<string>();
                // The cast works because ConvertValue turns an object[] into a string[], or
                // returns a string[] unchanged.
                var requestedSidebarKeys = (string[]) ConvertValue(value, member.Key.PropertyType);

                foreach (
                    var removedKey in
                        currentSidebarKeys.Where(key => !requestedSidebarKeys.Contains(key)))
                {
                    context.__n4182c33e6142617e23f86f9f<Snippet, SidebarItem>(snippetKey, removedKey);
                }

                foreach (
                    var addedKey in
                        requestedSidebarKeys.Where(key => !currentSidebarKeys.Contains(key)))
                {
                    context.__n94c8122ba022325bdaf3b3ba<Snippet, SidebarItem>(snippetKey, addedKey);
                }

                // Skipping here keeps link members from also being written as plain field values
                // further down.
                continue;
            }

            if (contractType == typeof(SnippetContract) && member.Key.Name == StringTable.wd(-644027786))
            {
                var currentLabelKeys = ServiceLocator.Resolve<LinkRepository>().__nbdf1d62b78ac53191060d3da<Snippet, Label>()
                    .Where(link => link.Key1 == snippetKey).Select(link => link.Key2).ToArray<string>();
                var requestedLabelKeys = (string[]) ConvertValue(value, member.Key.PropertyType);

                foreach (
                    var removedKey in
                        currentLabelKeys.Where(key => !requestedLabelKeys.Contains(key)))
                {
                    context.__n4182c33e6142617e23f86f9f<Snippet, Label>(snippetKey, removedKey);
                }

                foreach (
                    var addedKey in
                        requestedLabelKeys.Where(key => !currentLabelKeys.Contains(key)))
                {
                    context.__n94c8122ba022325bdaf3b3ba<Snippet, Label>(snippetKey, addedKey);
                }

                continue;
            }

            // For the remaining SnippetContract members, four property names are converted from
            // Unix time, two as long and two as long?. Two more pass through
            // ObjectIdConverter.bag.
            var converted = ConvertValue(value, member.Key.PropertyType);

            object result;
            if (contractType == typeof(SnippetContract))
            {
                var propertyName = member.Key.Name;
                if (propertyName == StringTable.wd(-644032925) || propertyName == StringTable.wd(-644032909))
                {
                    // The unboxing cast needs converted to be a boxed long, which ConvertValue
                    // produces for a long-typed property.
                    result = UnixTimeConverter.FromUnixTime((long) converted);
                }
                else if (propertyName == StringTable.wd(-644045342) || propertyName == StringTable.wd(-644032994))
                {
                    result = UnixTimeConverter.FromNullableUnixTime((long?) converted);
                }
                else if (propertyName == StringTable.wd(-644032984))
                {
                    result = ObjectIdConverter.bag((string) converted);
                }
                else if (propertyName == StringTable.wd(-644044578))
                {
                    // Unlike the previous branch, a null value here is replaced with an empty
                    // string before it reaches bag.
                    result = ObjectIdConverter.bag((string) converted ?? string.Empty);
                }
                else
                {
                    result = converted;
                }
            }
            else
            {
                result = converted;
            }

            // The field is written under the CLR property name, not the data member name.
            context.__n0a67987cefec116196ae01c5<TEntity>(snippetKey, member.Key.Name, result);
        }
    }

    /// <summary>
    /// Null stays null, and a value already of the target type is returned as is. Strings are
    /// parsed into int, long or bool, with the empty string becoming null only for the nullable
    /// targets. For example, "42" to long? gives 42L and "" to long? gives null, while "" to int
    /// reaches int.Parse, which throws FormatException.
    /// </summary>
    private static object ConvertValue(object value, Type targetType)
    {
        if (value == null)
        {
            return null;
        }

        if (value.GetType() == targetType)
        {
            return value;
        }

        // Cast<string> throws InvalidCastException if any element is not a string.
        if (value is object[])
        {
            var items = (object[]) value;
            return items.Cast<string>().ToArray();
        }

        var text = value as string;
        if (text != null)
        {
            if (targetType == typeof(string))
            {
                return text;
            }

            if (targetType == typeof(int) || targetType == typeof(int?))
            {
                // The empty-string check comes before parsing because int.Parse rejects the empty
                // string.
                if (text == string.Empty && targetType == typeof(int?))
                {
                    return null;
                }

                return int.Parse(text);
            }

            if (targetType == typeof(long) || targetType == typeof(long?))
            {
                if (text == string.Empty && targetType == typeof(long?))
                {
                    return null;
                }

                return long.Parse(text);
            }

            if (targetType == typeof(bool) || targetType == typeof(bool?))
            {
                if (text == string.Empty && targetType == typeof(bool?))
                {
                    return null;
                }

                // Two string table values map straight to true and false; any other text goes to
                // bool.Parse, which throws FormatException unless it reads as true or false.
                if (text == StringTable.wd(-644032962))
                {
                    return true;
                }

                if (text == StringTable.wd(-644032970))
                {
                    return false;
                }

                return bool.Parse(text.ToLower());
            }
        }

        // Also reached for a non-string, non-array value whose type differs from the target.
        throw new NotImplementedException(string.Format(StringTable.wd(-644032562), targetType, value));
    }
}

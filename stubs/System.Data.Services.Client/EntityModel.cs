// Stand-in for System.Data.Services.Client (the OData client): reads the shape of the generated
// entity classes by reflection (plain values, navigation references, navigation collections) and
// turns entities into JSON rows and rows back into entities.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace System.Data.Services.Client
{
    /// <summary>
    /// Judges entity shape only by reflection over the CLR classes. A class-typed property with a
    /// parameterless constructor counts as a navigation reference, and a collection of such types
    /// as a navigation collection; no service metadata is consulted. Rows are Json.NET objects,
    /// with dates left as strings on parse, and fields starting with two underscores hold
    /// bookkeeping that CopyValues skips.
    /// </summary>
    internal static class EntityModel
    {
        /// <summary>Row fields that carry the service's bookkeeping, not entity values.</summary>
        internal const string KeyField = "__key";
        internal const string SetField = "__set";
        internal const string TypeField = "__type";

        internal static readonly JsonSerializer Json = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
            DateParseHandling = DateParseHandling.None,
        });

        internal static bool IsScalar(Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
        }

        internal static IEnumerable<PropertyInfo> Properties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead);
        }

        internal static IEnumerable<PropertyInfo> ScalarProperties(Type type)
        {
            return Properties(type).Where(p => IsScalar(p.PropertyType));
        }

        /// <summary>Element type of a navigation collection property, or null for anything else.</summary>
        internal static Type CollectionElementType(Type type)
        {
            if (type == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(type))
            {
                return null;
            }
            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (enumerable == null)
            {
                return null;
            }
            var element = enumerable.GetGenericArguments()[0];
            return IsEntityType(element) ? element : null;
        }

        internal static bool IsEntityType(Type type)
        {
            return type.IsClass && !IsScalar(type) && !typeof(IEnumerable).IsAssignableFrom(type)
                && type.GetConstructor(Type.EmptyTypes) != null;
        }

        internal static bool IsReferenceNavigation(PropertyInfo property)
        {
            return !IsScalar(property.PropertyType) && IsEntityType(property.PropertyType);
        }

        internal static PropertyInfo Property(Type type, string name)
        {
            return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>The entity's Id as a string, or null when it has none or it is empty.</summary>
        internal static string IdOf(object entity)
        {
            var id = Property(entity.GetType(), "Id");
            if (id == null)
            {
                return null;
            }
            var value = id.GetValue(entity, null);
            if (value == null || (value is Guid && (Guid)value == Guid.Empty))
            {
                return null;
            }
            return Convert.ToString(value, Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The entity's plain values as a JSON row.</summary>
        internal static JObject ToRow(object entity)
        {
            var row = new JObject();
            foreach (var property in ScalarProperties(entity.GetType()))
            {
                var value = property.GetValue(entity, null);
                row[property.Name] = value == null ? JValue.CreateNull() : JToken.FromObject(value, Json);
            }
            return row;
        }

        /// <summary>Copies a row's plain values onto an entity; fields the type lacks are skipped.</summary>
        internal static void CopyValues(JObject row, object entity)
        {
            var type = entity.GetType();
            foreach (var field in row.Properties())
            {
                if (field.Name.StartsWith("__", StringComparison.Ordinal))
                {
                    continue;
                }
                var property = Property(type, field.Name);
                if (property == null || !property.CanWrite || !IsScalar(property.PropertyType))
                {
                    continue;
                }
                property.SetValue(entity, ToValue(field.Value, property.PropertyType), null);
            }
        }

        internal static object ToValue(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            return token.ToObject(type, Json);
        }

        /// <summary>
        /// Builds an object of the given type from a service answer: a plain value, or an entity row
        /// with its expanded related rows nested under their navigation names. Every entity built is
        /// reported with its row so the context can track it.
        /// </summary>
        internal static object Materialize(Type type, JToken token, List<KeyValuePair<object, JObject>> built)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return ToValue(token, type);
            }
            if (IsScalar(type) || !(token is JObject))
            {
                return token.ToObject(type, Json);
            }
            var row = (JObject)token;
            var entity = Activator.CreateInstance(type);
            CopyValues(row, entity);
            built.Add(new KeyValuePair<object, JObject>(entity, row));
            foreach (var field in row.Properties())
            {
                var property = Property(type, field.Name);
                if (property == null || IsScalar(property.PropertyType))
                {
                    continue;
                }
                var elementType = CollectionElementType(property.PropertyType);
                if (elementType != null && field.Value is JArray)
                {
                    var collection = property.GetValue(entity, null);
                    if (collection == null && property.CanWrite)
                    {
                        collection = Activator.CreateInstance(property.PropertyType);
                        property.SetValue(entity, collection, null);
                    }
                    var add = collection == null ? null : collection.GetType().GetMethod("Add", new[] { elementType });
                    if (add == null)
                    {
                        continue;
                    }
                    foreach (var item in (JArray)field.Value)
                    {
                        add.Invoke(collection, new[] { Materialize(elementType, item, built) });
                    }
                }
                else if (IsReferenceNavigation(property) && property.CanWrite && field.Value is JObject)
                {
                    property.SetValue(entity, Materialize(property.PropertyType, field.Value, built), null);
                }
            }
            return entity;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Maps an object to a property-list dictionary and back: each public field and read-write
    /// property is a key of its own name. Enums are stored as integers, lists and arrays as
    /// NSArray, other objects as nested dictionaries; null members are left out.
    /// </summary>
    public class PListSerializer
    {
        public void Serialize(NSDictionary dictionary, Type type, object content)
        {
            foreach (MemberInfo member in Members(type))
            {
                object value = ToPList(member is FieldInfo ? ((FieldInfo)member).GetValue(content) : ((PropertyInfo)member).GetValue(content));
                if (value != null)
                {
                    dictionary[member.Name] = value;
                }
            }
        }

        public object Deserialize(NSDictionary dictionary, Type type)
        {
            object content = Activator.CreateInstance(type);
            this.Deserialize(dictionary, content, type);
            return content;
        }

        /// <summary>
        /// Sets the members whose keys are present; the others keep their values.
        /// </summary>
        public void Deserialize(NSDictionary dictionary, object content, Type type)
        {
            foreach (MemberInfo member in Members(type))
            {
                object value;
                if (!dictionary.TryGetValue(member.Name, out value))
                {
                    continue;
                }
                if (member is FieldInfo)
                {
                    ((FieldInfo)member).SetValue(content, this.FromPList(value, ((FieldInfo)member).FieldType));
                }
                else
                {
                    ((PropertyInfo)member).SetValue(content, this.FromPList(value, ((PropertyInfo)member).PropertyType));
                }
            }
        }

        private static IEnumerable Members(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                yield return field;
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    yield return property;
                }
            }
        }

        private object ToPList(object value)
        {
            if (value is Enum)
            {
                return Convert.ToInt64(value);
            }
            if (value == null || value is byte[] || value is IConvertible)
            {
                return value;
            }
            if (value is IList)
            {
                NSArray array = new NSArray();
                foreach (object item in (IList)value)
                {
                    if (item != null)
                    {
                        array.Add(this.ToPList(item));
                    }
                }
                return array;
            }
            NSDictionary dictionary = new NSDictionary();
            this.Serialize(dictionary, value.GetType(), value);
            return dictionary;
        }

        private object FromPList(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (value is NSArray)
            {
                NSArray array = (NSArray)value;
                if (type.IsArray)
                {
                    Array items = Array.CreateInstance(type.GetElementType(), array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        items.SetValue(this.FromPList(array[i], type.GetElementType()), i);
                    }
                    return items;
                }
                // A list typed by an interface (IList<T>, IEnumerable<T>) is filled as a List<T>.
                Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                IList list = (IList)Activator.CreateInstance(type.IsInterface ? typeof(List<>).MakeGenericType(itemType) : type);
                foreach (object item in array)
                {
                    list.Add(this.FromPList(item, itemType));
                }
                return list;
            }
            if (value is NSDictionary)
            {
                return this.Deserialize((NSDictionary)value, type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}

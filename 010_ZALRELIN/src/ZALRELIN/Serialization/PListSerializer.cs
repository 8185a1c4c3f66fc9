using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

namespace ZALRELIN.Serialization
{
	/// <summary>
	/// Copies an object's public fields and writable properties to the keys of the same name of a
	/// property-list dictionary and back. Nested objects become dictionaries, arrays become
	/// NSArrays and enums their numbers; null values, [XmlIgnore] members and values equal to their
	/// [DefaultValue] are left out, and a missing key leaves its member as it is.
	/// </summary>
	public class PListSerializer
	{
		public void Serialize(NSDictionary plist, Type type, object content)
		{
			if (content == null)
				return;
			foreach (MemberInfo member in GetMembers(type))
			{
				object value = GetValue(member, content);
				DefaultValueAttribute defaultValue = (DefaultValueAttribute)Attribute.GetCustomAttribute(member, typeof(DefaultValueAttribute));
				if (value == null || (defaultValue != null && object.Equals(value, defaultValue.Value)))
					continue;
				plist[member.Name] = ToPListValue(value);
			}
		}

		public object Deserialize(NSDictionary plist, Type type)
		{
			object content = Activator.CreateInstance(type, true);
			Deserialize(plist, content, type);
			return content;
		}

		public void Deserialize(NSDictionary plist, object content, Type type)
		{
			foreach (MemberInfo member in GetMembers(type))
			{
				object value;
				if (plist.TryGetValue(member.Name, out value) && value != null)
				{
					Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
					SetValue(member, content, FromPListValue(value, memberType));
				}
			}
		}

		private static IEnumerable<MemberInfo> GetMembers(Type type)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!field.IsInitOnly && !field.IsDefined(typeof(XmlIgnoreAttribute), true))
					yield return field;
			}
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
					&& !property.IsDefined(typeof(XmlIgnoreAttribute), true))
					yield return property;
			}
		}

		private static object GetValue(MemberInfo member, object content)
		{
			FieldInfo field = member as FieldInfo;
			return field != null ? field.GetValue(content) : ((PropertyInfo)member).GetValue(content, null);
		}

		private static void SetValue(MemberInfo member, object content, object value)
		{
			FieldInfo field = member as FieldInfo;
			if (field != null)
				field.SetValue(content, value);
			else
				((PropertyInfo)member).SetValue(content, value, null);
		}

		private object ToPListValue(object value)
		{
			if (value is string || value is bool || value is DateTime || value is byte[])
				return value;
			if (value is Enum)
				return Convert.ToInt64(value, CultureInfo.InvariantCulture);
			if (value.GetType().IsPrimitive || value is decimal)
				return value;
			IEnumerable list = value as IEnumerable;
			if (list != null)
			{
				NSArray array = new NSArray();
				foreach (object item in list)
				{
					if (item != null)
						array.Add(ToPListValue(item));
				}
				return array;
			}
			NSDictionary dict = new NSDictionary();
			Serialize(dict, value.GetType(), value);
			return dict;
		}

		private object FromPListValue(object value, Type type)
		{
			if (type.IsEnum)
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			if (type == typeof(string))
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			if (type == typeof(byte[]) || type == typeof(object))
				return value;
			if (type.IsArray)
			{
				IList items = (IList)value;
				Type elementType = type.GetElementType();
				Array array = Array.CreateInstance(elementType, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					array.SetValue(FromPListValue(items[i], elementType), i);
				}
				return array;
			}
			NSDictionary dict = value as NSDictionary;
			if (dict != null)
				return Deserialize(dict, type);
			if (type == typeof(DateTime) || type.IsPrimitive || type == typeof(decimal))
				return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			return value;
		}
	}
}

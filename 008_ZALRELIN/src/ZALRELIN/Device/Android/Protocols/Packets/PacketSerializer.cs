namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Writes the packet classes into XML elements and reads them back, by the rules of
    /// XmlSerializer (public fields and properties, XmlRoot, XmlElement, XmlAttribute, XmlText,
    /// XmlArray, XmlArrayItem, XmlIgnore, XmlEnum, DefaultValue). Unlike XmlSerializer it needs no
    /// public parameterless constructor, which the query classes do not have.
    /// </summary>
    public class PacketSerializer
    {
        /// <summary>
        /// Appends an element for value to parent, named by the XmlRoot of its class (or of a base
        /// class), and returns it.
        /// </summary>
        public XmlElement Serialize(XmlElement parent, object value)
        {
            XmlElement node = parent.OwnerDocument.CreateElement(GetRootName(value.GetType()));
            parent.AppendChild(node);
            WriteMembers(node, value);
            return node;
        }

        /// <summary>
        /// Reads an object of the given type from node; the node's own name is not checked.
        /// </summary>
        public object Deserialize(XmlElement node, Type type)
        {
            return ReadValue(node, type);
        }

        private static string GetRootName(Type type)
        {
            XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(type, typeof(XmlRootAttribute), true);
            if (root != null && !string.IsNullOrEmpty(root.ElementName))
            {
                return root.ElementName;
            }
            return type.Name;
        }

        private static List<MemberInfo> GetMembers(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (Type t in chain)
            {
                List<MemberInfo> own = new List<MemberInfo>();
                foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly)
                    {
                        own.Add(field);
                    }
                }
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null
                        && (property.GetSetMethod() != null || IsList(property.PropertyType)))
                    {
                        own.Add(property);
                    }
                }
                own.Sort(delegate(MemberInfo a, MemberInfo b) { return a.MetadataToken.CompareTo(b.MetadataToken); });
                members.AddRange(own);
            }
            members.RemoveAll(delegate(MemberInfo m) { return m.IsDefined(typeof(XmlIgnoreAttribute), true); });
            return members;
        }

        private static Type MemberType(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static object GetMember(MemberInfo member, object target)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
        }

        private static void SetMember(MemberInfo member, object target, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value, null);
            }
        }

        private static bool IsList(Type type)
        {
            return type != typeof(string) && typeof(IList).IsAssignableFrom(type);
        }

        private static Type ItemType(Type listType)
        {
            if (listType.IsArray)
            {
                return listType.GetElementType();
            }
            if (listType.IsGenericType)
            {
                return listType.GetGenericArguments()[0];
            }
            return typeof(object);
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
                || type == typeof(decimal) || type == typeof(Guid);
        }

        private static string ElementName(MemberInfo member)
        {
            XmlElementAttribute element = (XmlElementAttribute)Attribute.GetCustomAttribute(member, typeof(XmlElementAttribute), true);
            if (element != null && !string.IsNullOrEmpty(element.ElementName))
            {
                return element.ElementName;
            }
            return member.Name;
        }

        private static string ItemName(MemberInfo member, Type itemType)
        {
            XmlArrayItemAttribute item = (XmlArrayItemAttribute)Attribute.GetCustomAttribute(member, typeof(XmlArrayItemAttribute), true);
            if (item != null && !string.IsNullOrEmpty(item.ElementName))
            {
                return item.ElementName;
            }
            return itemType == typeof(string) ? "string" : itemType.Name;
        }

        private void WriteMembers(XmlElement node, object value)
        {
            foreach (MemberInfo member in GetMembers(value.GetType()))
            {
                object memberValue = GetMember(member, value);
                if (memberValue == null)
                {
                    continue;
                }
                DefaultValueAttribute defaultValue = (DefaultValueAttribute)Attribute.GetCustomAttribute(member, typeof(DefaultValueAttribute), true);
                if (defaultValue != null && object.Equals(defaultValue.Value, memberValue))
                {
                    continue;
                }
                Type type = MemberType(member);
                XmlAttributeAttribute attribute = (XmlAttributeAttribute)Attribute.GetCustomAttribute(member, typeof(XmlAttributeAttribute), true);
                if (attribute != null)
                {
                    node.SetAttribute(string.IsNullOrEmpty(attribute.AttributeName) ? member.Name : attribute.AttributeName, ToText(memberValue));
                }
                else if (member.IsDefined(typeof(XmlTextAttribute), true))
                {
                    node.AppendChild(node.OwnerDocument.CreateTextNode(ToText(memberValue)));
                }
                else if (IsList(type))
                {
                    Type itemType = ItemType(type);
                    XmlElement container = node;
                    string itemName;
                    if (member.IsDefined(typeof(XmlElementAttribute), true))
                    {
                        // A list marked XmlElement is written flat: one element per item.
                        itemName = ElementName(member);
                    }
                    else
                    {
                        XmlArrayAttribute array = (XmlArrayAttribute)Attribute.GetCustomAttribute(member, typeof(XmlArrayAttribute), true);
                        string arrayName = array != null && array.ElementName != null ? array.ElementName : member.Name;
                        if (arrayName.Length > 0)
                        {
                            container = node.OwnerDocument.CreateElement(arrayName);
                            node.AppendChild(container);
                        }
                        itemName = ItemName(member, itemType);
                    }
                    foreach (object item in (IList)memberValue)
                    {
                        if (item != null)
                        {
                            WriteElement(container, itemName, item);
                        }
                    }
                }
                else
                {
                    WriteElement(node, ElementName(member), memberValue);
                }
            }
        }

        private void WriteElement(XmlElement parent, string name, object value)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            if (IsSimple(value.GetType()))
            {
                element.InnerText = ToText(value);
            }
            else
            {
                WriteMembers(element, value);
            }
        }

        private static string ToText(object value)
        {
            Type type = value.GetType();
            if (type.IsEnum)
            {
                string name = Enum.GetName(type, value);
                if (name != null)
                {
                    FieldInfo field = type.GetField(name);
                    XmlEnumAttribute xmlEnum = (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
                    return xmlEnum != null && xmlEnum.Name != null ? xmlEnum.Name : name;
                }
                return value.ToString().Replace(", ", " ");
            }
            if (value is bool)
            {
                return XmlConvert.ToString((bool)value);
            }
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private object ReadValue(XmlElement node, Type type)
        {
            if (IsSimple(type))
            {
                return FromText(node.InnerText, type);
            }
            object value = CreateInstance(type);
            ReadMembers(node, value);
            return value;
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return FormatterServices.GetUninitializedObject(type);
        }

        private void ReadMembers(XmlElement node, object value)
        {
            foreach (MemberInfo member in GetMembers(value.GetType()))
            {
                Type type = MemberType(member);
                try
                {
                    XmlAttributeAttribute attribute = (XmlAttributeAttribute)Attribute.GetCustomAttribute(member, typeof(XmlAttributeAttribute), true);
                    if (attribute != null)
                    {
                        XmlAttribute xmlAttribute = node.Attributes[string.IsNullOrEmpty(attribute.AttributeName) ? member.Name : attribute.AttributeName];
                        if (xmlAttribute != null)
                        {
                            SetMember(member, value, FromText(xmlAttribute.Value, type));
                        }
                    }
                    else if (member.IsDefined(typeof(XmlTextAttribute), true))
                    {
                        SetMember(member, value, FromText(node.InnerText, type));
                    }
                    else if (IsList(type))
                    {
                        ReadList(node, member, value, type);
                    }
                    else
                    {
                        XmlElement child = XmlHelper.SelectChild(node, ElementName(member)) as XmlElement;
                        if (child != null)
                        {
                            SetMember(member, value, ReadValue(child, type));
                        }
                    }
                }
                catch (FormatException)
                {
                    // A value that does not parse leaves the member at its default.
                }
                catch (OverflowException)
                {
                }
            }
        }

        private void ReadList(XmlElement node, MemberInfo member, object value, Type type)
        {
            Type itemType = ItemType(type);
            XmlElement container = node;
            string itemName;
            if (member.IsDefined(typeof(XmlElementAttribute), true))
            {
                itemName = ElementName(member);
            }
            else
            {
                XmlArrayAttribute array = (XmlArrayAttribute)Attribute.GetCustomAttribute(member, typeof(XmlArrayAttribute), true);
                string arrayName = array != null && array.ElementName != null ? array.ElementName : member.Name;
                if (arrayName.Length > 0)
                {
                    container = XmlHelper.SelectChild(node, arrayName) as XmlElement;
                    if (container == null)
                    {
                        return;
                    }
                }
                itemName = ItemName(member, itemType);
            }
            ArrayList items = new ArrayList();
            foreach (XmlNode child in container.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == itemName)
                {
                    items.Add(ReadValue((XmlElement)child, itemType));
                }
            }
            if (items.Count == 0 && container == node)
            {
                return;
            }
            if (type.IsArray)
            {
                SetMember(member, value, items.ToArray(itemType));
                return;
            }
            IList list = GetMember(member, value) as IList;
            if (list == null)
            {
                list = (IList)Activator.CreateInstance(type);
                SetMember(member, value, list);
            }
            foreach (object item in items)
            {
                list.Add(item);
            }
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }
            text = text.Trim();
            if (type.IsEnum)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    XmlEnumAttribute xmlEnum = (XmlEnumAttribute)Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
                    if (xmlEnum != null && xmlEnum.Name == text)
                    {
                        return field.GetValue(null);
                    }
                }
                try
                {
                    return Enum.Parse(type, text.Replace(' ', ','), true);
                }
                catch (ArgumentException e)
                {
                    throw new FormatException(e.Message, e);
                }
            }
            if (type == typeof(bool))
            {
                return XmlConvert.ToBoolean(text);
            }
            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }
            if (type == typeof(Guid))
            {
                return new Guid(text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Saves and loads msg bodies; the same rules as <see cref="PacketSerializer"/>.
    /// </summary>
    public class XmlSerializerHelper
    {
        private PacketSerializer serializer = new PacketSerializer();

        public XmlElement Save(XmlElement parent, object value)
        {
            return serializer.Serialize(parent, value);
        }

        public object Load(XmlElement node, Type type)
        {
            return serializer.Deserialize(node, type);
        }
    }

    /// <summary>
    /// Small readers and writers of packet elements.
    /// </summary>
    public static class XmlHelper
    {
        public static void SetAttribute(XmlElement node, string name, string value)
        {
            node.SetAttribute(name, value);
        }

        /// <summary>
        /// The first child element with the given name, or null.
        /// </summary>
        public static XmlNode SelectChild(XmlElement node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// The attribute's value, or null when the element has no such attribute.
        /// </summary>
        public static string GetAttribute(XmlElement node, string name)
        {
            XmlAttribute attribute = node.Attributes[name];
            return attribute != null ? attribute.Value : null;
        }

        public static int ParseInt(string text, int defaultValue)
        {
            int value;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }
    }
}

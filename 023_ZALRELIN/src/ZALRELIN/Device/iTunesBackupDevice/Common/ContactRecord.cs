/*
 * Maps contact-related records between typed fields and NSDictionary nodes keyed by property
 * names. ContactRecordBase holds the record's id, type and the node it was read from. FromNode
 * checks its inputs, parses the key through the subclass's RefreshKeyInner and keeps the node, and
 * ToNode writes back into that same node or into a fresh one, so keys a subclass never touches
 * survive a round trip. ToPair picks the key by state: a generated GUID key for additions, the
 * parsed key for modifications and deletions. ContactAckRecordBase adds the owning contact id and
 * the label mapping shared by address, date, normal and IM records; ContactRecord and GroupRecord
 * carry contact and group fields.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Serialization;
using ZALRELIN.Device.iTunesBackupDevice.Utility;
using ContactLabelType = ZALRELIN.Device.iTunesBackup.Common.PropertyLabelId;

namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    internal class ContactRecord : ContactRecordBase
    {
        public string fullName;
        public ContactName name;
        public string formalName;
        public byte[] pictureData = null;

        public string prefix;//称谓
        public string suffix;//后缀
        public string note;
        public string nickname;
        public string jobTitle;//职位
        public string company;//别弄错了company是公司
        public string department;
        public DateTime birthday;
        public bool hasBirthday;
        public string givenPronunciation;//名音标
        public string familyPronunciation;//姓音标
        public string accountname;
        public string picture;
        public DateTime createTime;
        public DateTime modifyTime;
        public int nameid;
        public string ringTone;
        public string middlePronunciation;
        public bool favorited;

        public ContactRecord()
        {
            // The id is random until a key is loaded; RefreshKeyInner then replaces it with the
            // parsed key.
            Random random = new Random();
            id = random.Next();
        }

        protected override void RefreshKeyInner(string keyStr)
        {
            // The key must be decimal integer text: "12" gives id 12, and anything else throws
            // FormatException out through RefreshKey and FromNode.
            id = Int32.Parse(keyStr);
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            // The base call runs first so the key is parsed and the node stored before the fields
            // are read.
            base.FromNode(keyStr, node);

            name.First = NSDictionary.TryGetString(node, "first name");
            name.Middle = NSDictionary.TryGetString(node, "middle name");
            name.Last = NSDictionary.TryGetString(node, "last name");
            note = NSDictionary.TryGetString(node, "notes");
            nickname = NSDictionary.TryGetString(node, "nickname");
            suffix = NSDictionary.TryGetString(node, "suffix");
            prefix = NSDictionary.TryGetString(node, "title");
            if (node.ContainsKey("image"))
            {
                // The cast assumes the node holds a byte array under "image"; any other type
                // throws InvalidCastException.
                pictureData = (byte[])node["image"];
            }
            jobTitle = NSDictionary.TryGetString(node, "job title");
            company = NSDictionary.TryGetString(node, "company name");
            department = NSDictionary.TryGetString(node, "department");
            familyPronunciation = NSDictionary.TryGetString(node, "last name yomi");
            givenPronunciation = NSDictionary.TryGetString(node, "first name yomi");
            // hasBirthday records whether the key was present, so ToNode can tell a missing
            // birthday from a default DateTime.
            hasBirthday = node.ContainsKey("birthday");
            if (hasBirthday)
            {
                birthday = (DateTime)node["birthday"];
            }
        }

        public override object Clone()
        {
            ContactRecord record = (ContactRecord)base.Clone();
            return record;
        }

        protected override NSDictionary ToNode()
        {
            // The base returns the node kept from FromNode when there is one, so keys not handled
            // here are written back unchanged.
            NSDictionary node = base.ToNode();
            SmartSetString(node, "first name", name.First);
            SmartSetString(node, "last name", name.Last);
            NSDictionary.TrySetNotNullString(node, "last name yomi", familyPronunciation);//ipod特有,禁止改除
            NSDictionary.TrySetNotNullString(node, "first name yomi", givenPronunciation);//ipod特有,禁止改除
            NSDictionary.TrySetString(node, "middle name", name.Middle);
            // A null picture removes any existing "image" entry, so clearing pictureData deletes
            // the image from the node instead of leaving the old one.
            if (pictureData != null)
            {
                NSDictionary.TrySetValue(node, "image", pictureData);
            }
            else
            {
                if (node.ContainsKey("image"))
                {
                    node.Remove("image");
                }
            }
            SmartSetString(node, "notes", note);
            SmartSetString(node, "nickname", nickname);
            SmartSetString(node, "suffix", suffix);
            SmartSetString(node, "title", prefix);
            SmartSetString(node, "job title", jobTitle);
            SmartSetString(node, "company name", company);
            SmartSetString(node, "department", department);
            // The birthday is written or removed according to hasBirthday, not by comparing the
            // DateTime with its default.
            if (hasBirthday)
            {
                NSDictionary.TrySetValue(node, "birthday", birthday);
            }
            else
            {
                if (node.ContainsKey("birthday"))
                {
                    node.Remove("birthday");
                }
            }
            return node;
        }

        /// <summary>
        /// An existing key is passed to TrySetValue with the value as it is, null included; a key
        /// not yet present goes through TrySetNotNullString instead.
        /// </summary>
        private void SmartSetString(NSDictionary node, string key, string value)
        {
            if (node.ContainsKey(key))
            {
                NSDictionary.TrySetValue(node, key, value);
            }
            else
            {
                NSDictionary.TrySetNotNullString(node, key, value);
            }
        }
    }

    /// <summary>
    /// 与联系人有关的纪录,地址,日期,链接,电话号码等
    /// </summary>
    internal class AddressRecord : ContactAckRecordBase
    {
        public string address;
        public string country;
        public string province;
        public string city;
        public string street;
        public string postcode;
        public string pobox;
        public string extendedData;

        /// <summary>
        /// Like ContactRecord, the id is random until a key parses; ContactAckRecordBase's
        /// constructor otherwise leaves it at 0.
        /// </summary>
        public AddressRecord()
        {
            Random random = new Random();
            id = random.Next();
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);

            // extendedData is not read back, so a street written with extendedData comes back as
            // one combined string.
            street = NSDictionary.TryGetString(node, "street");
            country = NSDictionary.TryGetString(node, "country");
            postcode = NSDictionary.TryGetString(node, "postal code");
            province = NSDictionary.TryGetString(node, "state");
            city = NSDictionary.TryGetString(node, "city");
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            //合并street和extendedData,此方式是老版WMM的做法
            if (!string.IsNullOrEmpty(extendedData))
            {
                NSDictionary.TrySetNotNullString(node, "street", street + "\n" + extendedData);
            }
            else
            {
                NSDictionary.TrySetNotNullString(node, "street", street);
            }
            NSDictionary.TrySetNotNullString(node, "country", country);
            NSDictionary.TrySetNotNullString(node, "postal code", postcode);
            NSDictionary.TrySetNotNullString(node, "state", province);
            NSDictionary.TrySetNotNullString(node, "city", city);

            return node;
        }

        private void FillNoNullValue(NSDictionary dic, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                NSDictionary.TrySetNotNullString(dic, key, value);
            }
        }
    }

    internal class DateRecord : ContactAckRecordBase
    {
        public DateTime value;

        public DateRecord()
        {
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            // Without a "value" key the field keeps its previous value, which is default(DateTime)
            // on a new record.
            if (node.ContainsKey("value"))
            {
                value = (DateTime)node["value"];
            }
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            // The value is always written, even when it was never set.
            NSDictionary.TrySetValue(node, "value", value);
            return node;
        }
    }

    internal class GroupRecord : ContactRecordBase
    {
        public string name;
        public string note;
        public string accountname;
        public string accounttype;

        public List<string> members = new List<string>();

        public GroupRecord()
        {
            Random random = new Random();
            id = random.Next();
        }

        protected override void RefreshKeyInner(string keyStr)
        {
            // If parsing fails, only a Debug log is written; id holds whatever the out parameter
            // received, and the stored key has already been replaced by RefreshKey.
            if (!ContactProtocols.AnalysisGroupRecordKey(keyStr, out id))
            {
                Loger.WriteLine("GroupRecord AnalysisGroupRecordKey Error,keyStr:" + keyStr,
                    LogerLevel.Debug);
            }
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);

            name = NSDictionary.TryGetString(node, "name");
            // The member list is cleared and refilled only when "members" is present; otherwise
            // the earlier list stays. Each element is cast to string.
            if (node.ContainsKey("members"))
            {
                NSArray members = (NSArray)node["members"];
                this.members.Clear();
                foreach (var mb in members)
                {
                    this.members.Add((string)mb);
                }
            }
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            NSDictionary.TrySetNotNullString(node, "name", name);
            // A members array is always written, so an empty list produces an empty array rather
            // than a missing key.
            NSArray members = new NSArray();
            foreach (string member in this.members)
            {
                members.Add(member);
            }
            NSDictionary.TrySetValue(node, "members", members);

            return node;
        }
    }

    /// <summary>
    /// 普通类型联系人属性，但是有个主次属性value，可以通过primary区分
    /// </summary>
    internal class NormalRecord : ContactAckRecordBase
    {
        public string value;
        public int primary;

        public NormalRecord()
        {
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            value = NSDictionary.TryGetString(node, "value");
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            NSDictionary.TrySetNotNullString(node, "value", value);
            return node;
        }
    }

    internal class IMNormalRecord : ContactAckRecordBase
    {
        public string serviceprovider;
        public string value;
        public int primary;

        public IMNormalRecord()
        {
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);
            // The node's "user" key maps to value and "service" to serviceprovider; ToNode writes
            // them back under the same keys.
            value = NSDictionary.TryGetString(node, "user");
            string service = NSDictionary.TryGetString(node, "service");
            serviceprovider = service;
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();
            NSDictionary.TrySetNotNullString(node, "user", value);
            NSDictionary.TrySetNotNullString(node, "service", serviceprovider);
            return node;
        }
    }

    /// <summary>
    /// Base for records attached to a contact. The owner id comes from the key and then from the
    /// node's "contact" array, and the numeric label in name is translated to and from the node's
    /// "type" and "label" strings.
    /// </summary>
    internal class ContactAckRecordBase : ContactRecordBase
    {
        public string ownerid;
        public int typeId;
        //标签类型,为number时，填写对应的类型，为string时填入自定义信息，并且type要为Other
        public string name;
        public string labelType;
        //自定义的标签名
        public string labelName;

        public ContactAckRecordBase()
        {
        }

        public ContactAckRecordBase(ContactRecordType recordType, string ownerid)
            : base(recordType)
        {
            // The base constructor has already created a node holding the entity-type key, so
            // ToNode can run without FromNode.
            this.ownerid = ownerid;
        }

        protected override void RefreshKeyInner(string keyStr)
        {
            int ownerid;
            // The key yields typeId, the owner id and the record id in one parse. On failure the
            // method logs and returns, leaving ownerid as it was.
            if (!ContactProtocols.AnalysisAckRecordKey(keyStr, out typeId, out ownerid, out id))
            {
                Loger.WriteLine("AckRecord AnalysisAckRecordKey Error,keyStr:" + keyStr,
                    LogerLevel.Debug);
                return;
            }
            this.ownerid = ownerid.ToString();
        }

        public override void FromNode(string keyStr, NSDictionary node)
        {
            base.FromNode(keyStr, node);

            // This runs after RefreshKey, so the first entry of the "contact" array overrides the
            // owner id parsed from the key; any further entries are ignored.
            if (node.ContainsKey("contact"))
            {
                NSArray ownercontects = (NSArray)node["contact"];
                if ((ownercontects != null) && (ownercontects.Count > 0))
                {
                    ownerid = ((string)ownercontects[0]);
                }
            }

            labelType = NSDictionary.TryGetString(node, "type");
            labelName = NSDictionary.TryGetString(node, "label");

            //兼容性处理
            if (!string.IsNullOrEmpty(labelType))
            {
                try
                {
                    //如果type的属性值找不到对应的标签类型，说明这是个自定义名的标签,此时标签类型是其他
                    ContactLabelType type = ContactPropertyLabelList.GetLabelType(labelType);
                    // When "type" maps to a known label, name becomes its number as text; Other
                    // means the type string is custom, so "label" is examined next.
                    if (type == ContactLabelType.Other)
                    {
                        //自定义的标签名需要存着
                        if (!string.IsNullOrEmpty(labelName))
                        {
                            // A "label" that resolves to a known type is promoted: labelName is
                            // cleared and name becomes that type's number. Otherwise the custom
                            // text itself becomes name.
                            type = ContactPropertyLabelList.GetLabelType(labelName);
                            //如果在type的属性是other，而label属性是一个对应的标签类型，则将其更改为相应的标签
                            if (type != ContactLabelType.Other)
                            {
                                labelName = string.Empty;
                                name = ((int)type).ToString();
                            }
                            else
                            {
                                name = labelName;
                            }
                        }
                        else
                        {
                            name = ((int)type).ToString();
                        }
                    }
                    else
                    {
                        name = ((int)type).ToString();
                    }
                }
                catch
                {
                    // If the lookup throws, the raw label text is used as name.
                    name = labelName;
                }
            }
        }

        protected override NSDictionary ToNode()
        {
            NSDictionary node = base.ToNode();

            NSArray contacts = new NSArray();
            // The owner is always written as a one-element "contact" array.
            contacts.Add(ownerid);
            NSDictionary.TrySetValue(node, "contact", contacts);

            //标签部分(label和type属性的属性值是标签类型，但凡在标签之外的一律放到label属性中)
            try
            {
                // A numeric name selects a label type. Custom text such as "Gym" fails int.Parse,
                // and the catch writes type Other with label "Gym"; a null name also ends in the
                // catch.
                ContactLabelType type = (ContactLabelType)int.Parse(name);
                switch (type)
                {
                    //这两种类型要自定义
                    case ContactLabelType.Otherfax:
                    // These two types are written as label text with type Other; on reading,
                    // FromNode sees Other, resolves the label back to the same type and restores
                    // the numeric name, so the round trip keeps them.
                    case ContactLabelType.iPhone:
                        NSDictionary.TrySetNotNullString(node, "label", ContactPropertyLabelList.GetLabelType(type));
                        NSDictionary.TrySetNotNullString(node, "type", ContactPropertyLabelList.GetLabelType(ContactLabelType.Other));
                        break;
                    default:
                        NSDictionary.TrySetNotNullString(node, "type", ContactPropertyLabelList.GetLabelType(type));
                        break;
                }
            }
            catch
            {
                NSDictionary.TrySetNotNullString(node, "type", ContactPropertyLabelList.GetLabelType(ContactLabelType.Other));
                NSDictionary.TrySetNotNullString(node, "label", name);
            }

            return node;
        }
    }

    internal abstract class ContactRecordBase : DataRecord
    {
        /// <summary>
        /// Stays 0 from the base constructor unless a subclass or a parsed key sets it.
        /// </summary>
        public int id;
        public ContactRecordType recordType;
        /// <summary>
        /// Holds the dictionary read in FromNode or created by the typed constructor; ToNode
        /// modifies and returns this same instance.
        /// </summary>
        private NSDictionary node;

        /// <summary>
        /// addKey is the generated key for a new record, made once on first use; key holds the key
        /// loaded through RefreshKey or set through KeyModify.
        /// </summary>
        private string addKey;
        private string key;

        protected abstract void RefreshKeyInner(string keyStr);

        public ContactRecordBase()
        {
            id = 0;
        }

        public ContactRecordBase(ContactRecordType recordType)
            : this()
        {
            this.recordType = recordType;
            node = new NSDictionary();
            node.Add(ContactProtocols.RecordEntityNameKey, ContactProtocols.GetRecordType(recordType));
        }

        public string KeyAdd
        {
            get
            {
                // The key is generated once and cached, so repeated ToPair calls for an added
                // record reuse the same key.
                if (string.IsNullOrEmpty(addKey))
                {
                    addKey = GeneralKey();
                }
                return addKey;
            }
        }

        public string KeyModify
        {
            get
            {
                return key;
            }
            set
            {
                key = value;
            }
        }

        public static string GeneralKey()
        {
            // The GUID is wrapped in braces, as in "{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}".
            return "{" + Guid.NewGuid().ToString() + "}";
        }

        public void RefreshKey(string keyStr)
        {
            // The key is stored before the subclass parses it, so it is kept even if
            // RefreshKeyInner fails or throws.
            key = keyStr;
            RefreshKeyInner(keyStr);
        }

        public virtual void FromNode(string keyStr, NSDictionary node)
        {
            // Both checks run before any state changes, so a bad call leaves the record untouched.
            if (string.IsNullOrEmpty(keyStr))
                throw new ArgumentNullException("keyStr");

            if (null == node)
                throw new ArgumentNullException("node");

            RefreshKey(keyStr);

            string recordType = NSDictionary.TryGetString(node, ContactProtocols.RecordEntityNameKey);
            // The record type is replaced only when the node names an entity type; otherwise the
            // earlier value stays.
            if (!string.IsNullOrEmpty(recordType))
            {
                this.recordType = ContactProtocols.GetRecordType(recordType);
            }
            this.node = node;
        }

        public KeyValuePair<string, object> ToPair(DataItemState state)
        {
            switch (state)
            {
                case DataItemState.Modified:
                    return new KeyValuePair<string, object>(KeyModify, ToNode());
                case DataItemState.Added:
                    return new KeyValuePair<string, object>(KeyAdd, ToNode());
                case DataItemState.Deleted:
                    // A deletion sends ContactProtocols.EmptyParameterString under the existing
                    // key instead of a node; any other state falls through to
                    // NotSupportedException.
                    return new KeyValuePair<string, object>(KeyModify, ContactProtocols.EmptyParameterString);

                default:
                    break;
            }
            throw new NotSupportedException();
        }

        protected virtual NSDictionary ToNode()
        {
            // The node is null only when the parameterless constructor was used and FromNode was
            // never called.
            if (null == node)
            {//此种情况为添加情况,代表这从无到有,很简单,添加个实体类型即可
                node = new NSDictionary();
            }
            // The entity-type key is rewritten from recordType each time, so it matches the
            // record's current type.
            NSDictionary.TrySetValue(node, ContactProtocols.RecordEntityNameKey, ContactProtocols.GetRecordType(recordType));

            return node;
        }

    }
}

/*
 * Builds the message arrays and name tables used to sync contacts under the com.apple.Contacts
 * namespace. A static constructor fills two lookup tables, one from entity name to record type and
 * one back, and creates three fixed commands. Add and modify commands are built on demand from an
 * entity dictionary. Delete commands pair an id with the empty-parameter marker. Helpers convert
 * types to numeric ids and split slash-separated acknowledgement keys into their numbers.
 */
namespace ZALRELIN.Device.iTunesBackupDevice.Common
{
    using System;
    using System.Collections.Generic;
    using ZALRELIN.Serialization;

    /// <summary>
    /// 联系人同步协议
    /// </summary>
    static class ContactProtocols
    {
        /// <summary>
        /// 命名空间
        /// </summary>
        public const string NAMESPACE = "com.apple.Contacts";

        /// <summary>
        /// 删除联系人
        /// </summary>
        public const string EMPTY_PARAM = "___EmptyParameterString___";
        /// <summary>
        /// 主数据查询命令
        /// </summary>
        private static NSArray mainContactInfoQueryCommand;

        /// <summary>
        /// 接受ack查询命令
        /// </summary>
        private static NSArray ackContactInfoQueryCommand;        
        /// <summary>
        /// 会话完成
        /// </summary>
        private static NSArray finishSessionCommand;

        /// <summary>
        /// 实体名-> RecordType枚举
        /// </summary>
        private static Dictionary<string, ContactRecordType> entityName2RecordType;
        /// <summary>
        /// recordType -> 实体名
        /// </summary>
        private static Dictionary<ContactRecordType, string> recordType2EntityName;

        /// <summary>
        /// Both dictionaries are filled from the same nine pairs. A type added to one must also be
        /// added to the other, or lookups in one direction will fail.
        /// </summary>
        static ContactProtocols()
        {
            entityName2RecordType = new Dictionary<string, ContactRecordType>();
            recordType2EntityName = new Dictionary<ContactRecordType, string>();

            // 主数据命令
            mainContactInfoQueryCommand = new NSArray();
            // Each fixed command is a two-element array: the message name, then the namespace.
            mainContactInfoQueryCommand.Add("SDMessageGetAllRecordsFromDevice");
            mainContactInfoQueryCommand.Add(NAMESPACE);
            // ack数据命令
            ackContactInfoQueryCommand = new NSArray();
            ackContactInfoQueryCommand.Add("SDMessageAcknowledgeChangesFromDevice");
            ackContactInfoQueryCommand.Add(NAMESPACE);

            // 实体名-> RecordType 字典
            entityName2RecordType.Add("com.apple.contacts.Contact", ContactRecordType.Contact);
            entityName2RecordType.Add("com.apple.contacts.Group", ContactRecordType.Group);
            entityName2RecordType.Add("com.apple.contacts.Email Address", ContactRecordType.EmailAddress);
            entityName2RecordType.Add("com.apple.contacts.Phone Number", ContactRecordType.PhoneNumber);
            entityName2RecordType.Add("com.apple.contacts.Street Address", ContactRecordType.StreetAddress);
            entityName2RecordType.Add("com.apple.contacts.URL", ContactRecordType.Url);
            entityName2RecordType.Add("com.apple.contacts.Related Name", ContactRecordType.RelatedName);
            entityName2RecordType.Add("com.apple.contacts.IM", ContactRecordType.IM);
            entityName2RecordType.Add("com.apple.contacts.Date", ContactRecordType.Date);

            // RecordType  -> 实体名 字典
            recordType2EntityName.Add(ContactRecordType.Contact, "com.apple.contacts.Contact");
            recordType2EntityName.Add(ContactRecordType.Group, "com.apple.contacts.Group");
            recordType2EntityName.Add(ContactRecordType.EmailAddress, "com.apple.contacts.Email Address");
            recordType2EntityName.Add(ContactRecordType.PhoneNumber, "com.apple.contacts.Phone Number");
            recordType2EntityName.Add(ContactRecordType.StreetAddress, "com.apple.contacts.Street Address");
            recordType2EntityName.Add(ContactRecordType.Url, "com.apple.contacts.URL");
            recordType2EntityName.Add(ContactRecordType.RelatedName, "com.apple.contacts.Related Name");
            recordType2EntityName.Add(ContactRecordType.IM, "com.apple.contacts.IM");
            recordType2EntityName.Add(ContactRecordType.Date, "com.apple.contacts.Date");

            // The finish command uses the same two-element layout as the query commands.
            finishSessionCommand = new NSArray();
            finishSessionCommand.Add("SDMessageFinishSessionOnDevice");
            finishSessionCommand.Add(NAMESPACE);
        }

        /// <summary>
        /// 主查询命令
        /// </summary>
        public static NSArray MainQueryCmd
        {
            get { return mainContactInfoQueryCommand; }
        }

        /// <summary>
        /// 接受查询命令
        /// </summary>
        public static NSArray AckQueryCmd
        {
            get { return ackContactInfoQueryCommand; }
        }

        /// <summary>
        /// 实体关键字
        /// </summary>
        public static string RecordEntityNameKey
        {
            get { return "com.apple.syncservices.RecordEntityName"; }
        }

        /// <summary>
        /// 空参数
        /// </summary>
        public static string EmptyParameterString
        {
            get { return EMPTY_PARAM; }
        }

        /// <summary>
        /// 会话完成命令
        /// </summary>
        public static NSArray FinishCmd
        {
            get { return finishSessionCommand; }
        }

        /// <summary>
        /// 创建一个添加数据的view命令
        /// </summary>
        /// <returns></returns>
        public static NSArray CreateAddMainCmd(string key, NSDictionary entityDic)
        {
            // 创建添加联系人的命令即为修改
            return CreateModifyMainCmd(key,entityDic);
        }

        /// <summary>
        /// 创建一个修改数据的view命令
        /// </summary>
        /// <param name="key"></param>
        /// <param name="entityDic"></param>
        /// <returns></returns>
        public static NSArray CreateModifyMainCmd(string key, NSDictionary entityDic)
        {                        
            // The layout is: message name, namespace, a dictionary mapping the key to the entity
            // data, the flag true, and a dictionary naming Contact and Group as linked entities,
            // with a flag saying all records of the pulled types were sent.
            NSArray array = new NSArray();
            array.Add("SDMessageProcessChanges");
            array.Add(NAMESPACE);
            NSDictionary dic = new NSDictionary();
            dic.Add(key, entityDic);
            array.Add(dic);
            array.Add(true);

            NSDictionary dic2 = new NSDictionary();
            NSArray array2 = new NSArray();
            array2.Add("com.apple.contacts.Contact");
            array2.Add("com.apple.contacts.Group");
            dic2.Add("SynCProtXmlLinkEntityNamesKey",array2);
            dic2.Add("SynCProtXmlLinkAllRecordsOfPulledEntityTypeSentKey", true);
            array.Add(dic2);

            return array;
        }

        /// <summary>
        /// 删除一个联系人的查询命令
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static NSArray CreateDeleteMainCmd(int id)
        {
            // The integer id becomes the record key in text form.
            return CreateDeleteCommand(id.ToString());
        }

        /// <summary>
        /// 创建一个联系人的删除命令
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private static NSArray CreateDeleteCommand(string id)
        {
            // Unlike the modify command, the key here maps to the empty-parameter marker instead
            // of an entity dictionary, and there is no flag or link dictionary after it.
            NSArray array = new NSArray();
            array.Add("SDMessageProcessChanges");
            array.Add(NAMESPACE);
            NSDictionary dic = new NSDictionary();
            dic.Add(id, EmptyParameterString);
            array.Add(dic);

            return array;
        }

        #region 查询转化函数

        /// <summary>
        /// 获取联系人类型
        /// </summary>
        /// <param name="recordEntityName"></param>
        /// <returns></returns>
        public static ContactRecordType GetRecordType(string recordEntityName)
        {
            // An entity name that is not in the table, such as a misspelled one, gives Unknown
            // instead of throwing.
            if (entityName2RecordType.ContainsKey(recordEntityName))
            {
                return entityName2RecordType[recordEntityName];
            }

            return ContactRecordType.Unknown;
        }

        /// <summary>
        /// 创建实体名
        /// </summary>
        /// <param name="contactType"></param>
        /// <returns></returns>
        public static string GetRecordType(ContactRecordType contactType )
        {
            // Unknown maps to an empty string. Any other type missing from the table throws
            // KeyNotFoundException at the indexer.
            if( contactType == ContactRecordType.Unknown)
            {
                return string.Empty;
            }

            return recordType2EntityName[contactType];
        }

        /// <summary>
        /// 获取RecordTypeId
        /// </summary>
        /// <param name="contactType"></param>
        /// <returns></returns>
        public static int GetRecordTypeId(ContactRecordType contactType)
        {
            // Group gives 0, and Contact, Unknown or any unlisted type falls to -1. For example,
            // PhoneNumber gives 3 and Url gives 22.
            int type = 0;
            switch (contactType)
            {
                case ContactRecordType.EmailAddress:
                    type = 4; break;
                case ContactRecordType.Date:
                    type = 12; break;
                case ContactRecordType.Group:
                    type = 0; break;
                case ContactRecordType.IM:
                    type = 13; break;
                case ContactRecordType.PhoneNumber:
                    type = 3; break;
                case ContactRecordType.RelatedName:
                    type = 23; break;
                case ContactRecordType.StreetAddress:
                    type = 5; break;
                case ContactRecordType.Url:
                    type = 22; break;
                default:
                    type = -1; break;
            }
            return type;
        }

        /// <summary>
        /// 分析子记录键值
        /// </summary>
        /// <param name="keyStr"></param>
        /// <param name="typeId"></param>
        /// <param name="ownerid"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool AnalysisAckRecordKey(string keyStr, out int typeId, out int ownerid, out int id)
        {
            //类型/所属联系id/Id
            //4/3/560913
            string[] strs = keyStr.Split('/');
            bool decodeSuccess = true;
            typeId = -1;
            ownerid = -1;
            id = -1;

            // "4/3/560913" gives typeId 4, ownerid 3 and id 560913, and returns true. A key
            // without exactly three parts skips parsing and returns true with all three values at
            // -1, so callers must also check the values.
            if (strs.Length == 3)
            {
                string temp = strs[0];
                // A failed TryParse leaves its value at 0 and stops the later parts from being
                // parsed. The reset below puts every value back to -1.
                if (!int.TryParse(temp, out typeId))
                {
                    decodeSuccess = false;
                }
                temp = strs[1];
                if (decodeSuccess)
                {
                    if (!int.TryParse(temp, out ownerid))
                    {
                        decodeSuccess = false;
                    }
                }

                temp = strs[2];
                if (decodeSuccess)
                {
                    if (!int.TryParse(temp, out id))
                    {
                        decodeSuccess = false;
                    }
                }
            }

            if (!decodeSuccess)
            {
                typeId = -1;
                ownerid = -1;
                id = -1;
            }

            return decodeSuccess;
        }

        /// <summary>
        /// 分析群组ack键值
        /// </summary>
        /// <param name="keyStr"></param>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public static bool AnalysisGroupRecordKey(string keyStr, out int groupId)
        {
            // A null key throws at Split. Only the second of exactly two parts is parsed, so "x/7"
            // gives 7, while any other part count returns true with groupId -1.
            string[] strs = keyStr.Split('/');
            groupId = -1;
            bool decodeSuccess = true;
            if (strs.Length == 2)
            {
                string temp = strs[1];
                if (!int.TryParse(temp, out groupId))
                {
                    decodeSuccess = false;
                }
            }

            if (!decodeSuccess)
            {
                groupId = -1;
            }

            return decodeSuccess;
        }
    }        
    #endregion
}

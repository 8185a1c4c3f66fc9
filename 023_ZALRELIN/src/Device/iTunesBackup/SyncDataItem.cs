/*
 * Defines address-book records that can be written to XML, each carrying an integer Id and a
 * string Uid whose text form is chosen per subclass. The base constructor fills the id with a
 * random number and the Uid with a fresh GUID. Reading Uid returns the stored text when it is
 * non-empty and otherwise asks the subclass to format one from the id. Setting Uid stores the text
 * and asks the subclass to parse the id back out. Contact fields map to XML element names
 * containing spaces, and most bookkeeping fields are kept out of the XML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using ZALRELIN.Device.iTunesBackup;

namespace Device.iTunesBackup
{
    /// <summary>
    /// Subclasses supply Uid2, which formats the current ids as text, and Uid2Ref, which parses
    /// such text back into them; both work through the shared sourceid field.
    /// </summary>
    abstract class SyncDataItem : SyncItemBase, ZALRELIN.Device.iTunesBackup.ISyncDataItem
    {
        [XmlIgnore]
        protected int sourceid;
        [XmlIgnore]
        private string gsUID;

        public SyncDataItem()
        {
            // Seeding from the hash of a new GUID gives each instance its own seed, so records
            // built in quick succession are unlikely to share a random sequence.
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            sourceid = rnd.Next();
            // Because this text is non-empty, Uid returns the GUID rather than the subclass format
            // until Uid is set to null or an empty string.
            gsUID = Guid.NewGuid().ToString("D");
        }

        #region ISyncDataItem 成员

        [XmlIgnore]
        public int Id
        {
            get
            {
                return sourceid;
            }
            set
            {
                sourceid = value;
            }
        }

        [XmlIgnore]
        public string Uid
        {
            get
            {
                // Only a null or empty stored value falls through to the subclass format; for
                // example a ContactInfo whose Uid was set to null and whose Id is 42 reads back as
                // "42".
                if (!string.IsNullOrEmpty(gsUID))
                    return gsUID;

                return Uid2();
            }
            set
            {
                gsUID = value;
                // Null is stored without parsing, so Id keeps its previous value; an empty string
                // is passed to Uid2Ref, and Uid then reads back the subclass format.
                if (value != null)
                    Uid2Ref(value);
            }
        }

        #endregion

        public abstract void Uid2Ref(string uid);
        public abstract string Uid2();
    }

    class ITunesStore : SyncDataItem
    {
        public string name;
        [XmlIgnore]
        public string cloudid;
        [XmlIgnore]
        public string cloudname;
        [XmlIgnore]
        public string cloudtype;
        
        public List<string> members = new List<string>();
        public ITunesStore()
        {
        }

        /// <summary>
        /// Takes the second '/'-separated part as the id: "itunes/42" sets the id to 42, a
        /// non-numeric second part sets it to 0, and text with no '/' leaves it unchanged.
        /// </summary>
        public override void Uid2Ref(string uid)
        {
            string[] arrays = uid.Split('/');
            if (arrays.Length > 1)
            {
                int.TryParse(arrays[1] , out sourceid);
            }
        }

        public override string Uid2()
        {
            return string.Format("itunes/{0}", sourceid);
        }
    }

    //主业务实体
    class ContactInfo : SyncDataItem
    {        
        //plist上的字段    
        [XmlElement("first name")]
        public string firstname;
        [XmlElement("middle name")]
        public string middlename;
        [XmlElement("last name")]
        public string lastname;
        public string nickname;
        [XmlElement("title")]
        public string prefix;
        public string suffix;
        [XmlElement("job title")]
        public string jobtitle;
        [XmlElement("company name")]
        public string companyname;
        public string department;
        [XmlElement("last name yomi")]
        public string lastnameyomi;
        [XmlElement("first name yomi")]
        public string firstnameyomi;
        [XmlElement("middle name yomi")]
        public string middlenameyomi;
        public string notes;
        [DefaultValue(typeof(DateTime), "")]
        public DateTime birthday;
        [XmlElement("display as company")]
        public string displayascompany;
        public byte[] image;

        public ContactInfo()
        {
            
        }

        public override void Uid2Ref(string uid)
        {
            // The whole Uid must be a decimal integer: "123" sets the id to 123, while "abc" or a
            // number beyond int range sets it to 0 because TryParse writes its default on failure.
            int.TryParse(uid, out sourceid);
        }

        public override string Uid2()
        {
            return sourceid.ToString();
        }
    }

    /// <summary>
    /// Adds database bookkeeping fields, all excluded from XML, on top of ContactInfo, and nests
    /// the address-book value types.
    /// </summary>
    class ContactInfoBackup : ContactInfo
    {
        [XmlIgnore]
        public string displayname;
        [XmlIgnore]
        public string contact_ref;
        [XmlIgnore]
        public string owner_id;
        [XmlIgnore]
        public int guid;
        [XmlIgnore]
        public string source_ref;
        [XmlIgnore]
        public string store_id;

        [XmlIgnore]
        public DateTime version;
        [XmlIgnore]
        public DateTime lastmodified;

        [XmlIgnore]
        public bool dirty;

        public ContactInfoBackup()
        {
        }

        public string DisplayName
        {
            get
            {
                // The getter always runs the stored name and the name parts through
                // ContactNameFormatter, while the setter stores only the raw text, so a value read
                // back can differ from the value written.
                return ContactNameFormatter.Format(displayname, firstname, middlename, lastname, prefix, suffix, true, NameFormat.Default);
            }
            set
            {
                displayname = value;
            }
        }

        public class AddressbookMultiValue : SyncDataItem
        {
            [XmlIgnore]
            public string BoundsUID;
            [XmlIgnore]
            public int entrytype;
            public string[] contact;

            public AddressbookMultiValue()
            {
            }

            /// <summary>
            /// Expects exactly three '/'-separated parts: "3/ABC/17" sets entrytype 3, BoundsUID
            /// "ABC" and id 17; two or four parts leave all three fields unchanged.
            /// </summary>
            public override void Uid2Ref(string uid)
            {
                string[] uid_items = uid.Split('/');
                if (uid_items.Length == 3)
                {
                    int.TryParse(uid_items[0], out entrytype);
                    BoundsUID = uid_items[1];
                    int.TryParse(uid_items[2], out sourceid);
                }
            }

            public override string Uid2()
            {
                // Builds the same three-part shape, so a round trip holds only while BoundsUID
                // contains no '/'; an unset BoundsUID formats as an empty middle part, as in
                // "0//17".
                return string.Format("{0}/{1}/{2}", entrytype, BoundsUID, sourceid);
            }
        }

        public class AddressbookMember : AddressbookMultiValue
        {
            [XmlIgnore]
            public int memberid;
            public AddressbookMember()
            {
            }
        }

        public class AddressbookValue : AddressbookMultiValue
        {
            public string value;
            public AddressbookValue()
            {
            }
        }

        public class AddressbookLabeled : AddressbookMultiValue
        {
            public string type;
            public string label;
            [XmlIgnore]
            public string labeltext;
            public AddressbookLabeled()
            {
            }
        }

        public class AddressbookLabeledValue : AddressbookLabeled
        {
            public string value;
            [XmlIgnore]
            public int valuekind;
            public AddressbookLabeledValue()
            {
            }
        }

        public class AddressbookSocial : AddressbookLabeled
        {
            public string user;
            public string service;

            [XmlIgnore]
            public int SocialProfile;
            
            public AddressbookSocial()
            {
            }
        }

        public class AddressbookDate : AddressbookLabeled
        {
            [DefaultValue(typeof(DateTime), "")]
            public DateTime value;
            public AddressbookDate()
            {
            }
        }

        public class AddressbookAddress : AddressbookLabeled
        {
            public string address;
            public string country;
            public string state;
            public string city;
            public string sublocality;
            public string street;
            [XmlElement("postal code")]
            public string postcode;
            [XmlIgnore]
            public string format;
            [XmlIgnore]
            public string type_2;
            [XmlElement("country code")]
            public string countrycode;
            public AddressbookAddress()
            {
            }
        }

        public class AddressbookRelated : AddressbookLabeled
        {
            [XmlIgnore]
            public string value;
            [XmlIgnore]
            public string empty;
            [XmlIgnore]
            public string name;
            [XmlIgnore]
            public string firstname;
            [XmlIgnore]
            public string lastname;
            [XmlIgnore]
            public string phone;
            [XmlIgnore]
            public string email;
            public AddressbookRelated()
            {
                // The base constructor has already assigned a random id and a GUID Uid; this
                // replaces only the id with a second random value.
                sourceid = new Random(Guid.NewGuid().GetHashCode()).Next();
            }
        }
    }
   
}

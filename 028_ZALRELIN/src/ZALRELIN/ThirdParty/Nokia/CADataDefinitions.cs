using System;

namespace ZALRELIN.ThirdParty.Nokia
{
    /// <summary>
    /// Field types of a content item (CA_DATA_ITEM.iFieldType).
    /// </summary>
    enum CaDataTypes : int
    {
        PI_DATA_TYPE = 1,
        NUMBER_DATA_TYPE = 2,
        ADDRESS_DATA_TYPE = 3,
        GENERAL_DATA_TYPE = 4,
        GROUP_DATA_TYPE = 5
    }

    /// <summary>
    /// Sub-types of the personal fields of a contact; the numbers are those Contact writes.
    /// </summary>
    enum CaDataPISubTypes : int
    {
        PI_GIVEN_NAME = 2,
        PI_MIDDLE_NAME = 3,
        PI_FAMILY_NAME = 4,
        PI_TITLE = 5,
        PI_SUFFIX = 6,
        PI_COMPANY_NAME = 7,
        PI_JOB_TITLE = 8,
        PI_BIRTHDAY = 9,
        PI_PICTURE = 10,
        NICK_NAME = 11,
        PI_FORMAL_NAME = 12,
        PI_NAME_PRONUNCIATION_GIVEN = 13,
        PI_NAME_PRONUNCIATION_FAMILY = 14,
        PI_COMPANY_NAME_PREON = 15,
        PI_ANNIVERSARY = 19,
        PI_DEPARTMENT_NAME = 20
    }

    /// <summary>
    /// Sub-types of the address fields of a contact (the labels of PostalLabels, EmailLabels,
    /// WebSiteLabels and SipLabels).
    /// </summary>
    enum CaDataAddressSubTypes : int
    {
        POSTAL_ADDRESS_OTHER = 0x100,
        POSTAL_ADDRESS_WORK = 0x101,
        POSTAL_ADDRESS_HOME = 0x102,
        EMAIL_ADDRESS_OTHER = 0x103,
        EMAIL_ADDRESS_HOME = 0x104,
        EMAIL_ADDRESS_WORK = 0x105,
        WEB_ADDRESS_OTHER = 0x110,
        WEB_ADDRESS_HOME = 0x111,
        WEB_ADDRESS_WORK = 0x112,
        SIP_ADDRESS_HOME = 0x120,
        SIP_ADDRESS = 0x121,
        SIP_ADDRESS_WORK = 0x130
    }

    enum CaDataGeneralSubTypes : int
    {
        GENERAL = 0x200
    }

    enum CA_FieldType : int
    {
        GENERAL = 4,
        CA_EVENT = 6
    }

    enum CA_FieldSubType : int
    {
        GENERAL_NOTE = 0x200,
        EVENT_DESCRIPTION = 0x300,
        EVENT_LOCATION = 0x301
    }

    /// <summary>
    /// Message states, as MessageSDK writes them: read 5, unread 4, send failed 2, unsent 6,
    /// sent 7, submitted 12.
    /// </summary>
    enum CA_Msg_State : int
    {
        CA_MSG_NOT_DELIVERED = 2,
        CA_MSG_UNREAD = 4,
        CA_MSG_READ = 5,
        CA_MSG_NEW_NOTIFICATION = 6,
        CA_MSG_SENT = 7,
        CA_MSG_DELIVERED = 9,
        CA_MSG_NEW_DELIVERY_REPORT = 12
    }

    enum CA_Data_Format : int
    {
        CA_DATA_FORMAT_UNICODE = 1
    }

    enum CAPI_SMS_ADDRESS_INFO : int
    {
        GSM_ADDRESS_INFO = 1
    }

    /// <summary>
    /// The fields packed into a message's iInfoField: data format in bits 0-3, data coding in bits
    /// 4-7, status in bits 8-11, type in bits 12-15. The setters OR their part in, so the field
    /// must start at zero.
    /// </summary>
    static class CADataDefinitions
    {
        public static CA_Data_Format CA_GET_DATA_FORMAT(int infoField)
        {
            return (CA_Data_Format)(infoField & 0x0F);
        }

        public static void CA_SET_DATA_FORMAT(ref int infoField, int format)
        {
            infoField |= format & 0x0F;
        }

        public static void CA_SET_DATA_CODING(ref int infoField, int coding)
        {
            infoField |= coding & 0xF0;
        }

        public static CA_Msg_State CA_GET_MESSAGE_STATUS(int infoField)
        {
            return (CA_Msg_State)((infoField & 0x0F00) >> 8);
        }

        public static void CA_SET_MESSAGE_STATUS(ref int infoField, int status)
        {
            infoField |= (status & 0x0F) << 8;
        }

        public static void CA_SET_MESSAGE_TYPE(ref int infoField, int type)
        {
            infoField |= (type & 0x0F) << 12;
        }
    }
}

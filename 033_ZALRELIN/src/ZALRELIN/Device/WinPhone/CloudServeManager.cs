/*
 * Downloads a user's contacts from the cloud contacts API with an access token and turns the JSON
 * reply into ContactRecord objects. LoadContent is the entry point: it picks a download by the
 * element type's name, runs it under a lock, and returns null when there is no token or the type
 * is not handled. The download builds the request URL from the configured API base, the contacts
 * path and the token, fetches the bytes, decodes them as UTF-8 and parses them. UpdateAccessToken
 * can replace the token later.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone.Serialization;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.WinPhone
{
    class CloudServeManager
    {
        WinPhoneBackupDevice device;

        /// <summary>
        /// Access token appended to every request; while it is null LoadContent does nothing and
        /// returns null.
        /// </summary>
        string cloudServerToken = null;

        //multiple thread support
        private Object SyncObj = new Object(); 
        /// <summary>
        /// Read from configuration on every access, with a built-in default when the setting is
        /// absent.
        /// </summary>
        static string apiUrl { get { return BaseConfig.Instance.ReadValue("OneDrive", "ApiUrl", @"https://apis.live.net/v5.0/"); } }
        /// <summary>
        /// Ends with the query key, so the token is appended directly: request URL = apiUrl + this
        /// path + token.
        /// </summary>
        static string contactsServe = @"me/contacts?access_token=";

        public CloudServeManager(WinPhoneBackupDevice device, string sztoken)
        {
            this.device = device;
            cloudServerToken = sztoken;
        }

        private ContactRecord[] DownloadContactsInfo()
        {
            ContactRecord[] buffer = null;
            // A null download result skips parsing and yields null.
            byte[] tmp = makeApiRequest(apiUrl + contactsServe + cloudServerToken);
            if (tmp != null)
            {
                Encoding utf8 = Encoding.UTF8;
                String result = utf8.GetString(tmp);
                buffer = ParseContactInfo(result);
            }
            return buffer;
        }

        #region Load Cloud content
        //Load all Contents
        public T[] LoadContent<T>() where T : class
        {
             T[] contentlist = null;
            if(cloudServerToken != null)
            {
                //multiple thread support to avoid the race condition and synchronize
                lock (SyncObj)
                {
                    // Dispatch is by the simple type name, so only a type named ContactRecord
                    // downloads anything; any other T leaves the result null.
                    switch (typeof(T).Name)
                    {
                        case "ContactRecord":
                            // The as-cast turns the ContactRecord array into T[], which succeeds
                            // when T is ContactRecord.
                            contentlist = DownloadContactsInfo() as T[];
                            break;
                        default:
                            break;
                    }
                }//sync block end
            }
            return contentlist;
        }
        #endregion

        byte[] makeApiRequest(string requestUrl)
        {
            // One synchronous GET; a failed request throws from DownloadData and is not caught
            // here.
            WebClient client = new WebClient();
            Uri ContactInfoApi = new Uri(requestUrl);
            byte[] buffer =  client.DownloadData(ContactInfoApi);
            return buffer;

        }

        ContactRecord[] ParseContactInfo(string result)
        {
            // Expects a top-level object with a "data" array, one entry per contact; each entry is
            // copied into a new ContactRecord.
            JObject jsonObject = JObject.Parse(result);
            List<ContactRecord> buffer = new List<ContactRecord>();
            JArray contactsJSON = (JArray)jsonObject["data"];
            for (int index = 0; index < contactsJSON.Count; index++)
            {
                ContactRecord record = new ContactRecord();
                JObject recordInfo = (JObject)contactsJSON[index];
                record.FamilyName = (string)recordInfo["last_name"];
                record.GivenName = (string)recordInfo["first_name"];
                // Missing names concatenate as empty strings and Trim removes the extra space: a
                // given name of Ann with no family name gives Ann, and neither gives an empty
                // string.
                record.FullName = (record.GivenName + " " + record.FamilyName).Trim();

                // The bool cast needs is_favorite to be present; a missing value makes it throw.
                record.Favorited = (bool)recordInfo["is_favorite"];
                //Phone 
                int phoneCount = 0;
                // There are always three phone slots, in the order personal, business, mobile,
                // each with Primary 0. A slot is created even when its value is null, and the
                // nested lookup needs the phones object to exist.
                record.PhoneNumbers = new ContactRecord.NormalPropertyRecord[3];
                record.PhoneNumbers[phoneCount] = new ContactRecord.NormalPropertyRecord();
                record.PhoneNumbers[phoneCount].Name = @"personal";
                record.PhoneNumbers[phoneCount].Value = (string)recordInfo["phones"]["personal"];
                record.PhoneNumbers[phoneCount].Primary = 0;
                phoneCount++;
                record.PhoneNumbers[phoneCount] = new ContactRecord.NormalPropertyRecord();
                record.PhoneNumbers[phoneCount].Name = @"business";
                record.PhoneNumbers[phoneCount].Value = (string)recordInfo["phones"]["business"];
                record.PhoneNumbers[phoneCount].Primary = 0;
                phoneCount++;
                record.PhoneNumbers[phoneCount] = new ContactRecord.NormalPropertyRecord();
                record.PhoneNumbers[phoneCount].Name = @"mobile";
                record.PhoneNumbers[phoneCount].Value = (string)recordInfo["phones"]["mobile"];
                record.PhoneNumbers[phoneCount].Primary = 0;
                phoneCount++;

                //Email
                int emailCount = 0;
                // There are always four email slots: account, personal, business, other. Unlike
                // phones, each also gets a LabelName equal to its Name.
                record.Emails = new ContactRecord.NormalPropertyRecord[4];
                record.Emails[emailCount] = new ContactRecord.NormalPropertyRecord();
                record.Emails[emailCount].LabelName = @"account";
                record.Emails[emailCount].Name = @"account";
                record.Emails[emailCount].Value = (string)recordInfo["emails"]["account"];
                record.Emails[emailCount].Primary = 0;
                emailCount++;
                record.Emails[emailCount] = new ContactRecord.NormalPropertyRecord();
                record.Emails[emailCount].LabelName = @"personal";
                record.Emails[emailCount].Name = @"personal";
                record.Emails[emailCount].Value = (string)recordInfo["emails"]["personal"];
                record.Emails[emailCount].Primary = 0;
                emailCount++;
                record.Emails[emailCount] = new ContactRecord.NormalPropertyRecord();
                record.Emails[emailCount].LabelName = @"business";
                record.Emails[emailCount].Name = @"business";
                record.Emails[emailCount].Value = (string)recordInfo["emails"]["business"];
                record.Emails[emailCount].Primary = 0;
                emailCount++;
                record.Emails[emailCount] = new ContactRecord.NormalPropertyRecord();
                record.Emails[emailCount].LabelName = @"other";
                record.Emails[emailCount].Name = @"other";
                record.Emails[emailCount].Value = (string)recordInfo["emails"]["other"];
                record.Emails[emailCount].Primary = 0;
                emailCount++;

                //Address
                int addrCount = 0;
                // Two address slots, personal then business, with region mapped to Country and
                // state to Province.
                record.Addresses = new ContactRecord.AddressPropertyRecord[2];
                record.Addresses[addrCount] = new ContactRecord.AddressPropertyRecord();
                record.Addresses[addrCount].LabelName = @"personal";
                record.Addresses[addrCount].Name = @"personal";
                record.Addresses[addrCount].Country = (string)recordInfo["addresses"]["personal"]["region"];
                record.Addresses[addrCount].Province = (string)recordInfo["addresses"]["personal"]["state"];
                record.Addresses[addrCount].City = (string)recordInfo["addresses"]["personal"]["city"];
                record.Addresses[addrCount].Street = (string)recordInfo["addresses"]["personal"]["street"];
                record.Addresses[addrCount].PostalCode = (string)recordInfo["addresses"]["personal"]["postal_code"];
                addrCount++;
                record.Addresses[addrCount] = new ContactRecord.AddressPropertyRecord();
                record.Addresses[addrCount].LabelName = @"business";
                record.Addresses[addrCount].Name = @"business";
                record.Addresses[addrCount].Country = (string)recordInfo["addresses"]["business"]["region"];
                record.Addresses[addrCount].Province = (string)recordInfo["addresses"]["business"]["state"];
                record.Addresses[addrCount].City = (string)recordInfo["addresses"]["business"]["city"];
                record.Addresses[addrCount].Street = (string)recordInfo["addresses"]["business"]["street"];
                record.Addresses[addrCount].PostalCode = (string)recordInfo["addresses"]["business"]["postal_code"];
                addrCount++;
                buffer.Add(record);
            }

            // An empty data array gives an empty array, not null.
            return buffer.ToArray();
        }
        public void UpdateAccessToken(string accessToken)
        {
            // The new token is used by the next LoadContent call.
            cloudServerToken = accessToken;
        }
    }
}

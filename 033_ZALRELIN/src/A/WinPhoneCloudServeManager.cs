/*
 * Downloads contact data over HTTP and turns the JSON response into ContactRecord arrays.
 * LoadContent<T> is the entry point: it runs only when a query value is set, lets one caller at a
 * time through a private lock, and picks its work by the name of T. Any type name other than the
 * one matched gets null. LoadContacts builds the address from two static fragments plus the query
 * value, downloads it with WebClient, decodes it as UTF-8 and passes it to ParseContacts.
 * ParseContacts maps each array element to a record with a fixed number of phone, email and
 * address slots.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using ZALRELIN.Device.WinPhone.Serialization;
using WUL;
namespace A
{
   internal class WinPhoneCloudServeManager
   {
      private WinPhoneDevice device;

      /// <summary>
      /// Appended to the request address exactly as stored, after UrlPrefix and UrlPath.
      /// </summary>
      private string queryValue;

      /// <summary>
      /// Makes LoadContent calls on one instance run one after another, so two downloads and parses
      /// never overlap.
      /// </summary>
      private object syncRoot = new object();

      /// <summary>
      /// Create a contact list downloader.
      /// </summary>
      public WinPhoneCloudServeManager(WinPhoneDevice device, string queryValue)
      {
         this.device = device;
         this.queryValue = queryValue;
      }

      /// <summary>
      /// Resolved once per type through EOL.I and shared by every instance.
      /// </summary>
      private static readonly string UrlPrefix = EOL.I(287);

      private static readonly string UrlPath = EOL.I(342);

      private ContactRecord[] LoadContacts()
      {
         // Starts as an empty array, so a null download result yields zero contacts rather than
         // null.
         ContactRecord[] contacts = new ContactRecord[0];
         byte[] data = DownloadData(string.Concat(new object[]
         {
            UrlPrefix,
            UrlPath,
            queryValue
         }));
         if (data != null)
         {
            Encoding encoding = Encoding.UTF8;
            string json = encoding.GetString(data);
            contacts = ParseContacts(json);
         }
         return contacts;
      }

      /// <summary>
      /// Get the records of the requested type.
      /// </summary>
      public T[] LoadContent<T>() where T : class
      {
         T[] result = null;
         if (queryValue != null)
         {
            lock (syncRoot)
            {
               // The switch has only a null case and a default. The real check is the name
               // comparison inside default, so a T whose name does not match leaves result null.
               switch (typeof(T).Name)
               {
                  case null:
                     break;
                  default:
                     if (typeof(T).Name == EOL.I(1))
                     {
                        // Cast through object because T is generic. If T is not ContactRecord
                        // itself, the as cast yields null.
                        result = (object)LoadContacts() as T[];
                     }
                     break;
               }
            }
         }
         return result;
      }

      private byte[] DownloadData(string address)
      {
         WebClient client = new WebClient();
         // WebClient.DownloadData throws WebException on network or HTTP errors. Nothing here
         // catches it, so it propagates out of LoadContent, and the lock is still released because
         // the call sits inside a lock statement.
         byte[] data = client.DownloadData(new Uri(address));
         return data;
      }

      private ContactRecord[] ParseContacts(string json)
      {
         JObject root = JObject.Parse(json);
         List<ContactRecord> contacts = new List<ContactRecord>();
         // Contacts are read from one array property of the root object. Each element's fields are
         // then read by fixed keys.
         JArray items = (JArray)root[EOL.I(28)];
         for (int index = 0; index < items.Count; index++)
         {
            ContactRecord contact = new ContactRecord();
            JObject item = (JObject)items[index];
            contact.FamilyName = (string)item[EOL.I(37)];
            contact.GivenName = (string)item[EOL.I(56)];
            // Given and family names are joined with no separator, so given "X" and family "Y"
            // give the full name "XY".
            contact.FullName = contact.GivenName + contact.FamilyName;
            // A missing key makes the string casts above return null, but this bool cast has no
            // value to fall back on and throws instead.
            contact.Favorited = (bool)item[EOL.I(77)];

            JToken phones = item[EOL.I(117)];
            // Always three phone slots in a fixed label order, even when the JSON lacks some of
            // them. A missing label gets a null Value.
            contact.PhoneNumbers = new ContactRecord.NormalPropertyRecord[]
            {
               CreatePhoneNumber(phones, EOL.I(100)),
               CreatePhoneNumber(phones, EOL.I(130)),
               CreatePhoneNumber(phones, EOL.I(147))
            };

            JToken emails = item[EOL.I(175)];
            // Always four email slots. Labels EOL.I(100) and EOL.I(130) are also used for the
            // phone and address slots, so each one keys a different sub-object in each section.
            contact.Emails = new ContactRecord.NormalPropertyRecord[]
            {
               CreateEmail(emails, EOL.I(160)),
               CreateEmail(emails, EOL.I(100)),
               CreateEmail(emails, EOL.I(130)),
               CreateEmail(emails, EOL.I(188))
            };

            JToken addresses = item[EOL.I(199)];
            contact.Addresses = new ContactRecord.AddressPropertyRecord[]
            {
               CreateAddress(addresses, EOL.I(100)),
               CreateAddress(addresses, EOL.I(130))
            };

            contacts.Add(contact);
         }
         return contacts.ToArray();
      }

      private static ContactRecord.NormalPropertyRecord CreatePhoneNumber(JToken phones, string label)
      {
         ContactRecord.NormalPropertyRecord phone = new ContactRecord.NormalPropertyRecord();
         phone.Name = label;
         phone.Value = (string)phones[label];
         // Primary is always set to 0, whatever the JSON contains.
         phone.Primary = 0;
         return phone;
      }

      private static ContactRecord.NormalPropertyRecord CreateEmail(JToken emails, string label)
      {
         ContactRecord.NormalPropertyRecord email = new ContactRecord.NormalPropertyRecord();
         // Emails set both LabelName and Name to the label, whereas phone numbers set only Name.
         email.LabelName = label;
         email.Name = label;
         email.Value = (string)emails[label];
         email.Primary = 0;
         return email;
      }

      private static ContactRecord.AddressPropertyRecord CreateAddress(JToken addresses, string label)
      {
         ContactRecord.AddressPropertyRecord address = new ContactRecord.AddressPropertyRecord();
         // Each address label maps to a nested object whose five fields have their own keys. If
         // the label is absent, source is null and indexing it throws NullReferenceException.
         JToken source = addresses[label];
         address.LabelName = label;
         address.Name = label;
         address.Country = (string)source[EOL.I(218)];
         address.Province = (string)source[EOL.I(231)];
         address.City = (string)source[EOL.I(242)];
         address.Street = (string)source[EOL.I(251)];
         address.PostalCode = (string)source[EOL.I(264)];
         return address;
      }

      /// <summary>
      /// Changing this value affects later downloads; passing null disables LoadContent&lt;T&gt;.
      /// </summary>
      public void UpdateAccessToken(string value)
      {
         queryValue = value;
      }
   }
}

// Stands in for the online account's REST service (a sign-in and cloud service, not rebuilt) that
// part 033's CloudServeManager asks for an account's contacts. Given an access token and a file of
// contacts, it answers GET me/contacts?access_token=TOKEN under its address with the file's
// contacts in the service's form: {"data":[...]}, each contact with all its fields, null where the
// file has none. Another token is refused as the service refuses a token it did not issue (401 and
// an error object), another path is not found (404).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace OneDriveService
{
	public class AccountService : IDisposable
	{
		static readonly string [] Phones = { "personal", "business", "mobile" };
		static readonly string [] Emails = { "account", "personal", "business", "other" };
		static readonly string [] Addresses = { "personal", "business" };
		static readonly string [] AddressFields = { "region", "state", "city", "street", "postal_code" };

		readonly HttpListener listener = new HttpListener ();
		readonly string token;
		readonly string contactsFile;

		/// <summary>The service's address, for Config.ini's [OneDrive] ApiUrl.</summary>
		public string Address { get; private set; }

		/// <summary>Serves the account that token signs in to, whose contacts are the JSON array in contactsFile; port 0 takes a free one.</summary>
		public AccountService (string token, string contactsFile, int port = 0)
		{
			this.token = token;
			this.contactsFile = contactsFile;
			if (port == 0) {
				TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				port = ((IPEndPoint) probe.LocalEndpoint).Port;
				probe.Stop ();
			}
			Address = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add (Address);
			listener.Start ();
			new Thread (Serve) { IsBackground = true }.Start ();
		}

		public void Dispose ()
		{
			listener.Close ();
		}

		void Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext ();
				} catch (Exception) {
					return;
				}
				string body;
				if (context.Request.Url.AbsolutePath != "/me/contacts") {
					context.Response.StatusCode = 404;
					body = Error ("request_url_invalid", "The URL isn't valid.");
				} else if (context.Request.QueryString ["access_token"] != token) {
					context.Response.StatusCode = 401;
					body = Error ("request_token_invalid", "The access token isn't valid.");
				} else
					body = Contacts ();
				byte [] bytes = Encoding.UTF8.GetBytes (body);
				context.Response.ContentType = "application/json; charset=UTF-8";
				context.Response.OutputStream.Write (bytes, 0, bytes.Length);
				context.Response.Close ();
			}
		}

		static string Error (string code, string message)
		{
			return new JObject { { "error", new JObject { { "code", code }, { "message", message } } } }.ToString ();
		}

		string Contacts ()
		{
			JArray data = new JArray ();
			foreach (JObject kept in JArray.Parse (File.ReadAllText (contactsFile))) {
				JObject addresses = new JObject ();
				foreach (string name in Addresses)
					addresses.Add (name, Fields (kept ["addresses"]? [name], AddressFields));
				data.Add (new JObject {
					{ "first_name", kept ["first_name"] },
					{ "last_name", kept ["last_name"] },
					{ "is_favorite", kept ["is_favorite"] ?? false },
					{ "phones", Fields (kept ["phones"], Phones) },
					{ "emails", Fields (kept ["emails"], Emails) },
					{ "addresses", addresses },
				});
			}
			return new JObject { { "data", data } }.ToString ();
		}

		static JObject Fields (JToken kept, string [] names)
		{
			JObject fields = new JObject ();
			foreach (string name in names)
				fields.Add (name, kept? [name]);
			return fields;
		}

		/// <summary>OneDriveService.exe TOKEN CONTACTS.json [PORT]: prints its address and serves until it is stopped.</summary>
		static int Main (string [] args)
		{
			if (args.Length < 2) {
				Console.Error.WriteLine ("usage: OneDriveService.exe TOKEN CONTACTS.json [PORT]");
				return 2;
			}
			AccountService service = new AccountService (args [0], args [1], args.Length > 2 ? int.Parse (args [2]) : 0);
			Console.WriteLine (service.Address);
			Thread.Sleep (Timeout.Infinite);
			return 0;
		}
	}
}

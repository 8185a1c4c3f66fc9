/*
 * HTTP JSON request that signs its parameters and verifies a signed response. Before the request
 * is built or sent, AutoTimestampAndFingerPrint adds a timestamp, sorts parameters by name and
 * stores an MD5 over the key, the serialized parameters and a second constant as requestvc,
 * appending it as vc. CheckResponse then demands the echoed vc, checks the cc hash over the
 * response timestamp and remaining fields, seeds OnlineDateTime from the server time and strips
 * the signing fields.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using ZALRELIN.Device;
using ZALRELIN.Common;

namespace ZALRELIN.Net
{
	public class WasTimestampRequestTask : HttpRequestJsonTask
	{
		internal const string key = "YOUR_WAF_KEY";
		const string fingerprint = "YOUR_WAF_FINGERPRINT_SECRET";

		const string key1 = "YOUR_WAF_RESPONSE_KEY1";
		const string key2 = "YOUR_WAF_RESPONSE_KEY2";
		const string key3 = "YOUR_WAF_RESPONSE_KEY3";

		bool autofingerprint;
		bool autotimestamp;
		protected string requestvc;
		DateTime responseTime;

		/// <summary>
		/// Controls only whether the key travels as a parameter; the key is part of the hashed text
		/// either way.
		/// </summary>
		bool sendkeyparam = true;


		public WasTimestampRequestTask(string baseUrl,
			bool autofingerprint,
			bool autotimestamp,
			params RequestParameter[] parameters)
			:base(baseUrl, parameters)
		{
			this.autofingerprint = autofingerprint;
			this.autotimestamp = autotimestamp;
		}

		static Comparison<RequestParameter> ParamComparer = (a, b) =>
		{
			return String.Compare(a.Name, b.Name, StringComparison.InvariantCulture);
		};

		protected void AutoTimestampAndFingerPrint()
		{
			if (autotimestamp)
			{
				long timestamp = DateTimeUtils.ToEpoch(OnlineDateTime.UtcNow);
				parameters.Add(new RequestParameter("timestamp", timestamp.ToString()));
			}

			if (autofingerprint)
			{
				// Sorting by name with invariant culture makes the hashed text independent of the
				// order in which parameters were added; key and vc are appended after hashing and
				// so are not covered by it.
				parameters.Sort(ParamComparer);

				StringBuilder builder = new StringBuilder();
				builder.Append(key);

				this.SerializeParameters(parameters, builder);
				builder.Append(fingerprint);

				string vc = HashHelper.ComputeMD5(builder.ToString(), System.Text.Encoding.UTF8, false);
				this.requestvc = vc;
				if (sendkeyparam)
					parameters.Add(new RequestParameter("key", key));
				parameters.Add(new RequestParameter("vc", vc));
			}
		}

		void SerializeParameters(IList<RequestParameter> properties, StringBuilder builder)
		{
			// Builds a brace-wrapped, comma-separated list of each parameter's compact form,
			// skipping empty ones and those with a null value; with parameters a and b it yields
			// an opening brace, a, a comma, b and a closing brace.
			builder.Append("{");
			int n = 0;
			foreach (RequestParameter p in properties)
			{
				if (!p.IsEmpty && p.Value.Type != JTokenType.Null)
				{
					if (n > 0) builder.Append(',');
					builder.Append(p.ToString(Formatting.None));
					n++;
				}
			}
			builder.Append("}");
		}

		protected override bool OnWork(object workUserState)
		{
			// Two steps: signing, then the base class's send.
			this.StepCount = 2;
			AutoTimestampAndFingerPrint();
			IncStep();
			return base.OnWork(workUserState);
		}

		new public string BuildRequestUrl()
		{
			AutoTimestampAndFingerPrint();
			int reqStep, reqTotalStep;
			return base.BuildRequestUrl(out reqStep, out reqTotalStep);
		}

		new public bool CheckResponseText(string text)
		{
			return this.CheckResponse(text);
		}

		protected override bool CheckResponse(JObject response)
		{
			bool result = base.CheckResponse(response);

			if (!result) return false;

			string respVc = Convert.ToString(response["vc"]);
			// The echoed vc is required only when this request computed one, that is when
			// autofingerprint was set and signing has run.
			if (!string.IsNullOrEmpty(requestvc))
			{
				if (respVc != requestvc)
				{
					ErrorText = "Invalid response";
					return false;
				}
			}

			string cc = Convert.ToString(response["cc"]);
			string timestamp = Convert.ToString(response["timestamp"]);
			long epoch = (long)response["timestamp"];
			DateTime utcTime = DateTimeUtils.DateTimeFromEpoch(epoch);
			this.responseTime = utcTime;
				// The first verified response starts the online clock with the server time in
				// local form; later responses leave it untouched.
				if (!OnlineDateTime.IsRunning)
					OnlineDateTime.Start(utcTime.ToLocalTime());

			JObject parameter = new JObject();
			foreach (var p in response.Properties())
			{
				if (!string.Equals(p.Name, "cc", StringComparison.InvariantCultureIgnoreCase))
					parameter.Add(p.Name, p.Value);
			}

			StringBuilder builder = new StringBuilder();

			builder.Append(key1);
			builder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(timestamp)));
			builder.Append(key2);

			// Every field except cc, matched case-insensitively, goes into the hash, with each
			// slash escaped by a backslash before base64 encoding.
			string parametersString = parameter.ToString(Formatting.None).Replace("/", "\\/");
			builder.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(parametersString)));
			builder.Append(key3);

			string checkcc = HashHelper.ComputeMD5(Convert.ToBase64String(Encoding.UTF8.GetBytes(builder.ToString())), Encoding.UTF8,false).ToUpper();
			result = String.Equals(cc, checkcc);
			if (!result) ErrorText = "Invalid response fingerprint";
			// The signing fields are removed whatever the result, so handlers see only the
			// payload.
			response.Remove("cc");
			response.Remove("vc");
			response.Remove("timestamp");
			return result;
		}

		public DateTime ResponseTime { get { return responseTime; } }

		public bool SendKey
		{
			get
			{
				return this.sendkeyparam;
			}
			set
			{
				this.sendkeyparam = value;
			}
		}


	}
}

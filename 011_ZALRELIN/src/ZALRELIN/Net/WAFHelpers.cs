/*
 * Shortcuts that turn plain key/value pairs into a timestamped, fingerprinted request, either to
 * get its URL or to send it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

using Device = ZALRELIN.Device;
using ZALRELIN.Common;

namespace ZALRELIN.Net
{
	public static class WAFHelpers
	{
		#region  GetWAFUrl/SendWAFHttpRequest


		public static string GetWAFUrl(string baseUrl, Dictionary<string, string> parameters)
		{
			List<RequestParameter> paramsList = new List<RequestParameter>();
			foreach (var item in parameters)
			{
				paramsList.Add(new RequestParameter(item.Key, item.Value));
			}

			// Both flags are true, so the URL carries a timestamp plus key and vc parameters; the
			// request itself is not sent.
			WasTimestampRequestTask requestTask = new WasTimestampRequestTask(baseUrl, true, true, paramsList.ToArray());
			return requestTask.BuildRequestUrl();
		}

		public static void SendWAFHttpRequest(string baseUrl, params KeyValuePair<string, string>[] parameters)
		{
			List<RequestParameter> paramsList = new List<RequestParameter>();
			foreach (var item in parameters)
			{
				paramsList.Add(new RequestParameter(item.Key, item.Value));
			}

			WasTimestampRequestTask requestTask = new WasTimestampRequestTask(baseUrl, true, true, paramsList.ToArray());
			// Only starts the task; its response and error are not read here.
			requestTask.Start();
		}
		#endregion
	}
}

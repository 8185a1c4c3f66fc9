/*
 * Exchanges an OAuth authorization code for an access token and builds a connected phone backup
 * device from that token. getAcessToken appends the code to a prebuilt token-endpoint query and
 * reads access_token from the JSON reply. CreatDeviceByToken sets the token on a new
 * WinPhoneBackupDevice through IOneDriveToken, then calls Connect before returning it.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;

namespace ZALRELIN.Device.WinPhone
{
    public class WinphoneManager
    {
        static string client_id = "YOUR_CLIENT_ID";
        static string client_secret = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// The query string ends with an empty code= parameter, so the authorization code must be
        /// appended at the very end.
        /// </summary>
        static string accessTokenUrl = String.Format("https://login.live.com/oauth20_token.srf?client_id={0}&client_secret={1}&redirect_uri=https://login.live.com/oauth20_desktop.srf&grant_type=authorization_code&code=", client_id, client_secret);
        static string userSignOutUrl = String.Format("https://login.live.com/oauth20_logout.srf?client_id={0}&redirect_uri=https://login.live.com/oauth20_desktop.srf", client_id);
        static string apiUrl = "https://apis.live.net/v5.0/";
        
        public IMobileDevice CreatDeviceByToken(string strToken)
        {
            // A null or empty token yields no device, so the empty string that getAcessToken
            // returns on failure produces null here.
            if (string.IsNullOrEmpty(strToken))
            {
                return null;
            }
            else
            {

                WinPhoneBackupDevice device = new WinPhoneBackupDevice();
                IOneDriveToken t=device as IOneDriveToken;
                t.Token=strToken;
                device.Connect();
                return device;
            }
        }

        /// <summary>
        /// 通过authCode获取token
        /// </summary>
        /// <param name="authCode"></param>
        /// <returns></returns>
        public static string getAcessToken(string authCode)
        {
            string photo_UploadUrl = accessTokenUrl + authCode;
            WebClient wc = new WebClient();
            try
            {
                string accessTokenRequestString = wc.DownloadString(new System.Uri(photo_UploadUrl));
                JObject jObject = JObject.Parse(accessTokenRequestString);
                // If the reply has no access_token field, this returns null rather than an empty
                // string.
                return (string)jObject["access_token"];
            }
            catch
            {
                // Any failure here, whether a network error or unparsable JSON, returns an empty
                // string instead of throwing.
                return string.Empty;
            }
        }
    }
    public interface IOneDriveToken
    {
        string Token { get; set; }
    }
}

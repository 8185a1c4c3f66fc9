/*
 * Voicemail record with an extra numeric uid and a token string.
 */
namespace ZALRELIN.Device.Base
{
    public class IOSVoicemailRecord : BaseVoicemailRecord
    {
        public long uid;
        public string token;
    }
}

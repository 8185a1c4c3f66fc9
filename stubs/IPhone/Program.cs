// Runs the iPhone stand-in as a program of its own: each argument is one phone plugged in, a JSON
// object of its lockdown values (its UniqueDeviceID among them). It serves at USBMUXD_SOCKET_ADDRESS
// (host:port) or, with none set, on a loopback port, which it prints, until it is ended.
using System;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using ZALRELIN.Serialization;

namespace IPhone
{
    static class Program
    {
        static void Main(string[] args)
        {
            IPhonePeer peer = new IPhonePeer();
            foreach (string phone in args)
            {
                NSDictionary values = (NSDictionary)Value(JToken.Parse(phone));
                peer.Plug(values.TryGetString("UniqueDeviceID"), values);
            }
            Console.WriteLine("USBMUXD_SOCKET_ADDRESS=" + peer.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        static object Value(JToken json)
        {
            if (json.Type == JTokenType.Object)
            {
                NSDictionary dict = new NSDictionary();
                foreach (JProperty p in ((JObject)json).Properties())
                    dict[p.Name] = Value(p.Value);
                return dict;
            }
            if (json.Type == JTokenType.Array)
                return new NSArray(json.Select(Value).ToArray());
            return ((JValue)json).Value;
        }
    }
}

/*
 * Returns null from InitializeLifetimeService, which gives a remoted ConnectionEndPoint an
 * infinite lease, so lease expiry never disconnects it.
 */
using System;
using System.Security.Cryptography;
using System.Timers;
using System.Resources;
using ZALRELIN.Device;
using ZALRELIN.Device.Interop;


namespace ConnectionHub
{
      public partial class ConnectionEndPoint : System.MarshalByRefObject, VUD, WUD
      {
          public override object InitializeLifetimeService()
          {
              return null;
          }
      }
}

namespace A
{
   /// <summary>
   /// Create a Windows Phone device manager.
   /// </summary>
   public static class WinPhoneDeviceManager
   {
      /// <summary>
      /// Every call returns a new WinPhoneDevice instance.
      /// </summary>
      public static CBI CreateDevice()
      {
         return new WinPhoneDevice();
      }
   }
}

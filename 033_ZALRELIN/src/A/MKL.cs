namespace A
{
   /// <summary>
   /// Create a Windows Phone device manager.
   /// </summary>
   public static class MKL
   {
      /// <summary>
      /// Every call returns a new YNL instance.
      /// </summary>
      public static CBI I()
      {
         return new YNL();
      }
   }
}

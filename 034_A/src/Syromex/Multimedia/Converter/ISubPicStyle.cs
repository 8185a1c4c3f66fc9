/*
 * Describes the look and placement of subtitle pictures: font, colors, shadow, halation, outline,
 * angle, position and distance mode. As with the other IUnknown-based interfaces here, COM reaches
 * members by vtable slot in declaration order. Properties therefore must not be reordered,
 * inserted or removed without matching the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.Multimedia.Converter
{
    [ComVisible(true)]
    [Guid("C1F9B26F-24E2-4C43-8D45-E5285456B0B1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISubPicStyle
    {
         /// <summary>
         /// Declared as int rather than bool, as are bShadow and bIsUseOutline, so it crosses COM
         /// as a plain 32-bit value.
         /// </summary>
         int bUseDefaultStype
         {
             get;
             set;
         }

         string szFontName
         {
             get;
             set;
         }

         int nFountSize
         {
             get;
             set;
         }

         uint uStyle
         {
             get;
             set;
         }

        //COLOR
         int Color
         {
             get;
             set;
         }

         int bShadow
         {
             get;
             set;
         }

         SHADOWPARAM paramShadow
         {
             get;
             set;
         }

         int nHalation
         {
             get;
             set;
         }

        //COLOR
         int crHalation
         {
             get;
             set;
         }

        //BOOL
         int bIsUseOutline
         {
             get;
             set;
         }

         int nOutLineWidth
         {
             get;
             set;
         }

        //COLOR
         int crOutLineColor
         {
             get;
             set;
         }

         int nAngle
         {
             get;
             set;
         }

         int nLeftTopX
         {
             get;
             set;
         }

         int nLeftTopY
         {
             get;
             set;
         }

         int nToVideoPicDis
         {
             get;
             set;
         }

         SUBPCI_DISTANCE_MODE eSubpicDistanceMode
         {
             get;
             set;
         }
    }
}

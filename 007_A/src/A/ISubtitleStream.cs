/*
 * Native subtitle stream accessors in vtable order. GetSubPicType, GetId and GetFourCC return raw
 * values under PreserveSig. GetLanguage and GetCodecName throw on failure and return BStr strings.
 */
namespace A {
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
ComImport,
Guid
(
"FB73C029-B0BD-4cbb-A0CE-971E64D4BDD4"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface ISubtitleStream
{
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
SubPicType
GetSubPicType() ;
 [
MethodImpl
(MethodImplOptions.PreserveSig)
]   int
GetId() ;

 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
uint
GetFourCC() ;

 
string
GetLanguage() ;

 
string
GetCodecName() ;
}
}

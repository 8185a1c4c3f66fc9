/*
 * Exposes a managed interface to COM that extends LZM, adding read-only SubPicType and Language
 * properties at dispatch ids 1 and 2.
 */
namespace A {
using System;
using System.Runtime.InteropServices;
using EventHandler=System.EventHandler;
[
ComVisible
(true) ,
InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
,


Guid
(
"942B7980-4672-438e-8285-B36134AF9241"
)
]
public interface ISubtitleStreamInfo :
LZM
{
 [
DispId
(1)
]
SubPicType
SubPicType{
 get ;}
 [
DispId
(2)
]
string
Language{
 get ;}
}
}

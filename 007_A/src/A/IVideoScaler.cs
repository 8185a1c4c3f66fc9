/*
 * Native scaler settings in vtable order. The Set methods, GetOutputSize and EB throw on a failing
 * HRESULT. GetInterpolationMode and GetZoomMode return their enum directly, so values outside the
 * enum pass through unchecked.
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
"D7F70D4F-AAD6-4d92-9CE4-B95641E2D865"
) ,

InterfaceType
(
ComInterfaceType.InterfaceIsIUnknown
)
]
public interface IVideoScaler
{


void SetOutputSize
(
int
I ,

int
Z
)
;


void GetOutputSize
(
out
int
I ,

out
int
Z
)
;


void SetInterpolationMode
(
VideoInterpolationMode
I
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
VideoInterpolationMode
GetInterpolationMode() ;


void SetZoomMode
(
VideoZoomMode
I
)
;


 [
MethodImpl
(MethodImplOptions.PreserveSig)
]
VideoZoomMode
GetZoomMode() ;


void EB
(
int
I ,

int
Z
)
;
}
}

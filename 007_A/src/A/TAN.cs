namespace A {
using System;
using EventHandler=System.EventHandler;
/// <summary>
/// Factory callback that builds an IDecodedStream from a media type and flags.
/// </summary>
public

delegate
IDecodedStream
TAN (GBN
mediaType,
WXM
flags) ;
}

namespace A {
using System;
using EventHandler=System.EventHandler;
/// <summary>
/// Factory callback that builds an EYM from a media type and flags.
/// </summary>
public

delegate
EYM
TAN (GBN
mediaType,
WXM
flags) ;
}

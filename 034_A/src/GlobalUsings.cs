// The connection kinds of a COM class registration are the runtime's own.
global using ComRegistrationConnectionType = System.Runtime.InteropServices.RegistrationConnectionType;
// Names part 007's obfuscated files use for its stream descriptions, and the library namespaces
// its obfuscated types live in.
global using LZM = Syromex.Multimedia.IMediaStreamInfo;
global using MZM = Syromex.Multimedia.IMediaVideoInfo;
global using NZM = Syromex.Multimedia.IMediaAudioInfo;
global using OSP.Media.Demux;
global using Helper.Interfaces;
global using Ws.Av;
global using Ws.Av.VfW;
global using OBN = Syromex.Multimedia.SUBPCI_DISTANCE_MODE;

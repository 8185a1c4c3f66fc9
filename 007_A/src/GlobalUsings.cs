// Names this part's files use for one type under two names, and the library namespaces that the
// obfuscated files take their types from.
global using MEDIA_CAPABILITIES = A.PCN;
global using LZM = Syromex.Multimedia.IMediaStreamInfo;
global using MZM = Syromex.Multimedia.IMediaVideoInfo;
global using NZM = Syromex.Multimedia.IMediaAudioInfo;
global using JBN = Syromex.Multimedia.ImageData;
global using RZM = A.StreamInfo;
global using WZM = A.VideoStreamInfo;
global using XZM = A.AudioStreamInfo;
global using YZM = A.SubtitleStreamInfo;
global using TZM = A.AudioStreamInfoCollection;
global using UZM = A.SubtitleStreamInfoCollection;
global using OSP.Media.Demux;
global using Helper.Interfaces;
global using Ws.Av;
global using Ws.Av.VfW;

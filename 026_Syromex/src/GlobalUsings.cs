// Syromex.Multimedia.MetaTags is the TagLib# library under another namespace: the names the files
// give its types.
global using AbstractMetaFile = TagLib.File;
global using IPicture = TagLib.IPicture;

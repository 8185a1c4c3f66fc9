/*
 * Sorts files from an unpacked backup folder tree into picture, media and other path lists,
 * copying some into per-kind output folders. The constructor fixes the root and creates those
 * folders. I, Z and ql each create their own list, scan the source folders that feed it, and pass
 * every FileInfo through Sort, which classifies by extension, and Store, which filters and
 * records. Files of one shared source folder are scanned once and cached in sharedFiles for all
 * three calls. The TRACE define keeps the Trace.WriteLine progress messages compiled in.
 */
#define TRACE

namespace BlackBerryBackup10Device
{
    using Tasks;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public class MDC
    {
        private List<String> pictureFiles;
        private List<String> mediaFiles;
        private List<String> otherFiles;
        private List<String> extraMediaFiles;
        public String kl;
        public String km;
        public String kn;
        private String rootFolder;
        private String pictureFolder;
        private String mediaFolder;
        private String otherFolder;
        private String backupPath;
        private List<FileInfo> sharedFiles;

        /// <summary>
        /// kl, km and kn are the extension strings for pictures, media and others; a file's
        /// lower-cased extension is tested against them with Contains.
        /// </summary>
        public MDC(String path)
        {
            this.kl = LFC.I(15993);
            this.km = LFC.I(16068);
            this.kn = LFC.I(16270);
            this.backupPath = path;
            this.rootFolder = Path.Combine(path, LFC.I(16412));
            // When SOK.BB is false, one substring of the root path is replaced by another;
            // CopyRenamedFiles treats its folder the same way.
            if (!SOK.BB)
            {
                this.rootFolder = this.rootFolder.Replace(LFC.I(987), LFC.I(990));
            }
            this.CreateFolders();
        }

        /// <summary>
        /// The output folders are built from rootFolder, so this must run after it is set.
        /// CreateDirectory also creates any missing parents.
        /// </summary>
        private void CreateFolders()
        {
            this.pictureFolder = Path.Combine(this.rootFolder, LFC.I(14960));
            this.mediaFolder = Path.Combine(this.rootFolder, LFC.I(14977));
            this.otherFolder = Path.Combine(this.rootFolder, LFC.I(14994));
            if (!Directory.Exists(this.pictureFolder))
            {
                Directory.CreateDirectory(this.pictureFolder);
            }
            if (!Directory.Exists(this.mediaFolder))
            {
                Directory.CreateDirectory(this.mediaFolder);
            }
            if (!Directory.Exists(this.otherFolder))
            {
                Directory.CreateDirectory(this.otherFolder);
            }
        }

        /// <summary>
        /// Only the media flag is passed on, so Store never touches the picture or other lists,
        /// which may still be null. Both media lists are replaced on each call, but files already
        /// copied to the media folder stay.
        /// </summary>
        public List<String> I(bool includeExtra)
        {
            Trace.WriteLine(LFC.I(15011));
            this.mediaFiles = new List<String>();
            this.extraMediaFiles = new List<String>();
            String folder = Path.Combine(this.rootFolder, LFC.I(15072));
            if (Directory.Exists(folder))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles(LFC.I(943), SearchOption.AllDirectories);
                this.Sort(files, false, false, true);
                this.CollectSharedFiles(true, false, false);
            }
            else
            {
                Trace.WriteLine(NFC.I(LFC.I(15083), folder));
            }
            // Extra files come from the top level only and go to extraMediaFiles. That list is
            // then appended to mediaFiles without a duplicate check, so a path already in both
            // appears twice.
            if (includeExtra)
            {
                String extraFolder = Path.Combine(this.rootFolder, LFC.I(15160));
                if (Directory.Exists(extraFolder))
                {
                    DirectoryInfo directory = new DirectoryInfo(extraFolder);
                    FileInfo[] files = directory.GetFiles(LFC.I(943), SearchOption.TopDirectoryOnly);
                    foreach (FileInfo file in files)
                    {
                        String name = IZB.I(file.Name);
                        // Extra files are matched with Contains on the whole media string, so a
                        // substring of it also counts as a match; a file with no extension does not.
                        if (file.Extension.Length != 0 && this.km.Contains(file.Extension.ToLower()))
                        {
                            this.Store(3, file, name);
                        }
                    }
                    this.mediaFiles.AddRange(this.extraMediaFiles);
                }
                else
                {
                    Trace.WriteLine(NFC.I(LFC.I(15083), extraFolder));
                }
            }
            Trace.WriteLine(BIC.I(LFC.I(15171), (object)this.mediaFiles.Count));
            return this.mediaFiles;
        }

        /// <summary>
        /// Sources are read in order: shared, top-level, then the picture folder. Store's Contains
        /// check keeps a path from being listed twice. Renamed copies are added last, when
        /// requested.
        /// </summary>
        public List<String> Z(bool includeRenamed)
        {
            Trace.WriteLine(LFC.I(15228));
            this.pictureFiles = new List<String>();
            this.CollectSharedFiles(false, false, true);
            this.CollectTopLevelFiles(true, false);
            this.CollectFolderFiles();
            if (includeRenamed)
            {
                this.CopyRenamedFiles();
            }
            Trace.WriteLine(BIC.I(LFC.I(15289), (object)this.pictureFiles.Count));
            return this.pictureFiles;
        }

        /// <summary>
        /// Reads the top-level folder, the shared folder and a recursive scan of one more folder,
        /// with only the others flag set each time.
        /// </summary>
        public List<String> ql()
        {
            Trace.WriteLine(LFC.I(15346));
            this.otherFiles = new List<String>();
            this.CollectTopLevelFiles(false, true);
            this.CollectSharedFiles(false, true, false);
            String folder = Path.Combine(this.rootFolder, LFC.I(15407));
            if (Directory.Exists(folder))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles(LFC.I(943), SearchOption.AllDirectories);
                this.Sort(files, false, true, false);
            }
            else
            {
                Trace.WriteLine(NFC.I(LFC.I(15420), folder));
            }
            Trace.WriteLine(BIC.I(LFC.I(15497), (object)this.otherFiles.Count));
            return this.otherFiles;
        }

        /// <summary>
        /// The shared folder is rescanned whenever the cache is null or empty, so a missing or
        /// empty folder is scanned again on every call. The flags arrive as media, others, pictures
        /// and are passed to Sort as pictures, others, media.
        /// </summary>
        private void CollectSharedFiles(bool media, bool others, bool pictures)
        {
            if (this.sharedFiles == null || this.sharedFiles.Count == 0)
            {
                this.sharedFiles = new List<FileInfo>();
                String folder = Path.Combine(this.rootFolder, LFC.I(946));
                if (Directory.Exists(folder))
                {
                    DirectoryInfo directory = new DirectoryInfo(folder);
                    this.sharedFiles.AddRange(directory.GetFiles(LFC.I(943), SearchOption.AllDirectories));
                }
                else
                {
                    Trace.WriteLine(NFC.I(LFC.I(15554), folder));
                }
            }
            this.Sort(this.sharedFiles.ToArray(), pictures, others, media);
        }

        /// <summary>
        /// Copies each matching file beside itself under a name built by NFC.I, overwrites any
        /// earlier copy, and lists the copy. These copies bypass Store, so there is no size limit
        /// or duplicate check, and a failed copy is not caught and propagates out of Z.
        /// </summary>
        private void CopyRenamedFiles()
        {
            String folder = Path.Combine(this.rootFolder, LFC.I(15649));
            if (!SOK.BB)
            {
                folder = folder.Replace(LFC.I(987), LFC.I(990));
            }
            if (Directory.Exists(folder))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles(LFC.I(943), SearchOption.AllDirectories);
                foreach (FileInfo file in files)
                {
                    if (RFC.I(file.Extension.ToLower(), LFC.I(15700)))
                    {
                        String copy = Path.Combine(file.DirectoryName, NFC.I(Path.GetFileNameWithoutExtension(file.FullName), LFC.I(15711)));
                        File.Copy(file.FullName, copy, true);
                        this.pictureFiles.Add(copy);
                    }
                }
            }
            else
            {
                Trace.WriteLine(NFC.I(LFC.I(15720), folder));
            }
        }

        private void CollectFolderFiles()
        {
            String folder = Path.Combine(this.rootFolder, LFC.I(15805));
            if (Directory.Exists(folder))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles(LFC.I(943), SearchOption.AllDirectories);
                this.Sort(files, true, false, false);
            }
            else
            {
                Trace.WriteLine(NFC.I(LFC.I(15818), folder));
            }
        }

        /// <summary>
        /// GetFiles without a pattern reads only the folder's own files, not subfolders; media is
        /// never enabled from here.
        /// </summary>
        private void CollectTopLevelFiles(bool pictures, bool others)
        {
            String folder = Path.Combine(this.rootFolder, LFC.I(15903));
            if (Directory.Exists(folder))
            {
                DirectoryInfo directory = new DirectoryInfo(folder);
                FileInfo[] files = directory.GetFiles();
                this.Sort(files, pictures, others, false);
            }
            else
            {
                Trace.WriteLine(NFC.I(LFC.I(15916), folder));
            }
        }

        /// <summary>
        /// Checks the picture, other and media strings in that order and stops at the first that
        /// contains the extension. A file matching the picture string is dropped when pictures is
        /// false, even if another string would match. Contains is a substring test, and files
        /// without an extension are skipped.
        /// </summary>
        private void Sort(FileInfo[] files, bool pictures, bool others, bool media)
        {
            foreach (FileInfo file in files)
            {
                String name = IZB.I(file.Name);
                String extension = file.Extension.ToLower();
                if (extension.Length == 0)
                {
                    continue;
                }
                if (this.kl.Contains(extension))
                {
                    if (pictures)
                    {
                        this.Store(1, file, name);
                    }
                }
                else if (this.kn.Contains(extension))
                {
                    if (others)
                    {
                        this.Store(4, file, name);
                    }
                }
                else if (this.km.Contains(extension))
                {
                    if (media)
                    {
                        this.Store(2, file, name);
                    }
                }
            }
        }

        /// <summary>
        /// Files of 1024 bytes or less are ignored, while one of 1025 bytes goes on. Kinds 1 to 4
        /// pick the output folder and list; any other value leaves an empty folder and the WIC.I
        /// list.
        /// </summary>
        private void Store(int kind, FileInfo file, String name)
        {
            if (file.Length <= 1024)
            {
                return;
            }
            String folder = String.Empty;
            List<String> list = WIC.I;
            switch (kind)
            {
                case 1:
                    folder = this.pictureFolder;
                    list = this.pictureFiles;
                    break;
                case 2:
                    folder = this.mediaFolder;
                    list = this.mediaFiles;
                    break;
                case 3:
                    folder = this.mediaFolder;
                    list = this.extraMediaFiles;
                    break;
                case 4:
                    folder = this.otherFolder;
                    list = this.otherFiles;
                    break;
            }
            // When TFC.I accepts the two names and the computed name lacks a given marker, the
            // file is copied into the kind folder under that name, replacing any existing file; a
            // failed copy is swallowed and the file goes unlisted. Otherwise the source path
            // itself is listed. Each path is added only once.
            if (TFC.I(file.Name, name) && !name.Contains(LFC.I(11987)))
            {
                try
                {
                    String target = Path.Combine(folder, name);
                    File.Copy(file.FullName, target, true);
                    if (!list.Contains(target))
                    {
                        list.Add(target);
                    }
                }
                catch
                {
                }
            }
            else if (!list.Contains(file.FullName))
            {
                list.Add(file.FullName);
            }
        }

        /// <summary>
        /// Each property copies its list. If read before the method that builds the list has run,
        /// the field is null and the access throws.
        /// </summary>
        public String[] Pictures => this.pictureFiles.ToArray();

        public String[] Media => this.mediaFiles.ToArray();

        public String[] Others => this.otherFiles.ToArray();

        public String[] ExtraMedia => this.extraMediaFiles.ToArray();
    }
}

// Stand-in for the ZipStorer class (not served by any registry): the members ZipClass calls,
// handed on to the framework's ZipArchive.
using System.Collections.Generic;
using System.IO;

namespace System.IO.Compression
{
    public class ZipStorer : IDisposable
    {
        public enum Compression : ushort
        {
            Store = 0,
            Deflate = 8
        }

        public class ZipFileEntry
        {
            public string FilenameInZip;
            public DateTime ModifyTime;
        }

        private readonly ZipArchive archive;

        public bool EncodeUTF8 { get; set; }

        private ZipStorer(string file, FileMode fileMode, ZipArchiveMode mode)
        {
            archive = new ZipArchive(new FileStream(file, fileMode, mode == ZipArchiveMode.Read ? FileAccess.Read : FileAccess.ReadWrite), mode);
        }

        /// <summary>
        /// The comment argument is dropped here and in AddFile and AddStream, and EncodeUTF8 has no
        /// effect. ZipStorer writes archive and entry comments into the zip and, with EncodeUTF8
        /// off, encodes names in code page 437.
        /// </summary>
        public static ZipStorer Create(string file, string comment)
        {
            return new ZipStorer(file, FileMode.Create, ZipArchiveMode.Create);
        }

        public static ZipStorer Open(string file, FileAccess access)
        {
            return new ZipStorer(file, FileMode.Open, access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update);
        }

        public void AddFile(Compression method, string pathname, string filenameInZip, string comment)
        {
            using (FileStream fs = File.OpenRead(pathname))
            {
                AddStream(method, filenameInZip, fs, File.GetLastWriteTime(pathname), comment);
            }
        }

        public void AddStream(Compression method, string filenameInZip, Stream source, DateTime modTime, string comment)
        {
            ZipArchiveEntry entry = archive.CreateEntry(filenameInZip, method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
            entry.LastWriteTime = modTime;
            using (Stream s = entry.Open())
            {
                source.CopyTo(s);
            }
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> dir = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry e in archive.Entries)
            {
                dir.Add(new ZipFileEntry { FilenameInZip = e.FullName, ModifyTime = e.LastWriteTime.DateTime });
            }
            return dir;
        }

        public bool ExtractFile(ZipFileEntry entry, string filename)
        {
            ZipArchiveEntry e = archive.GetEntry(entry.FilenameInZip);
            if (e == null)
            {
                return false;
            }
            using (Stream s = e.Open())
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            {
                s.CopyTo(fs);
            }
            File.SetLastWriteTime(filename, entry.ModifyTime);
            return true;
        }

        public bool ExtractZipFileToString(ZipFileEntry entry, out string content)
        {
            content = "";
            ZipArchiveEntry e = archive.GetEntry(entry.FilenameInZip);
            if (e == null)
            {
                return false;
            }
            using (StreamReader sr = new StreamReader(e.Open()))
            {
                content = sr.ReadToEnd();
            }
            return true;
        }

        public void Close()
        {
            archive.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}

/*
 * Defines an abstract file or directory entry and a file system contract built on it. Subclasses
 * supply existence, size, renaming, timestamps and XML reading and writing, and only subclasses
 * can set the shared name, path, dates and directory flag. IFileSystem resolves entries by folder
 * and file name in local, external or temp storage, then lists, copies, moves, removes and reads
 * or writes them as text or bytes.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cyrodor.FileSystem
{
    public abstract class FileInfo : IXmlSerializable
    {
        public abstract bool Exists { get; }
        public abstract long Size { get; set; }

        public abstract void ChangeName(string newName);
        public abstract void ReadXml(System.Xml.XmlReader reader);
        public abstract void SetLastModified(DateTime date);

        public abstract void WriteXml(System.Xml.XmlWriter writer);

        public DateTime CreationDate { get; protected set; }

        public bool IsDirectory { get; protected set; }

        public DateTime LastModified { get; protected set; }

        public string Name { get; protected set; }

        public string Path { get; protected set; }

        /// <summary>
        /// Returns null, so no schema is offered and ReadXml and WriteXml alone carry
        /// serialization.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        public override string ToString()
        {
            // Name and Path are left out, and the date is formatted with the current culture's
            // default pattern.
            return "LastModified: " + this.LastModified + ", IsDirectory: " + this.IsDirectory.ToString();
        }
    }

    public interface IFileSystem
    {
        void CopyTo(FileInfo pathSrc, FileInfo pathDst);

        FileInfo GetExternalFile(string path, string filename);

        FileInfo GetExternalStorageDirectory();

        FileInfo[] GetFiles(FileInfo path);

        FileInfo GetFile(string path, string filename);

        FileInfo GetLocalFile(string path, string filename);

        string GetFullFilePath(FileInfo fileInfo);

        FileInfo GetLocalStorageDirectory();

        FileInfo GetTempDirectory();

        FileInfo GetTempFile(string path, string filename);

        void MoveTo(FileInfo pathSrc, FileInfo pathDst);

        byte[] ReadFileAsData(FileInfo path);

        string ReadFileAsString(FileInfo path);

        void RemoveDirectory(FileInfo directoryName);

        void RemoveFile(FileInfo filename);

        void WriteFile(FileInfo path, string text);

        void WriteFile(FileInfo path, byte[] data);
    }
}

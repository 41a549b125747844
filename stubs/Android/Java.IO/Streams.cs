// Stand-in for the Android platform (not Mono.Android): Java.IO files and output streams over System.IO.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            // Unlike Java, whose getAbsolutePath keeps "." and ".." segments, this stub resolves
            // them here, so AbsolutePath behaves more like Java's canonical path.
            AbsolutePath = Path.GetFullPath(path);
        }

        public File(string parent, string child) : this(Path.Combine(parent, child))
        {
        }

        public File(File parent, string child) : this(parent.AbsolutePath, child)
        {
        }

        public string AbsolutePath { get; }

        public string Name
        {
            // Unlike Java, which drops a trailing separator, this stub keeps it, so a path such as
            // "a/b/" gives an empty Name rather than "b".
            get { return Path.GetFileName(AbsolutePath); }
        }

        public bool Exists()
        {
            return System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath))
            {
                System.IO.File.Delete(AbsolutePath);
                return true;
            }
            if (Directory.Exists(AbsolutePath) && Directory.GetFileSystemEntries(AbsolutePath).Length == 0)
            {
                Directory.Delete(AbsolutePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates an empty file; false when it already exists. A missing folder throws, as
        /// Java's IOException does.
        /// </summary>
        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            using (new FileStream(AbsolutePath, FileMode.CreateNew))
            {
            }
            return true;
        }

        public override string ToString()
        {
            return AbsolutePath;
        }
    }

    public abstract class OutputStream : Java.Lang.Object
    {
        public void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public abstract void Write(byte[] buffer, int offset, int count);

        public virtual void Flush()
        {
        }

        public virtual void Close()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }

    public class FileOutputStream : OutputStream
    {
        private readonly FileStream stream;

        public FileOutputStream(File file)
        {
            stream = new FileStream(file.AbsolutePath, FileMode.Create, FileAccess.Write);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            stream.Flush();
        }

        public override void Close()
        {
            stream.Dispose();
        }
    }

    public class ByteArrayOutputStream : OutputStream
    {
        private readonly MemoryStream stream = new MemoryStream();

        public override void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
        }

        public int Size()
        {
            return (int)stream.Length;
        }

        public byte[] ToByteArray()
        {
            return stream.ToArray();
        }
    }
}

using System;
using System.Xml;
using System.Xml.Serialization;
using Stingray.Utils.API;
using System.Globalization;

namespace Cyrodor.FileSystem.Android.Implementation
{
	/// <summary>
	/// The file info.
	/// </summary>
	public class FileInfoAndroid : FileInfo
	{

		/// <summary>
		/// Gets a value indicating whether the file exists
		/// </summary>
		/// <value><c>true</c> if exists; otherwise, <c>false</c>.</value>
		public override bool Exists
		{
			get
			{
				return this.fileSystem.Exists (this);
			}
		}

		/// <summary>
		/// Gets or sets file size.
		/// </summary>
		/// <value>The size.</value>
		public override long Size
		{
			get
			{
				long size = this.fileSystem.GetSize (this);
				// A result of -1 from the store means it holds no size for this entry, so the size
				// kept on this instance is returned instead.
				if (-1 == size)
				{
					return GetSize ();
				}

				return size;
			}
			set
			{
				// The entry held by the store is updated and saved first, so the stored size
				// outlives this instance; when the store has no entry only the local size changes
				// and nothing is saved.
				FileInfoAndroid storedFile = (FileInfoAndroid)this.fileSystem.GetFileInfoRef (this);
				if (null != storedFile) 
				{
					storedFile.SetSize (value);
					this.fileSystem.Save ();
				}

				SetSize (value);
			}
		}

		/// <summary>
		/// Gets the source.
		/// </summary>
		/// <value>The source.</value>
		public FileInfoSource Source
		{ 
			get;
			internal set;
		}

		/// <summary>
		/// The invalid file characters.
		/// </summary>
		public readonly static char[] INVALID_FILE_CHARACTERS = { '/', '\\', '_', '"', '\'', '<', '>', '\b', '\0', '\t' };

		/// <summary>
		/// The invalid path characters.
		/// </summary>
		public readonly static char[] INVALID_PATH_CHARACTERS = { '\\', '_', '"', '\'', '<', '>', '\b', '\0', '\t' };

		/// <summary>
		/// The time format of UTC Time Provider.
		/// </summary>
		public readonly string UTC_FORMAT_TIME_PROVIDER = "yyyy-MM-ddTHH:mm:ss.fff";

		/// <summary>
		/// The time format of data saved before the milliseconds were kept: a time-zone offset stands
		/// in their place.
		/// </summary>
		private const string OLDER_FORMAT_TIME_PROVIDER = "yyyy-MM-ddTHH:mm:ss.zzz";


		/// <summary>
		/// The file system reference.
		/// </summary>
		private readonly FileSystemAndroid fileSystem;

		/// <summary>
		/// The file system path.
		/// </summary>
		private string fileSystemPath;

		/// <summary>
		/// The time provider reference.
		/// </summary>
		private readonly ISystemTimeProvider sysTimeProvider = ObjectFactory.CreateAbstract<ISystemTimeProvider>();

		/// <summary>
		/// The size.
		/// </summary>
		private long size;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileInfoAndroid" /> class.
		/// </summary>
		/// <param name="fileSystem">File system.</param>
		/// <param name="source">Source.</param>
		/// <param name="path">Path.</param>
		/// <param name="filename">Filename.</param>
		internal FileInfoAndroid (FileSystemAndroid fileSystem, FileInfoSource source, string path, string filename)
		{
			this.fileSystem = fileSystem;
			this.IsDirectory = false;

			this.Source = source;
			this.Path = NormalizePath (path);
			this.Name = NormalizeFile (filename);

			UpdateFileSystemPath ();

			// When the store already lists this file, its dates and size are taken from that
			// entry, so building a new instance does not reset them.
			FileInfo storedFile = fileSystem.GetFileInfoRef (this);
			if (null != storedFile)
			{
				this.CreationDate = storedFile.CreationDate;
				this.LastModified = storedFile.LastModified;
				SetSize (storedFile.Size);
			}
			else
			{
				this.sysTimeProvider = ObjectFactory.CreateAbstract<ISystemTimeProvider> ();
				this.CreationDate = this.sysTimeProvider.UtcNow ();
				this.LastModified = this.CreationDate;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="FileInfoAndroid" /> class.
		/// </summary>
		/// <param name="fileSystem">File system.</param>
		/// <param name="source">Source.</param>
		/// <param name="path">Path.</param>
		internal FileInfoAndroid (FileSystemAndroid fileSystem, FileInfoSource source, string path)
		{
			this.fileSystem = fileSystem;
			this.IsDirectory = true;

			this.Source = source;
			string cleanPath = NormalizePath (path);
			// A directory path that has no '/' after trimming is a top-level entry, so it gets an
			// empty parent path and the whole string becomes its name.
			int lastSlash = cleanPath.LastIndexOf ("/", StringComparison.Ordinal);
			if (-1 == lastSlash)
			{
				this.Path = string.Empty;
				this.Name = cleanPath;
			}
			else 
			{
				this.Name = cleanPath.Substring (lastSlash + 1);
				// The parent part is normalized again so that leading or trailing slashes left on
				// it are trimmed. Example: "docs/photos/2020" gives Path "docs/photos" and Name
				// "2020".
				this.Path = NormalizePath (cleanPath.Substring (0, lastSlash));
			}

			UpdateFileSystemPath ();

			this.CreationDate = this.sysTimeProvider.UtcNow ();
			this.LastModified = this.CreationDate;
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="FileInfoAndroid" /> class.
		/// </summary>
		/// <param name="fileSystem">File system.</param>
		/// <param name="reader">Reader.</param>
		internal FileInfoAndroid (FileSystemAndroid fileSystem, XmlReader reader)
		{
			this.fileSystem = fileSystem;
			ReadXml (reader);
		}

		public override void ReadXml (XmlReader reader)
		{
			this.Source = (FileInfoSource)Enum.Parse (typeof(FileInfoSource), reader.GetAttribute ("source"));
			// The path and name are read as saved, with no normalization or character checks.
			this.Path = reader.GetAttribute ("directory");
			this.Name = reader.GetAttribute ("name");
			UpdateFileSystemPath ();

			string[] savedTimeFormats = { this.UTC_FORMAT_TIME_PROVIDER, OLDER_FORMAT_TIME_PROVIDER };
			// Older saved data may lack creationDate, so the current UTC time is used in that
			// case; lastModified and size must be present.
			this.CreationDate = reader.GetAttribute ("creationDate") != null ? DateTime.ParseExact (reader.GetAttribute ("creationDate"), savedTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal) : this.sysTimeProvider.UtcNow ();
			// Dates are read with the same format used by Write and treated as UTC, so reading
			// saved data back gives the same instants; data in the older format is read with
			// its offset.
			this.LastModified = DateTime.ParseExact (reader.GetAttribute ("lastModified"), savedTimeFormats, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
			SetSize (Convert.ToInt64 (reader.GetAttribute ("size")));
		}


		/// <summary>
		/// Changes the directory of the file
		/// </summary>
		/// <param name="path">The new parent directory.</param>
		public void ChangeDirectory (string path)
		{
			this.Path = NormalizePath (path);
			UpdateFileSystemPath ();
		}


		/// <summary>
		/// Changes the name of the file
		/// </summary>
		/// <param name="newName">The new filename.</param>
		public override void ChangeName (string newName)
		{
			// The new name passes the same invalid-character checks as a constructed file's name.
			this.Name = NormalizeFile (newName);
			UpdateFileSystemPath ();
		}


		/// <summary>
		/// Changes the source of the file.
		/// </summary>
		/// <param name="source">The new source.</param>
		public void ChangeSource (FileInfoSource source)
		{
			this.Source = source;
			UpdateFileSystemPath ();
		}


		/// <summary>
		/// Sets the time the file was last accessed and modified to the specified date
		/// </summary>
		/// <param name="date">The new new last modified date.</param>
		public override void SetLastModified (DateTime date)
		{
			this.LastModified = date;

			// The store is saved only for entries it already holds; for a new file the date
			// changes in memory only.
			if (this.Exists)
			{
				this.fileSystem.Save ();
			}
		}


		/// <summary>
		/// Returns a string describing the file.
		/// </summary>
		/// <returns>The to string.</returns>
		public override string ToString ()
		{
			return this.fileSystemPath + ", LastModified: " + this.LastModified + ", IsDirectory: " + this.IsDirectory + ", Exists: " + this.Exists;
		}


		/// <summary>
		/// To the system file name.
		/// </summary>
		/// <returns>The system file name.</returns>
		public string ToSystemFileName ()
		{
			if (false == string.IsNullOrEmpty (this.Path))
			{
				// '_' is barred from names and paths, so replacing '/' with '_' cannot make two
				// different locations flatten to the same system file name. Example: path "a/b"
				// and name "c.txt" give "a_b_c.txt".
				return (this.Path + "/" + this.Name).Replace ('/', '_');
			}

			return this.Name.Replace ('/', '_');
		}


		/// <summary>
		/// Updates the last modified date.
		/// </summary>
		public void UpdateLastModifiedDate ()
		{
			this.LastModified = this.sysTimeProvider.UtcNow ();
		}

		/// <summary>
		/// Write this instance.
		/// </summary>
		/// <param name="writer">Writer.</param>
		public override void WriteXml (XmlWriter writer)
		{
			writer.WriteStartElement ("FileInfo");
			writer.WriteAttributeString ("source", this.Source.ToString ());
			writer.WriteAttributeString ("directory", this.Path);
			writer.WriteAttributeString ("name", this.Name);
			writer.WriteAttributeString ("creationDate", this.CreationDate.ToString (this.UTC_FORMAT_TIME_PROVIDER, CultureInfo.InvariantCulture));
			writer.WriteAttributeString ("lastModified", this.LastModified.ToString (this.UTC_FORMAT_TIME_PROVIDER, CultureInfo.InvariantCulture));
			writer.WriteAttributeString ("size", this.Size.ToString (CultureInfo.InvariantCulture)); 
			writer.WriteEndElement ();
		}


		/// <summary>
		/// Gets the size.
		/// </summary>
		/// <returns>The size.</returns>
		internal long GetSize ()
		{
			return this.size;
		}


		/// <summary>
		/// Sets the size.
		/// </summary>
		/// <param name="value">Value.</param>
		internal void SetSize (long value)
		{
			this.size = value;
		}

		/// <summary>
		/// Normalizes the file.
		/// </summary>
		/// <returns>The file.</returns>
		/// <param name="filename">Filename.</param>
		private static string NormalizeFile (string filename)
		{
			if (String.IsNullOrEmpty (filename))
			{
				throw new ArgumentNullException ("filename", "NormalizeFile - The filename cannot be empty or null.");
			}

			if (-1 != filename.IndexOfAny (FileInfoAndroid.INVALID_FILE_CHARACTERS))
			{
				throw new ArgumentException ("NormalizeFile - The filename contains an invalid character.", "filename");
			}

			return filename;
		}


		/// <summary>
		/// Normalizes the path.
		/// </summary>
		/// <returns>The path.</returns>
		/// <param name="path">Path.</param>
		private string NormalizePath (string path)
		{
			if (null == path)
			{
				throw new ArgumentNullException ("path", "NormalizePath - The path cannot be null.");
			}

			// The directory constructor sets IsDirectory before calling this, so an empty path is
			// refused for directories; files may use an empty path to mean the root.
			if (String.IsNullOrEmpty (path) && this.IsDirectory)
			{
				throw new ArgumentNullException ("path", "NormalizePath - The path cannot be empty.");
			}

			if (-1 != path.IndexOfAny (FileInfoAndroid.INVALID_PATH_CHARACTERS))
			{
				throw new ArgumentException ("NormalizePath - The path contains an invalid character.", "path");
			}

			// Leading and trailing '/' are stripped so that joining Path + "/" + Name never
			// doubles a slash. Example: "/a/b/" becomes "a/b".
			return path.Trim (new char[] { '/' });
		}


		/// <summary>
		/// Updates the file system path.
		/// </summary>
		private void UpdateFileSystemPath ()
		{			
			// The key has the form "<Source>://<Path>/<Name>", or "<Source>://<Name>" when Path is
			// empty. It must be rebuilt whenever Source, Path or Name changes.
			this.fileSystemPath = this.Source + "://" + (string.IsNullOrEmpty (this.Path) ? this.Name : this.Path + "/" + this.Name);
		}
	}
}

/*
 * Keeps an in-memory tree of folders and file entries over three places (raw resources in the APK,
 * the app's internal files directory and its external files directory) and saves that tree as an
 * XML index in internal storage, with a backup copy. Operations that change files update the data
 * on disk, update the tree, then call Save, which copies the old index to the backup before
 * rewriting it with a fileCount attribute. Load rebuilds the tree, checks fileCount against the
 * entries it counted, falls back to the backup and finally resets. Save opens the index with
 * FileMode.Open, so Load, which creates the index, should run first.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Java.IO;
using Stingray.Logging.API;

namespace Cyrodor.FileSystem.Android.Implementation
{
	/// <summary>
	/// Selects where a file's bytes live: Id opens a raw resource through GetRawResourceId,
	/// Internal resolves under Context.FilesDir and External resolves under
	/// GetExternalFilesDir(null). Only Id is read-only here, because WriteFile and the copy paths
	/// reject it as a destination.
	/// </summary>
	public enum FileInfoSource
	{
		Id = 0,
		Internal = 1,
		External = 2
	}

	public class FileSystemAndroid : IFileSystem
	{
		#region DirectoryItem Class

		/// <summary>
		/// A node of the in-memory tree. The root has an empty Name and no Parent, and a removed
		/// node also has its Parent cleared. Subfolders are matched by exact Name when paths are
		/// walked.
		/// </summary>
		private class DirectoryItem
		{
			public DirectoryItem Parent;

			public readonly string Name = string.Empty;
			public readonly List<FileInfo> Files = new List<FileInfo>();
			public readonly List<DirectoryItem> SubDirectories = new List<DirectoryItem>();

			public DirectoryItem()
			{
			}

			public DirectoryItem(DirectoryItem parent, string name)
			{
				Parent = parent;
				Name = name;
			}

			public DirectoryItem(DirectoryItem parent, FileInfoAndroid fileInfo)
			{
				Parent = parent;
				Name = fileInfo.Name;
			}

			/// <summary>
			/// Counts only file entries, recursively, and never the folder nodes themselves. For
			/// example, a root holding 2 files and one subfolder with 3 files gives 3 + 2 = 5. This
			/// is the same number that SaveFileSystemWithStream writes as fileCount and that Load
			/// compares against.
			/// </summary>
			public static int Count(DirectoryItem dirItem)
			{
				return dirItem.SubDirectories.Sum(directory => Count(directory)) + dirItem.Files.Count;
			}

			/// <summary>
			/// Builds the path from this node up to the root, adding each name before a '/'. For
			/// folders "a" then "b" under the root: "b/", then "a/b/", then the root's empty name
			/// gives "/a/b/", with a trailing slash.
			/// </summary>
			public string ToFullPath()
			{
				DirectoryItem directory = this;
				string fullPath = "";
				while (directory != null)
				{
					fullPath = directory.Name + "/" + fullPath;
					directory = directory.Parent;
				}
				return fullPath;
			}
		}

		#endregion

		private const string FILE_SYSTEM_FILENAME = "FileSystem.xml";
		private const string FILE_SYSTEM_BACKUP_FILENAME = "FileSystem.BAK";
		private const FileInfoSource FILE_SYSTEM_SOURCE = FileInfoSource.Internal; // The savable filesystem is stored on the Internal space
		/// <summary>
		/// Describes the index file at "/" + FileSystem.xml in internal storage. Save reads and
		/// rewrites it, and Load opens it with OpenOrCreate.
		/// </summary>
		private readonly FileInfoAndroid fileSystemFileInfo;
		private readonly FileInfoAndroid fileSystemFileInfoBackup;
		/// <summary>
		/// The tree shared by every lookup. It is never replaced, only cleared or refilled, so
		/// ResetFileSystem and the backup fallback in Load change it in place.
		/// </summary>
		private readonly DirectoryItem root;
		private Context applicationContext;

		/// <summary>
		/// Maps a file Name to a raw resource id. It must be assigned before any Id-source file is
		/// opened, because GetStreamFromFile calls it directly.
		/// </summary>
		public Func<string, int> GetRawResourceId;

		/// <summary>
		/// Counts file entries only, so empty folders add nothing.
		/// </summary>
		public int GetCurrentNumberOfFiles()
		{
			return DirectoryItem.Count(root);
		}

		/// <summary>
		/// The tree starts empty and is filled only when Load is called. Both index descriptors
		/// point at the root of internal storage.
		/// </summary>
		public FileSystemAndroid(Context appContext)
		{
			SetApplicationContext(appContext);
			root = new DirectoryItem();
			fileSystemFileInfo = new FileInfoAndroid(this, FILE_SYSTEM_SOURCE, "/", FILE_SYSTEM_FILENAME);
			fileSystemFileInfoBackup = new FileInfoAndroid(this, FILE_SYSTEM_SOURCE, "/", FILE_SYSTEM_BACKUP_FILENAME);
		}

		/// <summary>
		/// The context is stored only when it is an Application instance. Any other Context leaves
		/// applicationContext unassigned, and every storage path lookup reads that field.
		/// </summary>
		private void SetApplicationContext(Context appContext)
		{
			var application = appContext as Application;
			if (application != null)
			{
				applicationContext = appContext;
			}
		}

		/// <summary>
		/// Returns the internal files directory itself, not the "/temp" folder that GetTempFile
		/// builds paths under.
		/// </summary>
		public FileInfo GetTempDirectory()
		{
			return GetLocalStorageDirectory();
		}

		/// <summary>
		/// Slashes are trimmed from both ends of path before it is appended. For example, "/cache/"
		/// becomes "/temp/cache".
		/// </summary>
		public FileInfo GetTempFile(string path, string filename)
		{
			return new FileInfoAndroid(this, FileInfoSource.Internal, "/temp/" + path.Trim('/'), filename);
		}

		/// <summary>
		/// The result is the storage root, a '/', and then the descriptor's system file name. Id
		/// entries have no file path, so they log a critical message and yield an empty string.
		/// </summary>
		public string GetFullFilePath(FileInfo fileInfo)
		{
			var fileInfoAndroid = (FileInfoAndroid)fileInfo;
			switch (fileInfoAndroid.Source)
			{
				case FileInfoSource.Id:
					Logs.Critical("Cannot return a full path from a FileInfoSource of type : " + fileInfoAndroid.Source, "FileSystemAndroid");
					return "";
				case FileInfoSource.Internal:
					return GetInternalStoragePath() + "/" + fileInfoAndroid.ToSystemFileName();
				case FileInfoSource.External:
					return GetExternalStoragePath() + "/" + fileInfoAndroid.ToSystemFileName();
				default:
					Logs.Critical("Cannot return a full path from a FileInfoSource of type : " + fileInfoAndroid.Source, "FileSystemAndroid");
					return "";
			}
		}

		public FileInfo GetLocalStorageDirectory()
		{
			return new FileInfoAndroid(this, FileInfoSource.Internal, applicationContext.FilesDir.AbsolutePath);
		}

		/// <summary>
		/// Returns the tree's own entry whose system file name matches, so changes made to the
		/// result change the indexed entry. It returns null when the folder or the entry is not in
		/// the tree.
		/// </summary>
		public FileInfo GetFile(string path, string filename)
		{
			return GetFileInfoRef(new FileInfoAndroid(this, FileInfoSource.Id, path, filename));
		}

		// Gets a local file, if exists.
		public FileInfo GetLocalFile(string path, string filename)
		{
			return new FileInfoAndroid(this, FileInfoSource.Internal, path, filename);
		}

		public FileInfo GetExternalStorageDirectory()
		{
			return new FileInfoAndroid(this, FileInfoSource.External,
				applicationContext.GetExternalFilesDir(null).AbsolutePath);
		}

		// Gets an external file, if exists.
		public FileInfo GetExternalFile(string path, string filename)
		{
			return new FileInfoAndroid(this, FileInfoSource.External, path, filename);
		}

		/// <summary>
		/// Builds a descriptor for a raw resource without consulting the tree. Reading it goes
		/// through GetRawResourceId and Resources.OpenRawResource.
		/// </summary>
		public FileInfoAndroid GetApkFile(string path, string filename)
		{
			return new FileInfoAndroid(this, FileInfoSource.Id, path, filename);
		}

		private string GetInternalStoragePath()
		{
			return applicationContext.FilesDir.AbsolutePath;
		}

		private string GetExternalStoragePath()
		{
			return applicationContext.GetExternalFilesDir(null).AbsolutePath;
		}

		/// <summary>
		/// Only files listed in the tree are returned, not what is on disk. An unknown folder
		/// yields an empty array rather than an error.
		/// </summary>
		public FileInfo[] GetFiles(FileInfo path)
		{
			if (!path.IsDirectory)
			{
				throw new ArgumentException("GetFiles - The path isn't a directory.", "path");
			}

			var dirItem = FindDirFromPath(path);

			if (dirItem == null)
			{
				return new FileInfo[0];
			}

			return dirItem.Files.ToArray();
		}

		/// <summary>
		/// An unknown folder is ignored silently. The removal itself saves once per folder node
		/// removed, and this method saves once more.
		/// </summary>
		public void RemoveDirectory(FileInfo path)
		{
			if (!path.IsDirectory)
			{
				throw new ArgumentException("RemoveDirectory - The path isn't a directory.", "path");
			}

			var dirItem = FindDirFromPath(path);
			if (dirItem != null)
			{
				RemoveDirectory(dirItem);
				Save();
			}
		}

		private void RemoveDirectory(DirectoryItem dir)
		{
			if (dir == null) //this is usually a subdirectory if not root
			{
				return;
			}

			//Files to remove
			foreach (var file in dir.Files.ToArray().Where(file => file.Exists))
			{
				DeleteData((FileInfoAndroid)file);
			}
			dir.Files.Clear();

			//Folders to remove
			foreach (var subDir in dir.SubDirectories.ToArray())
			{
				RemoveDirectory(subDir);
			}
			dir.SubDirectories.Clear();

			//Remove it from its parent -> it doesn't even exist anymore, not even in the memory.
			var parentDir = dir.Parent;
			if (parentDir != null)
			{
				parentDir.SubDirectories.Remove(dir);
				dir.Parent = null;
			}

			Save();
		}

		public void RemoveFile(FileInfo filename)
		{
			if (filename.IsDirectory)
			{
				throw new ArgumentException("RemoveFile - The path isn't a file.", "filename");
			}

			RemoveFile((FileInfoAndroid)filename);
			Save();
		}

		/// <summary>
		/// The data is deleted first; a missing file makes DeleteData throw before the tree is
		/// touched. The matching entry is found by system file name, and ElementAt(0) throws when
		/// no entry matches, so the Remove check runs only on a found entry.
		/// </summary>
		private void RemoveFile(FileInfoAndroid fileInfo)
		{
			DeleteData(fileInfo);

			var parentDir = FindDirFromPath(fileInfo);
			if (parentDir == null)
			{
				throw new ArgumentException("RemoveFile - Something went really wrong because we were just able to delete the data but, its directory doesn't exists in the tree hierarchy.", "fileInfo");
			}
			var res = parentDir.Files.Where(info => ((FileInfoAndroid)info).ToSystemFileName() == fileInfo.ToSystemFileName());
			if (!parentDir.Files.Remove(res.ElementAt(0)))
			{
				throw new ArgumentException("RemoveFile - Something went really wrong because we were just able to delete the data but, the file doesn't exists in the tree hierarchy.", "fileInfo");
			}
		}

		public void WriteFile(FileInfo path, string text)
		{
			WriteFile(path, System.Text.Encoding.UTF8.GetBytes(text));
		}

		public void WriteFile(FileInfo path, byte[] data)
		{
			if (path.IsDirectory)
			{
				throw new ArgumentException("WriteFile - The path is a directory.", "path");
			}

			var fileInfoAndroid = path as FileInfoAndroid;
			if (fileInfoAndroid == null)
			{
				throw new ArgumentException("WriteFile - The path is not a FileInfoAndroid.", "path");
			}

			if (fileInfoAndroid.Source == FileInfoSource.Id)
			{
				throw new ArgumentException("WriteFile - Invalid FileInfoSource. Cannot write over a file contained in the .apk");
			}

			// Size is set before writing, through the setter that also updates the entry the tree
			// holds, so the stored entry and the serialized index match the written length. A new
			// file is added to the tree only when it is not already listed.
			fileInfoAndroid.Size = data.Length;
			// With the default FileMode.Create, an existing file is truncated before the bytes are
			// written.
			using (var stream = GetStreamFromFile(fileInfoAndroid))
			{
				stream.Write(data, 0, data.Length);
			}

			// Any missing folders on the path are created in the tree by GetDirFromPath when the
			// entry is added.
			if (!IsPresentInHierarchy(fileInfoAndroid))
			{
				GetDirFromPath(path).Files.Add(fileInfoAndroid);
			}
			Save();
		}

		public string ReadFileAsString(FileInfo path)
		{
			return System.Text.Encoding.UTF8.GetString(ReadFileAsData(path));
		}

		/// <summary>
		/// The buffer size comes from the recorded Size, not from the stream, and Convert.ToInt32
		/// throws OverflowException for sizes above int.MaxValue. A single Read call fills the
		/// buffer.
		/// </summary>
		public byte[] ReadFileAsData(FileInfo path)
		{
			var fileSize = Convert.ToInt32(path.Size);
			var data = new byte[fileSize];
			using (var stream = ReadFileAsStream(path))
			{
				stream.Read(data, 0, fileSize);
			}

			return data;
		}

		public Stream ReadFileAsStream(FileInfo path)
		{
			//path == null will raise exception from path.IsDirectory
			if (path.IsDirectory)
			{
				throw new ArgumentException("ReadFileAsData - The path is a directory.", "path");
			}

			var fileInfoAndroid = path as FileInfoAndroid;
			if (fileInfoAndroid == null)
			{
				throw new ArgumentException("ReadFileAsData - The path is not a FileInfoAndroid.", "path");
			}

			// Raw resources are not checked for existence, so an unknown resource fails when
			// GetRawResourceId or OpenRawResource runs.
			if (fileInfoAndroid.Source != FileInfoSource.Id && !path.Exists)
			{
				throw new ArgumentException("ReadFileAsData - The file does not exists.", "path");
			}

			return GetStreamFromFile(fileInfoAndroid, FileMode.Open);
		}

		public void MoveTo(FileInfo pathSrc, FileInfo pathDst)
		{
			CopyTo((FileInfoAndroid)pathSrc, (FileInfoAndroid)pathDst, true);
			Save();
		}

		/// <summary>
		/// Used by both CopyTo and MoveTo, and removeSrcAfter chooses between them. A directory
		/// source needs a directory destination, and a file source may go into a directory or onto
		/// a file.
		/// </summary>
		private void CopyTo(FileInfoAndroid pathSrc, FileInfoAndroid pathDst, bool removeSrcAfter)
		{
			if (pathSrc == pathDst)
			{
				throw new ArgumentException("CopyTo/MoveTo - The source and destination are the same.", "pathDst");
			}

			if (pathSrc.IsDirectory)
			{
				if (!pathDst.IsDirectory)
				{
					throw new ArgumentException("CopyTo/MoveTo - The destination is not a directory.", "pathDst");
				}

				var dirItem = FindDirFromPath(pathSrc);
				if (dirItem == null)
				{
					throw new ArgumentException("CopyTo/MoveTo - The source directory doesn't exists.", "pathSrc");
				}

				CopyDirectoryToDirectory(dirItem, pathDst);
				if (removeSrcAfter)
				{
					RemoveDirectory(dirItem);
				}
			}
			else
			{
				if (pathDst.IsDirectory)
				{
					CopyFileToDirectory(pathSrc, pathDst);
				}
				else
				{
					CopyFileToFile(pathSrc, pathDst);
				}

				if (removeSrcAfter)
				{
					// For an Id source, DeleteFile only logs a warning, so a move out of the APK
					// drops the entry from the tree but leaves the resource in place.
					RemoveFile(pathSrc);
				}
			}
		}

		/// <summary>
		/// The caller's descriptor is reset to size 0 and DateTime.MinValue, so it no longer
		/// reports the old data.
		/// </summary>
		private void DeleteData(FileInfoAndroid path)
		{
			if (path.IsDirectory)
			{
				throw new ArgumentException("DeleteData - The path must be a file type.", "path");
			}

			if (!path.Exists)
			{
				throw new ArgumentException("DeleteData - The path to the file doesn't exist.", "path");
			}

			DeleteFile(path);
			path.SetSize(0);
			path.SetLastModified(DateTime.MinValue);
		}

		private void DeleteFile(FileInfoAndroid fileInfo)
		{
			switch (fileInfo.Source)
			{
				case FileInfoSource.Id:
					{
						Logs.Warning("DeleteFile: Cannot delete a file that is inside the .apk, Invalid AndroidFileSystemType: " + fileInfo.Source + ". No Action taken, but the file was cleared from the FileSystemAndroid memory tree and won't be available after the next FileSystemAndroid Load.", "FileSystemAndroid");
					}
					break;
				case FileInfoSource.Internal:
					{
						// Failure is reported only when Context.DeleteFile returns false and the
						// file can still be found on disk, so a file that is already gone is not
						// an error.
						if (!applicationContext.DeleteFile(fileInfo.ToSystemFileName()) &&
						    System.IO.File.Exists(GetInternalStoragePath() + "/" + fileInfo.ToSystemFileName()))
						{
							throw new OperationApplicationException("DeleteFile - The system could not delete the specified file on AndroidFileSystemType: " + fileInfo.Source);
						}
					}
					break;
				case FileInfoSource.External:
					{
						var androidJavaFile = new Java.IO.File(GetExternalStoragePath() + "/" + fileInfo.ToSystemFileName());
						if (androidJavaFile.Exists() && !androidJavaFile.Delete())
						{
							throw new OperationApplicationException("DeleteFile - The system could not delete the specified file on AndroidFileSystemType: " + fileInfo.Source);
						}
					}
					break;
			}
		}

		private void CopyFileToFile(FileInfoAndroid pathSrc, FileInfoAndroid pathDst)
		{
			// Raw resources skip the Exists check, and DataExists returns true for them too.
			if (pathSrc.Source != FileInfoSource.Id && !pathSrc.Exists)
			{
				throw new ArgumentException("CopyFileToFile - The source file doesn't exists.", "pathSrc");
			}

			if (!DataExists(pathSrc))
			{
				throw new ArgumentException("CopyFileToFile - Something went really wrong, the source file data doesn't exists but it does in the filesystem tree.", "pathDst");
			}

			// A fresh descriptor is built from pathDst's source, path and name, because removing
			// an existing destination resets pathDst's size and date.
			var finalDstFile = new FileInfoAndroid(this, pathDst.Source, pathDst.Path, pathDst.Name);
			if (pathDst.Exists)
			{
				RemoveFile(pathDst);
			}
			var dstDir = GetDirFromPath(pathDst);
			CopyFileToDirectory(pathSrc, dstDir, finalDstFile);
			// The caller's pathDst is updated to mirror the new entry. This includes Source, which
			// CopyData switches from Id to the source's kind.
			pathDst.SetLastModified(pathSrc.LastModified);
			pathDst.Size = pathSrc.Size;
			pathDst.Source = finalDstFile.Source;
		}

		private void CopyDirectoryToDirectory(DirectoryItem srcDirectory, FileInfoAndroid pathDst)
		{
			var dstDirItem = GetDirFromPath(pathDst);
			// ToFullPath ends with '/', so the joined path holds "//". For example, "/a/b/" + "/"
			// + "img" gives "/a/b//img", and the split with RemoveEmptyEntries in the tree walkers
			// ignores the empty segment.
			var dstDirInfo = new FileInfoAndroid(this, pathDst.Source, dstDirItem.ToFullPath() + "/" + srcDirectory.Name);
			if (!dstDirInfo.Exists)
			{
				GetDirFromPath(dstDirInfo);
			}

			foreach (var srcFile in srcDirectory.Files)
			{
				CopyFileToDirectory((FileInfoAndroid)srcFile, dstDirInfo);
			}

			foreach (var dir in srcDirectory.SubDirectories)
			{
				CopyDirectoryToDirectory(dir, dstDirInfo);
			}
		}

		/// <summary>
		/// The new file goes inside pathDst, under the source's name. A destination with Path
		/// "/docs" and Name "img" gives a file at "/docs/img" named like the source.
		/// </summary>
		private void CopyFileToDirectory(FileInfoAndroid pathSrc, FileInfoAndroid pathDst)
		{
			if (!pathDst.IsDirectory)
			{
				throw new ArgumentException("CopyFileToDirectory - The destination path is not a directory", "pathDst");
			}

			if (pathDst.Source == FileInfoSource.Id)
			{
				throw new ArgumentException("CopyFileToDirectory - Invalid destination FileInfoSource, directory cannot be Id", "pathDst");
			}

			var dirItem = GetDirFromPath(pathDst);
			var newFile = new FileInfoAndroid(this, pathDst.Source, pathDst.Path + "/" + pathDst.Name, pathSrc.Name);
			CopyFileToDirectory(pathSrc, dirItem, newFile);
		}

		private void CopyFileToDirectory(FileInfoAndroid pathSrc, DirectoryItem dirDst, FileInfoAndroid newFile)
		{
			CopyData(pathSrc, newFile, FileMode.Create);

			//We need to replace eventually an existing file with the same name
			var res = dirDst.Files.Find(info => info.Name == newFile.Name);
			if (res != null)
			{
				dirDst.Files.Remove(res);
			}
			dirDst.Files.Add(newFile);
		}

		/// <summary>
		/// An Id destination takes the source's kind, so only a copy between two Id files throws.
		/// The fileMode applies to the destination, and GetStreamFromFile does not use it for the
		/// Id source.
		/// </summary>
		private void CopyData(FileInfoAndroid pathSrc, FileInfoAndroid pathDst, FileMode fileMode)
		{
			if (pathDst.Source == FileInfoSource.Id)
			{
				pathDst.Source = pathSrc.Source;
				if (pathDst.Source == FileInfoSource.Id)
				{
					throw new ArgumentException("CopyData - Invalid destination FileInfoSource - Cannot copy data into the .apk");
				}
			}

			int size;
			byte[] data;
			// It's not an APK file
			if (pathSrc.Source != FileInfoSource.Id)
			{
				// Non-resource sources are read in one call, sized by the recorded Size. This is
				// why Save refreshes the index descriptor's size before copying it.
				size = Convert.ToInt32(pathSrc.Size);
				data = new byte[size];
				using (var stream = GetStreamFromFile(pathSrc, FileMode.Open))
				{
					stream.Read(data, 0, size);
				}
			}
			else
			{
				// A raw resource's length is not recorded in the tree. It is read in 1024-byte
				// chunks until Read returns 0, and the total is then stored on the source
				// descriptor.
				using (var byteArrayOutputStream = new ByteArrayOutputStream())
				{
					using (var fileSource = GetStreamFromFile(pathSrc, fileMode))
					{
						int read;
						var bytes = new byte[1024];
						while ((read = fileSource.Read(bytes, 0, bytes.Length)) > 0)
						{
							byteArrayOutputStream.Write(bytes, 0, read);
						}
					}
					data = byteArrayOutputStream.ToByteArray();
					size = data.Length;
					pathSrc.SetSize(size);
				}
			}

			using (var fileDst = GetStreamFromFile(pathDst, fileMode))
			{
				fileDst.Write(data, 0, data.Length);
			}

			pathDst.SetSize(size);
			pathDst.SetLastModified(pathSrc.LastModified);
		}

		public void CopyTo(FileInfo pathSrc, FileInfo pathDst)
		{
			CopyTo((FileInfoAndroid)pathSrc, (FileInfoAndroid)pathDst, false);
			Save();
		}

		/// <summary>
		/// On a first run the index is created empty, so no count is read and -1 differs from 0.
		/// The backup is also empty, so the file system is reset and saved with fileCount 0.
		/// </summary>
		public void Load()
		{
			int numberOfFilesRead;
			using (var stream = GetStreamFromFile(fileSystemFileInfo, FileMode.OpenOrCreate))
			{
				numberOfFilesRead = -1;
				try
				{
					LoadFileSystemFromStream(stream, ref numberOfFilesRead);
				}
				catch (Exception ex)
				{
					Logs.Critical("The FileSystem was corrupted, an exception occured during loading : " + ex.Message, "FileSystemAndroid");
					Logs.Critical("Stack trace : " + ex.StackTrace, "FileSystemAndroid");
					numberOfFilesRead = -1;
				}
			}

			// A mismatch here also covers a partial load cut short by an exception, since
			// numberOfFilesRead was reset to -1 in that case.
			var numberOfFiles = DirectoryItem.Count(root);
			if (numberOfFilesRead != numberOfFiles)
			{
				Logs.Critical("File System XML not sane, wrong item count. Expected : " + numberOfFiles + ", but got : " + numberOfFilesRead + ". Trying to load from the backup...", "FileSystemAndroid");
				numberOfFilesRead = -1;
				// The backup is read into an empty tree, not onto what the main index left.
				root.Files.Clear();
				root.SubDirectories.Clear();

				// Try to load from backup.
				using (var stream = GetStreamFromFile(fileSystemFileInfoBackup, FileMode.OpenOrCreate))
				{
					try
					{
						LoadFileSystemFromStream(stream, ref numberOfFilesRead);
					}
					catch (Exception ex)
					{
						Logs.Critical("The FileSystem Backup was corrupted, an exception occured during loading : " + ex.Message, "FileSystemAndroid");
						Logs.Critical("Stack trace : " + ex.StackTrace, "FileSystemAndroid");
						numberOfFilesRead = -1;
					}
				}
			}

			// Don't put this in the else clause, because it could fail to load from backup.
			numberOfFiles = DirectoryItem.Count(root);
			if (numberOfFilesRead != numberOfFiles)
			{
				Logs.Critical("File System XML BACKUP not sane either, wrong item count. Expected : " + numberOfFiles + ", but got : " + numberOfFilesRead + ". Resetting file system.", "FileSystemAndroid");
				ResetFileSystem();
				Save();
			}
		}

		/// <summary>
		/// numberOfFilesRead keeps its incoming value when the stream is empty or has no
		/// FileInfoCollection element. A missing fileCount attribute gives 0, because
		/// Convert.ToInt32 of a null string returns 0.
		/// </summary>
		private void LoadFileSystemFromStream(Stream stream, ref int numberOfFilesRead)
		{
			if (0 >= stream.Length) // If there's nothing in the xml
			{
				return;
			}

			using (var reader = new XmlTextReader(stream))
			{
				// With no resolver, the reader does not fetch external resources that the XML
				// refers to.
				reader.XmlResolver = null;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "FileInfoCollection")
					{
						numberOfFilesRead = Convert.ToInt32(reader.GetAttribute("fileCount"));
					}

					if (reader.NodeType == XmlNodeType.Element && reader.Name == "FileInfo")
					{
						CreateFile(new FileInfoAndroid(this, reader));
					}
				}
			}
		}

		// Called by the FileInfo class when a file has been saved.
		internal void Save()
		{
			// The index's current length is recorded first, because CopyData reads exactly that
			// many bytes when it makes the backup. FileMode.Open throws when the index file does
			// not exist yet.
			using (var stream = GetStreamFromFile(fileSystemFileInfo, FileMode.Open))
			{
				fileSystemFileInfo.SetSize(stream.Length);
			}

			// Create a backup.
			CopyData(fileSystemFileInfo, fileSystemFileInfoBackup, FileMode.Create);

			using (var stream = GetStreamFromFile(fileSystemFileInfo, FileMode.Create))
			{
				stream.SetLength(0);
				stream.Flush();
				SaveFileSystemWithStream(stream);
			}
		}

		/// <summary>
		/// The fileCount written here is the same count Load checks against. Only file entries are
		/// written, depth-first, so folders come back from file paths alone.
		/// </summary>
		private void SaveFileSystemWithStream(Stream stream)
		{
			using (var xmlWriter = XmlWriter.Create(stream))
			{
				xmlWriter.WriteStartDocument();
				xmlWriter.WriteStartElement("FileInfoCollection"); //Start Root Element
				xmlWriter.WriteAttributeString("fileCount", Convert.ToString(DirectoryItem.Count(root)));
				SaveRecursive(root, xmlWriter);
				xmlWriter.WriteEndElement(); //End Root Element
				xmlWriter.WriteEndDocument();
			}
		}

		/// <summary>
		/// Callers that pass no fileMode get Create, which truncates or creates the file. An
		/// unknown source returns null.
		/// </summary>
		private Stream GetStreamFromFile(FileInfoAndroid fileInfo, FileMode fileMode = FileMode.Create)
		{
			switch (fileInfo.Source)
			{
				case FileInfoSource.Id:
					{
						var resId = GetRawResourceId(fileInfo.Name);
						return applicationContext.Resources.OpenRawResource(resId);
					}
				case FileInfoSource.Internal:
					return new FileStream(GetFullFilePath(fileInfo), fileMode);
				case FileInfoSource.External:
					return new FileStream(GetFullFilePath(fileInfo), fileMode);
			}
			return null;
		}

		/// <summary>
		/// GetDirFromPath creates every missing folder on the entry's path, so loading needs no
		/// separate folder records.
		/// </summary>
		private void CreateFile(FileInfoAndroid fileInfoAndroid)
		{
			var directory = GetDirFromPath(fileInfoAndroid);
			if (fileInfoAndroid.IsDirectory)
			{
				directory.SubDirectories.Add(new DirectoryItem(root, fileInfoAndroid));
			}
			else
			{
				directory.Files.Add(fileInfoAndroid);
			}
		}

		private void SaveRecursive(DirectoryItem item, XmlWriter writer)
		{
			//Save the files.
			foreach (FileInfoAndroid fileInfo in item.Files)
			{
				fileInfo.WriteXml(writer);
			}

			//Recursive call to save directories.
			foreach (var directory in item.SubDirectories)
			{
				SaveRecursive(directory, writer);
			}
		}

		/// <summary>
		/// For example, Path "/docs/img" with Name "a.png" splits to docs, img and a.png, so the
		/// walk covers docs and img and creates any that are missing. A directory descriptor walks
		/// all segments, including its own name.
		/// </summary>
		private DirectoryItem GetDirFromPath(FileInfo path)
		{
			//if its a directory we need to iterate through all the "folders" that come to create the tree.
			//if is a file then the selects action will go through all the "folders" of the path
			//until the penultimate one, which is the one that contains the file to get the information.
			var fileInfoAndroid = (FileInfoAndroid)path;
			var splittedPath = (fileInfoAndroid.Path + "/" + fileInfoAndroid.Name).Split(new[] { '/' },
				StringSplitOptions.RemoveEmptyEntries);
			int folderCount = path.IsDirectory ? splittedPath.Length : splittedPath.Length - 1;
			var actualDirectory = root;
			for (int i = 0; i < folderCount; i++)
			{
				string currentFolderName = splittedPath[i];
				actualDirectory = actualDirectory.SubDirectories.Find(v => v.Name == currentFolderName) ??
				                  CreateDir(actualDirectory, currentFolderName);
			}
			return actualDirectory;
		}

		private DirectoryItem CreateDir(DirectoryItem parent, string folderName)
		{
			var item = new DirectoryItem(parent, folderName);
			parent.SubDirectories.Add(item);
			return item;
		}

		/// <summary>
		/// Walks the path the same way as GetDirFromPath, but returns null at the first missing
		/// folder instead of creating it.
		/// </summary>
		private DirectoryItem FindDirFromPath(FileInfo path)
		{
			var fileInfoAndroid = (FileInfoAndroid)path;
			var splittedPath = (fileInfoAndroid.Path + "/" + fileInfoAndroid.Name).Split(new[] { '/' },
				StringSplitOptions.RemoveEmptyEntries);
			int folderCount = path.IsDirectory ? splittedPath.Length : splittedPath.Length - 1;
			var actualDirectory = root;
			for (int i = 0; i < folderCount; i++)
			{
				string currentFolderName = splittedPath[i];
				DirectoryItem res = actualDirectory.SubDirectories.Find(v => v.Name == currentFolderName);
				if (res == null)
				{
					return null;
				}
				actualDirectory = res;
			}
			return actualDirectory;
		}

		/// <summary>
		/// Raw resources are always reported as present. Other sources are checked on disk at their
		/// full path.
		/// </summary>
		private bool DataExists(FileInfoAndroid fileInfo)
		{
			switch (fileInfo.Source)
			{
				case FileInfoSource.Id: return true;
				case FileInfoSource.Internal: return System.IO.File.Exists(GetFullFilePath(fileInfo));
				case FileInfoSource.External: return System.IO.File.Exists(GetFullFilePath(fileInfo));
			}
			return false;
		}

		/// <summary>
		/// Checks the tree only, matching by system file name, and never looks at disk.
		/// </summary>
		private bool IsPresentInHierarchy(FileInfoAndroid fileInfoAndroid)
		{
			var splittedPath = (fileInfoAndroid.Path + "/" + fileInfoAndroid.Name).Split(new[] { '/' },
				StringSplitOptions.RemoveEmptyEntries);
			int folderCount = fileInfoAndroid.IsDirectory ? splittedPath.Length : splittedPath.Length - 1;
			var actualDirectory = root;
			for (int i = 0; i < folderCount; i++)
			{
				var currentFolderName = splittedPath[i];
				var res = actualDirectory.SubDirectories.Find(v => v.Name == currentFolderName);
				if (res == null)
				{
					return false;
				}
				actualDirectory = res;
			}

			if (fileInfoAndroid.IsDirectory)
			{
				return actualDirectory != null;
			}

			return actualDirectory.Files.Find(f => ((FileInfoAndroid)f).ToSystemFileName() == fileInfoAndroid.ToSystemFileName()) != null;
		}

		/// <summary>
		/// Unlike IsPresentInHierarchy, a file counts as existing only when it is listed in the
		/// tree and its data is also on disk.
		/// </summary>
		internal bool Exists(FileInfoAndroid fileInfoAndroid)
		{
			var splittedPath = (fileInfoAndroid.Path + "/" + fileInfoAndroid.Name).Split(new[] { '/' },
				StringSplitOptions.RemoveEmptyEntries);
			int folderCount = fileInfoAndroid.IsDirectory ? splittedPath.Length : splittedPath.Length - 1;
			var actualDirectory = root;
			for (int i = 0; i < folderCount; i++)
			{
				var currentFolderName = splittedPath[i];
				var res = actualDirectory.SubDirectories.Find(v => v.Name == currentFolderName);
				if (res == null)
				{
					return false;
				}
				actualDirectory = res;
			}

			if (fileInfoAndroid.IsDirectory)
			{
				return actualDirectory != null;
			}

			var finalFileInfo = (FileInfoAndroid)actualDirectory.Files.Find(
				f => ((FileInfoAndroid)f).ToSystemFileName() == fileInfoAndroid.ToSystemFileName());
			return finalFileInfo != null && DataExists(finalFileInfo);
		}

		/// <summary>
		/// Returns -1 for a missing folder, for a directory and for a file not listed in the tree.
		/// Otherwise it returns the size recorded on the tree's own entry.
		/// </summary>
		internal long GetSize(FileInfoAndroid fileInfoAndroid)
		{
			var splittedPath = (fileInfoAndroid.Path + "/" + fileInfoAndroid.Name).Split(new[] { '/' },
				StringSplitOptions.RemoveEmptyEntries);
			int folderCount = fileInfoAndroid.IsDirectory ? splittedPath.Length : splittedPath.Length - 1;
			var actualDirectory = root;
			for (int i = 0; i < folderCount; i++)
			{
				var currentFolderName = splittedPath[i];
				var res = actualDirectory.SubDirectories.Find(v => v.Name == currentFolderName);
				if (res == null)
				{
					return -1;
				}
				actualDirectory = res;
			}

			if (fileInfoAndroid.IsDirectory)
			{
				return -1;
			}

			var finalFileInfo = (FileInfoAndroid)actualDirectory.Files.Find(
				f => ((FileInfoAndroid)f).ToSystemFileName() == fileInfoAndroid.ToSystemFileName());
			if (finalFileInfo != null)
			{
				return finalFileInfo.GetSize();
			}
			return -1L;
		}

		/// <summary>
		/// Returns the shared instance held in the tree rather than the probe passed in, matched by
		/// system file name.
		/// </summary>
		internal FileInfo GetFileInfoRef(FileInfoAndroid fileInfoAndroid)
		{
			var parentDir = FindDirFromPath(fileInfoAndroid);

			if (parentDir == null)
			{
				return null;
			}

			return parentDir.Files.Find(f => ((FileInfoAndroid)f).ToSystemFileName() == fileInfoAndroid.ToSystemFileName());
		}

		/// <summary>
		/// The data of every listed file that exists is deleted, the tree is emptied down to the
		/// root, and the result is saved.
		/// </summary>
		public void ResetFileSystem()
		{
			RemoveDirectory(root);
		}
	}
}

/*
 * Holds a fixed XML listing of song files, built once by splicing file names from XmlConstants
 * into literal FileInfo elements. The root's fileCount reads 60, which matches the 15 song
 * directories with four files each; adding or removing an entry leaves that count stale unless it
 * is changed too. Each directory and name pair also appears in PackageStatusXmlString, with
 * directories in the same order, so the two strings have to be edited together. Every entry has
 * source="Id", the name of the FileInfoSource.Id case that ResourcesUtils treats as a bundled
 * resource or asset rather than a stored file.
 */
namespace ZenroVik.Android.Implementations
{
	/// <summary>
	/// The only member is the string below, and it is filled by the static initializer. The names
	/// it splices in live in another class, so reading them first runs XmlConstants' own
	/// initializer, and none of them is null while this string is built. If those fields were moved
	/// into this class below this field, they would still be null here, because static initializers
	/// within one class run in textual order.
	/// </summary>
	public static class FileSystemXmlString
	{
		/// <summary>
		/// Within each songs/&lt;key&gt; directory the four entries come in the order voice mix,
		/// KML, background, icon, and each name ends with the directory's key; for example,
		/// songs/769 lists cMix769, kml769.xml and so on. Only the KML names end in .xml. The
		/// others have no extension, which fits GetResourceID looking a name up as a field of
		/// Resource.Raw or Resource.Drawable, since field names cannot contain a dot. The names are
		/// pasted in as raw attribute text, so a constant holding a quote, ampersand or angle
		/// bracket would make the document malformed.
		/// </summary>
		public static readonly string FileSystemXml =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
			"<FileInfoCollection fileCount=\"60\">" +
			"<FileInfo source=\"Id\" directory=\"songs/5220\" name=\"" + XmlConstants.voiceMix5220 + "\" lastModified=\"2015-02-25T11:45:38.-05:00\" size=\"729789\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5220\" name=\"" + XmlConstants.kml5220 + "\" lastModified=\"2015-02-25T11:45:24.-05:00\" size=\"6493\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5220\" name=\"" + XmlConstants.bg5220 + "\" lastModified=\"2015-03-09T19:53:17.-04:00\" size=\"254633\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5220\" name=\"" + XmlConstants.icon5220 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"76940\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/769\" name=\"" + XmlConstants.voiceMix769 + "\" lastModified=\"2013-10-15T19:48:39.-04:00\" size=\"412976\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/769\" name=\"" + XmlConstants.kml769 + "\" lastModified=\"2013-10-15T19:49:22.-04:00\" size=\"3611\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/769\" name=\"" + XmlConstants.bg769 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"478504\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/769\" name=\"" + XmlConstants.icon769 + "\" lastModified=\"2015-04-15T18:30:24.-04:00\" size=\"133715\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/763\" name=\"" + XmlConstants.voiceMix763 + "\" lastModified=\"2016-03-25T10:10:40.-04:00\" size=\"1897567\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/763\" name=\"" + XmlConstants.kml763 + "\" lastModified=\"2016-03-25T10:11:33.-04:00\" size=\"21301\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/763\" name=\"" + XmlConstants.bg763 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"525692\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/763\" name=\"" + XmlConstants.icon763 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"153470\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1584\" name=\"" + XmlConstants.voiceMix1584 + "\" lastModified=\"2013-10-15T21:10:23.-04:00\" size=\"1185365\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1584\" name=\"" + XmlConstants.kml1584 + "\" lastModified=\"2013-10-15T21:14:04.-04:00\" size=\"4207\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1584\" name=\"" + XmlConstants.bg1584 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"546602\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1584\" name=\"" + XmlConstants.icon1584 + "\" lastModified=\"2015-04-15T18:30:24.-04:00\" size=\"142020\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1581\" name=\"" + XmlConstants.voiceMix1581 + "\" lastModified=\"2016-05-10T11:41:49.-04:00\" size=\"934171\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1581\" name=\"" + XmlConstants.kml1581 + "\" lastModified=\"2016-05-10T11:42:28.-04:00\" size=\"10635\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1581\" name=\"" + XmlConstants.bg1581 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"583419\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1581\" name=\"" + XmlConstants.icon1581 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"148850\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1583\" name=\"" + XmlConstants.voiceMix1583 + "\" lastModified=\"2013-10-15T20:38:12.-04:00\" size=\"740238\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1583\" name=\"" + XmlConstants.kml1583 + "\" lastModified=\"2013-10-15T20:37:31.-04:00\" size=\"5317\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1583\" name=\"" + XmlConstants.bg1583 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"599889\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1583\" name=\"" + XmlConstants.icon1583 + "\" lastModified=\"2015-04-15T18:30:24.-04:00\" size=\"134417\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/767\" name=\"" + XmlConstants.voiceMix767 + "\" lastModified=\"2013-10-15T20:14:50.-04:00\" size=\"383719\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/767\" name=\"" + XmlConstants.kml767 + "\" lastModified=\"2013-10-15T20:15:34.-04:00\" size=\"3622\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/767\" name=\"" + XmlConstants.bg767 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"392409\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/767\" name=\"" + XmlConstants.icon767 + "\" lastModified=\"2015-04-15T18:30:24.-04:00\" size=\"140514\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/765\" name=\"" + XmlConstants.voiceMix765 + "\" lastModified=\"2016-03-25T10:17:25.-04:00\" size=\"1396016\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/765\" name=\"" + XmlConstants.kml765 + "\" lastModified=\"2016-03-25T10:17:09.-04:00\" size=\"8985\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/765\" name=\"" + XmlConstants.bg765 + "\" lastModified=\"2015-03-09T19:53:18.-04:00\" size=\"605083\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/765\" name=\"" + XmlConstants.icon765 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"170777\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/759\" name=\"" + XmlConstants.voiceMix759 + "\" lastModified=\"2013-10-15T19:33:47.-04:00\" size=\"544215\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/759\" name=\"" + XmlConstants.kml759 + "\" lastModified=\"2013-10-15T19:32:41.-04:00\" size=\"3715\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/759\" name=\"" + XmlConstants.bg759 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"121813\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/759\" name=\"" + XmlConstants.icon759 + "\" lastModified=\"2015-04-15T18:30:24.-04:00\" size=\"110838\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1611\" name=\"" + XmlConstants.voiceMix1611 + "\" lastModified=\"2013-06-16T03:14:44.-04:00\" size=\"1266449\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1611\" name=\"" + XmlConstants.kml1611 + "\" lastModified=\"2013-10-10T15:16:16.-04:00\" size=\"18171\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1611\" name=\"" + XmlConstants.bg1611 + "\" lastModified=\"2015-03-09T19:53:17.-04:00\" size=\"254633\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1611\" name=\"" + XmlConstants.icon1611 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"76940\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/762\" name=\"" + XmlConstants.voiceMix762 + "\" lastModified=\"2013-10-15T19:59:23.-04:00\" size=\"481939\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/762\" name=\"" + XmlConstants.kml762 + "\" lastModified=\"2013-10-15T19:59:12.-04:00\" size=\"4593\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/762\" name=\"" + XmlConstants.bg762 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"460708\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/762\" name=\"" + XmlConstants.icon762 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"109781\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5219\" name=\"" + XmlConstants.voiceMix5219 + "\" lastModified=\"2016-03-23T09:58:40.-04:00\" size=\"844310\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5219\" name=\"" + XmlConstants.kml5219 + "\" lastModified=\"2016-03-23T09:58:52.-04:00\" size=\"7743\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5219\" name=\"" + XmlConstants.bg5219 + "\" lastModified=\"2015-03-09T19:53:16.-04:00\" size=\"117929\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/5219\" name=\"" + XmlConstants.icon5219 + "\" lastModified=\"2015-04-15T18:30:24.-04:00\" size=\"121657\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1450\" name=\"" + XmlConstants.voiceMix1450 + "\" lastModified=\"2013-10-01T16:47:17.-04:00\" size=\"724774\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1450\" name=\"" + XmlConstants.kml1450 + "\" lastModified=\"2013-10-10T15:16:16.-04:00\" size=\"9285\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1450\" name=\"" + XmlConstants.bg1450 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"460708\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1450\" name=\"" + XmlConstants.icon1450 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"109781\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/758\" name=\"" + XmlConstants.voiceMix758 + "\" lastModified=\"2016-03-15T01:06:14.-04:00\" size=\"425933\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/758\" name=\"" + XmlConstants.kml758 + "\" lastModified=\"2016-03-15T01:06:19.-04:00\" size=\"4296\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/758\" name=\"" + XmlConstants.bg758 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"351756\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/758\" name=\"" + XmlConstants.icon758 + "\" lastModified=\"2015-04-15T18:30:25.-04:00\" size=\"105722\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1500\" name=\"" + XmlConstants.voiceMix1500 + "\" lastModified=\"2013-10-01T16:47:17.-04:00\" size=\"724774\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1500\" name=\"" + XmlConstants.kml1500 + "\" lastModified=\"2013-10-10T15:16:16.-04:00\" size=\"9285\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1500\" name=\"" + XmlConstants.bg1500 + "\" lastModified=\"2015-03-09T19:53:19.-04:00\" size=\"460708\" />" +
			"<FileInfo source=\"Id\" directory=\"songs/1500\" name=\"" + XmlConstants.icon1500 + "\" lastModified=\"2015-04-15T18:30:23.-04:00\" size=\"109781\" />" +
			"</FileInfoCollection>";
	}
}

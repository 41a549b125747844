/*
 * XML shapes for deployment data and play logs. Category packages list their package keys; song
 * packages carry metadata and file references for the mixes, lyrics, kml, icon and background.
 * Play-log items are wrapped in a plays root. CategoryPackageDs and PackageDs implement IKeyable
 * and have a Key property. LogPlayItemDs is the item that LogPlaySystem fills in and hands to its
 * strategy.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Stingray.Utils.API;
using Stingray.Utils.API.Collections;
using ZenroVik.Deployment;


namespace ZenroVik.Network.DataSources
{
	public class CategoryPackageDs : IKeyable
	{		
		[XmlAttribute("key")]
		public string Key  { get; set; }

		[XmlAttribute("name")]
		public string Name  { get; set; }

		/// <summary>
		/// Written as a PackageKeys element holding one PackageKey element per key.
		/// </summary>
		[XmlArray("PackageKeys"), XmlArrayItem("PackageKey")]
		public string[] PackageKeys { get; set; }

		[XmlAttribute("weight")]
		public int Weight  { get; set; }
	}

    /// <summary>
    /// Names a file and its path; used for each media or text reference of a package.
    /// </summary>
    public class FileInfoDs
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }
    }


	[XmlRootAttribute("plays")]
	public class LogPlayDs
	{

		/// <summary>
		/// Items sit inside a logs element, one playItem element each.
		/// </summary>
		[XmlArray("logs"), XmlArrayItem("playItem")]
		public List<LogPlayItemDs> Items  { get; set; }
	}

	public class LogPlayItemDs
	{
		/// <summary>
		/// XmlSerializer writes and reads a DateTime attribute in the xs:dateTime text form.
		/// </summary>
		[XmlAttribute("dt")]
		public DateTime DatePlayed  { get; set; }

		[XmlAttribute("dp")]
		public int DurationPlayedInSec  { get; set; }

		/// <summary>
		/// An enum attribute is written by member name; reading a name that is not a member throws.
		/// </summary>
		[XmlAttribute("mt")]
		public MixType MixType  { get; set; }

		[XmlAttribute("sid")]
		public string SongId  { get; set; }

		[XmlAttribute("appType")]
		public AppType AppType { get; set; }

	}


	public class PackageDs : IKeyable
	{
		[XmlAttribute("artistName")]
		public string ArtistName { get; set; }

		[XmlElement("aMix")]
		public FileInfoDs AudioMix  { get; set; }

		[XmlElement("background")]
		public FileInfoDs Background { get; set; }

		[XmlAttribute("durationSeconds")]
		public int DurationSeconds  { get; set; }

		[XmlElement("icon")]
		public FileInfoDs Icon  { get; set; }

		[XmlAttribute("isUnlocked")]
		public bool IsUnlocked  { get; set; }

		[XmlAttribute("key")]
		public string Key  { get; set; }

		[XmlElement("kml")]
		public FileInfoDs Kml  { get; set; }

		[XmlElement("lyrics")]
		public FileInfoDs Lyrics { get; set; }

		[XmlAttribute("songKey")]
		public string SongKey  { get; set; }

		/// <summary>
		/// Enum attribute, so an unknown status name in the XML makes deserialization throw.
		/// </summary>
		[XmlAttribute("status")]
		public PackageStatus Status  { get; set; }
    
		[XmlAttribute("title")]
		public string Title  { get; set; }

		[XmlElement("cMix")]
		public FileInfoDs VoiceMix  { get; set; }

		[XmlAttribute("weight")]
		public int Weight  { get; set; }

		[XmlAttribute("year")]
		public int Year { get; set; }

	}

}

/*
 * XML shapes for server replies, mapped by XmlSerializer attributes with short element and
 * attribute names. BaseResponseDs holds either an error element with a code or plain text as the
 * result. ResultDs holds a bundle of categories, each with songs, artists and metadata. SongDataDs
 * keeps a parsed DateTime and gives it to the serializer as a string in one fixed,
 * culture-invariant format. Both namespace blocks declare the same namespace, so all these types
 * live together.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Stingray.Utils.API;
using Stingray.Utils.API.Collections;


namespace ZenroVik.Network.DataSources
{
    /// <summary>
    /// Uses the root name rs, like ResultDs and ServerInfoDs, so the type handed to the serializer
    /// decides how the same root element is read.
    /// </summary>
    [XmlRootAttribute("rs")]
	public class BaseResponseDs
	{
		[XmlElement("err")]
		public ErrorDc Error { get; set; } 

		/// <summary>
		/// Binds the text content of the root, such as a status word, which callers read when no
		/// err element is present.
		/// </summary>
		[XmlText]
		public string ReturnValue { get; set; } 
	}

	/// <summary>
	/// Only the t attribute is mapped, so any text inside the err element is ignored.
	/// </summary>
	public class ErrorDc {
		[XmlAttribute("t")]
		public string Code { get; set; } 


	}
}

namespace ZenroVik.Network.DataSources {
    [XmlRootAttribute("rs")]
    public class ResultDs
    {
        [XmlElement("bld")]
        public BundleDs Bundle { get; set; }

    }


    public class BundleDs
    {
        [XmlElement("c")]
        public List<CategoryDs> Categories { get; set; }

        [XmlAttribute("country")]
        public string Country { get; set; }

        [XmlAttribute("sku")]
        public string Sku { get; set; }

        [XmlAttribute("nabi")]
        public string Version { get; set; }
    }


    public class CategoryDs
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlElement("s")]
        public List<SongDs> Songs { get; set; }

        /// <summary>
        /// Read as an integer, so a non-numeric so value makes deserialization throw.
        /// </summary>
        [XmlAttribute("so")]
        public int Weight { get; set; }

    }

    public class SongDs
    {
        /// <summary>
        /// Artists come from an as wrapper element that holds one a element per artist.
        /// </summary>
        [XmlArray("as"), XmlArrayItem("a")]
        public List<ArtistDs> Artists { get; set; }

        [XmlAttribute("l")]
        public int DurationSeconds { get; set; }

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlElement("sm")]
        public SongMetadataDs Metadata { get; set; }

        [XmlAttribute("scid")]
        public string Scid { get; set; }

        [XmlAttribute("sk")]
        public string SongKey { get; set; }

        [XmlAttribute("t")]
        public string Title { get; set; }

        [XmlAttribute("unlock")]
        public string Unlock { get; set; }

        [XmlAttribute("so")]
        public int Weight { get; set; }

        [XmlAttribute("dr")]
        public int Year { get; set; }
    }

    public class ArtistDs
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("fulln")]
        public string Name { get; set; }

        [XmlAttribute("role")]
        public string Role { get; set; }

    }


    public class SongMetadataDs
    {
        [XmlArray("sds"), XmlArrayItem("sd")]
        public List<SongDataDs> Data { get; set; }

        [XmlArray("sls"), XmlArrayItem("sl")]
        public List<SongDataDs> Links { get; set; }
    }

    public class SongDataDs
    {
        /// <summary>
        /// Not serialized directly: it is filled only by the ServerLastUpdateTimestamp setter and
        /// written out through its getter.
        /// </summary>
        [XmlIgnore]
        public DateTime LastModifiedDate { get; private set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("d")]
        public string ServerLastUpdateTimestamp { get {
                return LastModifiedDate.ToString(SelrotecConstants.DATETIME_TO_STRING_ISO_FORMATTER, System.Globalization.CultureInfo.InvariantCulture);
            } set {
                DateTime parsedDate;
                // The success flag is ignored. When the value is missing or does not match the
                // format, parsedDate is DateTime.MinValue, so LastModifiedDate becomes MinValue
                // and the getter later writes that date in the same format.
                DateTime.TryParseExact(value, SelrotecConstants.DATETIME_TO_STRING_ISO_FORMATTER, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDate);
                LastModifiedDate = parsedDate;
            }
        }

        /// <summary>
        /// Kept as text; no numeric parsing happens here.
        /// </summary>
        [XmlAttribute("cl")]
        public string SizeInBytes { get; set; }

        [XmlAttribute("url")]
        public string Url { get; set; }
    }
}

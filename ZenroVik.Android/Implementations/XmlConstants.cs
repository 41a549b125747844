/*
 * Defines the file names for 15 songs, four per song key, each made by joining a fixed prefix with
 * the key. FileSystemXmlString and PackageStatusXmlString splice these names into their XML. The
 * fields are static readonly rather than const, so this class's static initializer sets them, and
 * it runs before another class can read any of them.
 */
namespace ZenroVik.Android.Implementations
{
	public static class XmlConstants
	{
		/// <summary>
		/// Every key has a group of four in the same order, background, voice mix, icon and KML;
		/// for example, key 5220 gives bg5220 the value SONGBG1610JPGen5220.
		/// </summary>
		public static readonly string bg5220 = "SONGBG1610JPGen"+"5220";
		public static readonly string voiceMix5220 = "cMix"+"5220";
		public static readonly string icon5220 = "SONGICONPNGen" + "5220";
		/// <summary>
		/// Only the KML name has an extension, here kml5220.xml. The other three have none, which
		/// fits GetResourceID's lookup of a Resource field by name, since field names cannot
		/// contain a dot.
		/// </summary>
		public static readonly string kml5220 = "kml"+"5220.xml";

		public static readonly string bg769 = "SONGBG1610JPGen"+"769";
		public static readonly string voiceMix769 = "cMix"+"769";
		public static readonly string icon769 = "SONGICONPNGen" + "769";
		public static readonly string kml769 = "kml"+"769.xml";


		public static readonly string bg763 = "SONGBG1610JPGen"+"763";
		public static readonly string voiceMix763 = "cMix"+"763";
		public static readonly string icon763 = "SONGICONPNGen" + "763";
		public static readonly string kml763 = "kml"+"763.xml";


		public static readonly string bg1584 = "SONGBG1610JPGen"+"1584";
		public static readonly string voiceMix1584 = "cMix"+"1584";
		public static readonly string icon1584 = "SONGICONPNGen" + "1584";
		public static readonly string kml1584 = "kml"+"1584.xml";


		public static readonly string bg1581 = "SONGBG1610JPGen"+"1581";
		public static readonly string voiceMix1581 = "cMix"+"1581";
		public static readonly string icon1581 = "SONGICONPNGen" + "1581";
		public static readonly string kml1581 = "kml"+"1581.xml";


		public static readonly string bg1583 = "SONGBG1610JPGen"+"1583";
		public static readonly string voiceMix1583 = "cMix"+"1583";
		public static readonly string icon1583 = "SONGICONPNGen" + "1583";
		public static readonly string kml1583 = "kml"+"1583.xml";


		public static readonly string bg767 = "SONGBG1610JPGen"+"767";
		public static readonly string voiceMix767 = "cMix"+"767";
		public static readonly string icon767 = "SONGICONPNGen" + "767";
		public static readonly string kml767 = "kml"+"767.xml";


		/// <summary>
		/// Key 765 is the only item PackageStatusXml marks as unlocked; its names follow the same
		/// pattern as every other group.
		/// </summary>
		public static readonly string bg765 = "SONGBG1610JPGen"+"765";
		public static readonly string voiceMix765 = "cMix"+"765";
		public static readonly string icon765 = "SONGICONPNGen" + "765";
		public static readonly string kml765 = "kml"+"765.xml";


		public static readonly string bg759 = "SONGBG1610JPGen"+"759";
		public static readonly string voiceMix759 = "cMix"+"759";
		public static readonly string icon759 = "SONGICONPNGen" + "759";
		public static readonly string kml759 = "kml"+"759.xml";


		public static readonly string bg1611 = "SONGBG1610JPGen"+"1611";
		public static readonly string voiceMix1611 = "cMix"+"1611";
		public static readonly string icon1611 = "SONGICONPNGen" + "1611";
		public static readonly string kml1611 = "kml"+"1611.xml";


		public static readonly string bg762 = "SONGBG1610JPGen"+"762";
		public static readonly string voiceMix762 = "cMix"+"762";
		public static readonly string icon762 = "SONGICONPNGen" + "762";
		public static readonly string kml762 = "kml"+"762.xml";


		public static readonly string bg5219 = "SONGBG1610JPGen"+"5219";
		public static readonly string voiceMix5219 = "cMix"+"5219";
		public static readonly string icon5219 = "SONGICONPNGen" + "5219";
		public static readonly string kml5219 = "kml"+"5219.xml";


		public static readonly string bg1450 = "SONGBG1610JPGen"+"1450";
		public static readonly string voiceMix1450 = "cMix"+"1450";
		public static readonly string icon1450 = "SONGICONPNGen" + "1450";
		public static readonly string kml1450 = "kml"+"1450.xml";


		public static readonly string bg758 = "SONGBG1610JPGen"+"758";
		public static readonly string voiceMix758 = "cMix"+"758";
		public static readonly string icon758 = "SONGICONPNGen" + "758";
		public static readonly string kml758 = "kml"+"758.xml";


		/// <summary>
		/// A new song needs a full group of four fields here, plus matching entries in both XML
		/// strings; the fileCount attribute in FileSystemXml would also have to rise by four.
		/// </summary>
		public static readonly string bg1500 = "SONGBG1610JPGen"+"1500";
		public static readonly string voiceMix1500 = "cMix"+"1500";
		public static readonly string icon1500 = "SONGICONPNGen" + "1500";
		public static readonly string kml1500 = "kml"+"1500.xml";
	}
}

/*
 * Shape of the server info reply read by ServerInfoRequest: an rs root holding a serverInfos
 * element, whose datems attribute carries the server time in milliseconds, and a version element
 * with version strings.
 */
using System;
using System.Xml.Serialization;

namespace ZenroVik.Network.DataSources
{

    [XmlRootAttribute("rs")]
	public class ServerInfoDs
	{
		[XmlElement("serverInfos")]
		public ServerInfosDs ServerInfos  { get; set; }

		[XmlElement("version")]
		public VersionDs Version  { get; set; }

	}

	public class VersionDs
	{
		[XmlAttribute("androidNumberMin")]
		public string AndroidNumberMin  { get; set; }

		[XmlAttribute("clientNumber")]
		public string ClientNumber  { get; set; }

		[XmlAttribute("iPhoneNumberMin")]
		public string IPhoneNumberMin  { get; set; }

		[XmlAttribute("number")]
		public string Number  { get; set; }

		[XmlAttribute("widgetNumber")]
		public string WidgetNumber  { get; set; }

	}


	public class ServerInfosDs
	{
		/// <summary>
		/// ServerInfoRequest treats this as milliseconds since the Unix epoch; as a double it also
		/// accepts fractional values.
		/// </summary>
		[XmlAttribute("datems")]
		public double DateInMillis  { get; set; }
		
	}
}

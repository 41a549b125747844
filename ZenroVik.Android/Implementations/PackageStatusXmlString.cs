/*
 * Holds a fixed XML catalog of 15 song items, one for each directory in FileSystemXmlString and in
 * the same order. Each Item carries metadata attributes and four child elements, cMix, background,
 * icon and kml, whose path and name match that key's directory and XmlConstants names. The root
 * declares the xsi and xsd namespaces that XmlSerializer writes by default, though no element or
 * attribute in the string uses them.
 */
namespace ZenroVik.Android.Implementations
{
    /// <summary>
    /// Across the items, weight cycles 0, 10, 20 in document order, status is always OK, year is
    /// always 0, and isUnlocked is true only for key 765. Each item's key equals the number in its
    /// children's paths; for example, key 763 goes with path songs/763 and names such as cMix763,
    /// so changing a key means changing all five places together.
    /// </summary>
    public static class PackageStatusXmlString
    {
		/// <summary>
		/// Leading spaces inside the literals become whitespace between elements, and the runs of
		/// spaces after cMix, background, icon and kml are legal separators before an attribute, so
		/// neither changes any parsed value. The spliced names are not escaped, so they must stay
		/// free of quotes, ampersands and angle brackets. As in FileSystemXmlString, reading them
		/// runs XmlConstants' initializer first, so none is null here. A new song needs four
		/// constants, an Item here and four FileInfo entries in FileSystemXml with the same paths
		/// and names.
		/// </summary>
		public static readonly string PackageStatusXml =
			"<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
			"<Root xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
			"  <Items>" +

			"      <Item weight=\"0\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"5220\" title=\"Pussy Cat, Pussy Cat\" year=\"0\" songKey=\"G\" durationSeconds=\"46\">" +
			"         <cMix   path=\"songs/5220\" name=\"" + XmlConstants.voiceMix5220 + "\" />" +
			"         <background   path=\"songs/5220\" name=\"" + XmlConstants.bg5220 + "\" />" +
			"         <icon   path=\"songs/5220\" name=\"" + XmlConstants.icon5220 + "\" />" +
			"         <kml   path=\"songs/5220\" name=\"" + XmlConstants.kml5220 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"10\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"769\" title=\"Baa Baa Black Sheep\" year=\"0\" songKey=\"D\" durationSeconds=\"24\">" +
			"         <cMix   path=\"songs/769\" name=\"" + XmlConstants.voiceMix769 + "\" />" +
			"         <background   path=\"songs/769\" name=\"" + XmlConstants.bg769 + "\" />" +
			"         <icon   path=\"songs/769\" name=\"" + XmlConstants.icon769 + "\" />" +
			"         <kml   path=\"songs/769\" name=\"" + XmlConstants.kml769 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"20\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"763\" title=\"Old Macdonald\" year=\"0\" songKey=\"G\" durationSeconds=\"118\">" +
			"         <cMix   path=\"songs/763\" name=\"" + XmlConstants.voiceMix763 + "\" />" +
			"         <background   path=\"songs/763\" name=\"" + XmlConstants.bg763 + "\" />" +
			"         <icon   path=\"songs/763\" name=\"" + XmlConstants.icon763 + "\" />" +
			"         <kml   path=\"songs/763\" name=\"" + XmlConstants.kml763 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"0\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"1584\" title=\"Brahm's Lullaby\" year=\"0\" songKey=\"C\" durationSeconds=\"78\">" +
			"         <cMix   path=\"songs/1584\" name=\"" + XmlConstants.voiceMix1584 + "\" />" +
			"         <background   path=\"songs/1584\" name=\"" + XmlConstants.bg1584 + "\" />" +
			"         <icon   path=\"songs/1584\" name=\"" + XmlConstants.icon1584 + "\" />" +
			"         <kml   path=\"songs/1584\" name=\"" + XmlConstants.kml1584 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"10\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"1581\" title=\"Hush Little Baby\" year=\"0\" songKey=\"F\" durationSeconds=\"59\">" +
			"         <cMix   path=\"songs/1581\" name=\"" + XmlConstants.voiceMix1581 + "\" />" +
			"         <background   path=\"songs/1581\" name=\"" + XmlConstants.bg1581 + "\" />" +
			"         <icon   path=\"songs/1581\" name=\"" + XmlConstants.icon1581 + "\" />" +
			"         <kml   path=\"songs/1581\" name=\"" + XmlConstants.kml1581 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"20\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"1583\" title=\"Sleep, Baby, Sleep\" year=\"0\" songKey=\"F\" durationSeconds=\"45\">" +
			"         <cMix   path=\"songs/1583\" name=\"" + XmlConstants.voiceMix1583 + "\" />" +
			"         <background   path=\"songs/1583\" name=\"" + XmlConstants.bg1583 + "\" />" +
			"         <icon   path=\"songs/1583\" name=\"" + XmlConstants.icon1583 + "\" />" +
			"         <kml   path=\"songs/1583\" name=\"" + XmlConstants.kml1583 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"0\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"767\" title=\"Hey Diddle Diddle\" year=\"0\" songKey=\"D\" durationSeconds=\"23\">" +
			"         <cMix   path=\"songs/767\" name=\"" + XmlConstants.voiceMix767 + "\" />" +
			"         <background   path=\"songs/767\" name=\"" + XmlConstants.bg767 + "\" />" +
			"         <icon   path=\"songs/767\" name=\"" + XmlConstants.icon767 + "\" />" +
			"         <kml   path=\"songs/767\" name=\"" + XmlConstants.kml767 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"10\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"true\" key=\"765\" title=\"Twinkle, Twinkle Little Star\" year=\"0\" songKey=\"D\" durationSeconds=\"88\">" +
			"         <cMix   path=\"songs/765\" name=\"" + XmlConstants.voiceMix765 + "\" />" +
			"         <background   path=\"songs/765\" name=\"" + XmlConstants.bg765 + "\" />" +
			"         <icon   path=\"songs/765\" name=\"" + XmlConstants.icon765 + "\" />" +
			"         <kml   path=\"songs/765\" name=\"" + XmlConstants.kml765 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"20\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"759\" title=\"Alphabet Song\" year=\"0\" songKey=\"C\" durationSeconds=\"32\">" +
			"         <cMix   path=\"songs/759\" name=\"" + XmlConstants.voiceMix759 + "\" />" +
			"         <background   path=\"songs/759\" name=\"" + XmlConstants.bg759 + "\" />" +
			"         <icon   path=\"songs/759\" name=\"" + XmlConstants.icon759 + "\" />" +
			"         <kml   path=\"songs/759\" name=\"" + XmlConstants.kml759 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"0\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"1611\" title=\"Ten In A Bed\" year=\"0\" songKey=\"E\" durationSeconds=\"75\">" +
			"         <cMix   path=\"songs/1611\" name=\"" + XmlConstants.voiceMix1611 + "\" />" +
			"         <background   path=\"songs/1611\" name=\"" + XmlConstants.bg1611 + "\" />" +
			"         <icon   path=\"songs/1611\" name=\"" + XmlConstants.icon1611 + "\" />" +
			"         <kml   path=\"songs/1611\" name=\"" + XmlConstants.kml1611 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"10\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"762\" title=\"Three Blind Mice\" year=\"0\" songKey=\"C\" durationSeconds=\"27\">" +
			"         <cMix   path=\"songs/762\" name=\"" + XmlConstants.voiceMix762 + "\" />" +
			"         <background   path=\"songs/762\" name=\"" + XmlConstants.bg762 + "\" />" +
			"         <icon   path=\"songs/762\" name=\"" + XmlConstants.icon762 + "\" />" +
			"         <kml   path=\"songs/762\" name=\"" + XmlConstants.kml762 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"20\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"5219\" title=\"Five Little Monkeys\" year=\"0\" songKey=\"Bb\" durationSeconds=\"52\">" +
			"         <cMix   path=\"songs/5219\" name=\"" + XmlConstants.voiceMix5219 + "\" />" +
			"         <background   path=\"songs/5219\" name=\"" + XmlConstants.bg5219 + "\" />" +
			"         <icon   path=\"songs/5219\" name=\"" + XmlConstants.icon5219 + "\" />" +
			"         <kml   path=\"songs/5219\" name=\"" + XmlConstants.kml5219 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"0\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"1450\" title=\"Pat-A-Cake\" year=\"0\" songKey=\"C\" durationSeconds=\"45\">" +
			"         <cMix   path=\"songs/1450\" name=\"" + XmlConstants.voiceMix1450 + "\" />" +
			"         <background   path=\"songs/1450\" name=\"" + XmlConstants.bg1450 + "\" />" +
			"         <icon   path=\"songs/1450\" name=\"" + XmlConstants.icon1450 + "\" />" +
			"         <kml   path=\"songs/1450\" name=\"" + XmlConstants.kml1450 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"10\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"758\" title=\"Eentsy Weentsy Spider\" year=\"0\" songKey=\"Eb\" durationSeconds=\"27\">" +
			"         <cMix   path=\"songs/758\" name=\"" + XmlConstants.voiceMix758 + "\" />" +
			"         <background   path=\"songs/758\" name=\"" + XmlConstants.bg758 + "\" />" +
			"         <icon   path=\"songs/758\" name=\"" + XmlConstants.icon758 + "\" />" +
			"         <kml   path=\"songs/758\" name=\"" + XmlConstants.kml758 + "\" />" +
			"      </Item>" +

			"      <Item weight=\"20\" status=\"OK\" artistName=\"Traditional\" isUnlocked=\"false\" key=\"1500\" title=\"Skip To My Lou\" year=\"0\" songKey=\"F\" durationSeconds=\"77\">" +
			"         <cMix   path=\"songs/1500\" name=\"" + XmlConstants.voiceMix1500 + "\" />" +
			"         <background   path=\"songs/1500\" name=\"" + XmlConstants.bg1500 + "\" />" +
			"         <icon   path=\"songs/1500\" name=\"" + XmlConstants.icon1500 + "\" />" +
			"         <kml   path=\"songs/1500\" name=\"" + XmlConstants.kml1500 + "\" />" +
			"      </Item>" +
			"   </Items>" +

			"</Root>";
    }
}

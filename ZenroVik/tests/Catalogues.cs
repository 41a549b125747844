namespace ZenroVik.Tests
{
    /// <summary>
    /// Catalogues for the songs server stand-in, in its catalogue.xml format.
    /// </summary>
    internal static class Catalogues
    {
        /// <summary>
        /// 765 (changed on 2024-03-01) and 1581 (new), which Lullabies lists too; 999 is no longer
        /// listed.
        /// </summary>
        public const string Nursery =
            "<catalogue country=\"CA\" version=\"2\">" +
            "  <category id=\"15\" name=\"Nursery Rhymes\" weight=\"0\">" +
            "    <song id=\"765\" title=\"Twinkle, Twinkle Little Star\" year=\"0\" duration=\"88\" key=\"D\" weight=\"10\" unlock=\"1\" updated=\"2024-03-01T09:00:00\">" +
            "      <artist id=\"1\" name=\"Traditional\" role=\"0\" />" +
            "      <lyrics>Twinkle, twinkle, little star</lyrics>" +
            "    </song>" +
            "    <song id=\"1581\" title=\"Hush Little Baby\" year=\"1998\" duration=\"59\" key=\"F\" weight=\"0\" unlock=\"1\" updated=\"2024-03-01T09:00:00\">" +
            "      <artist id=\"1\" name=\"Traditional\" role=\"0\" />" +
            "      <artist id=\"2\" name=\"The Choir\" role=\"1\" />" +
            "      <lyrics>Hush, little baby, don't say a word</lyrics>" +
            "    </song>" +
            "  </category>" +
            "  <category id=\"16\" name=\"Lullabies\" weight=\"1\">" +
            "    <song id=\"1581\" title=\"Hush Little Baby\" year=\"1998\" duration=\"59\" key=\"F\" weight=\"0\" unlock=\"1\" updated=\"2024-03-01T09:00:00\">" +
            "      <artist id=\"1\" name=\"Traditional\" role=\"0\" />" +
            "      <artist id=\"2\" name=\"The Choir\" role=\"1\" />" +
            "      <lyrics>Hush, little baby, don't say a word</lyrics>" +
            "    </song>" +
            "  </category>" +
            "</catalogue>";
    }
}

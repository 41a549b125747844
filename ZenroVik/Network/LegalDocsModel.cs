/*
 * Builds links to legal documents from a base URL, SKU code and language code that are fixed at
 * construction.
 */
using System;
using Cyrodor.UI.Core;

namespace ZenroVik.Network
{
    /// <summary>
    /// Legal docs model.
    /// </summary>
	public class LegalDocsModel
    {
		/// <summary>
		/// Gets the language.
		/// </summary>
		/// <value>The language.</value>
		private readonly string language;

		/// <summary>
		/// Gets the sku.
		/// </summary>
		/// <value>The sku.</value>
		private readonly string sku;

        /// <summary>
        /// The url.
        /// </summary>
        private readonly string url;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenroVik.Network.LegalDocsModel"/> class.
        /// </summary>
        /// <param name="baseUrl">Base URL.</param>
        /// <param name="skuCode">Sku code.</param>
        /// <param name="languageCode">Language code.</param>
        public LegalDocsModel(string baseUrl, string skuCode, string languageCode)
        {
            url = baseUrl;
            sku = skuCode;
            language = languageCode;
        }

        /// <summary>
        /// Create a URL by the given legal document type.
        /// 
        /// The URL is formatted as "{baseUrl}/bundle/get.legal/{sku}/{language}/{type}"
        /// </summary>
        /// <param name="type">Type.</param>
        public string GenerateLink(LegalDocType type)
        {
			// The parts are joined exactly as given, and the document type is written as its
			// numeric enum value. For example, base "B", SKU "S", language "en" and a type whose
			// value is 2 give "B/bundle/get.legal/S/en/2". A base ending in a slash gives a
			// doubled slash.
			return url + "/bundle/get.legal/" + sku + "/" + language + "/" + (int)type;
		}
	}
}

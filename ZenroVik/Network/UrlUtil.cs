/*
 * Signs a URI by appending, as a signature query parameter, an HMAC-SHA1 of its full text keyed
 * with fixed bytes.
 */
using System;
using System.Security.Cryptography;
using ZenroVik.Network;

namespace ZenroVik.Network
{
    /// <summary>
    /// Url encoder.
    /// </summary>
    public static class UrlUtil
    {
        /// <summary>
        /// The secret key.
        /// </summary>
        private static readonly byte[] Secretkey = System.Text.Encoding.UTF8.GetBytes("SECRET_KEY_PLACEHOLDER");

        /// <summary>
        /// Adds the signature to URI.
        /// </summary>
        /// <returns>The signature.</returns>
        /// <param name="uri">Uri.</param>
        public static System.Uri AddSignature(System.Uri uri)
        {
            string requestSignature;

            string urlStr = uri.ToString();
            using (var hmacsha1 = new HMACSHA1(Secretkey))
            {
                byte[] urlBytes = System.Text.Encoding.UTF8.GetBytes(urlStr);
                // The Base64 digest is escaped because it can contain '+', '/' and '=', which
                // cannot stand plain in a query value.
                requestSignature = Uri.EscapeDataString(Convert.ToBase64String(hmacsha1.ComputeHash(urlBytes)));
            }

            // A URI that already has a query gets "&signature=..."; otherwise "?signature=..." is
            // added.
            string separator = urlStr.Contains("?") ? "&" : "?";

            return new System.Uri(urlStr + separator + "signature=" + requestSignature);
        }
    }
}

using System;
using System.Globalization;
using System.Text;

namespace ZenroVik.Network
{
	using System.Security.Cryptography;
	using Stingray.Utils.API;

	/// <summary>
	/// Url encoder.
	/// </summary>
	public class UrlEncoder
	{
		#region Constants

		/// <summary>
		/// The secretkey.
		/// </summary>
		private static readonly byte[] SECRETKEY = System.Text.Encoding.UTF8.GetBytes("SECRET_KEY_PLACEHOLDER");
		private const string EXPIRATION_TAG = "expiration=";
		// do not use ? instead of & because this is not base64 safe
		private const string SIGNATURE_TAG = "&signature=";

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the request options.
		/// </summary>
		/// <value>The request options.</value>
		public string RequestOptions { get; set; }

		/// <summary>
		/// The server URL.
		/// </summary>
		public string ServerUrl { get; set; }
		#endregion

        /// <summary>
        /// Create a encoded url by time.
        /// </summary>
        /// <returns>The encoded uri.</returns>
        /// <param name="dateTime">Date time.</param>
        public virtual Uri GetEncodedUri(DateTime dateTime)
		{
			DateTime expirationTime = dateTime.AddMinutes(30.0);
			StringBuilder builder = new StringBuilder(this.RequestOptions);
			builder.Append(this.RequestOptions.Contains ("?") ? "&" : "?");
			builder.Append(EXPIRATION_TAG);
			builder.Append(Convert.ToString((long)expirationTime.GetUnixEpochUTC().TotalMilliseconds, System.Globalization.CultureInfo.InvariantCulture));

			byte[] hashBytes;

			using (var hmacsha1 = new HMACSHA1(SECRETKEY))
			{
				hashBytes = hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString()));
			}

			string requestSignature = Uri.EscapeDataString(Convert.ToBase64String(hashBytes));

			builder.Append(SIGNATURE_TAG);
			builder.Append(requestSignature);

			return new Uri(this.ServerUrl + builder.ToString());
		}
	}
}

/*
 * Asks the server to validate a promo code for a SKU and maps the reply to success or a
 * ValidationError. SendRequest builds the path from the code and the SKU and stores it in the
 * field read by UrlRequestParam. It then sends an empty POST with URL encoding on, so RequestBase
 * fetches the server time first. The reply is read as BaseResponseDs: a known error code picks a
 * specific error, text containing OK means success, and anything else is an unknown error.
 */
using System;
using Cyrodor.FileSystem;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using MeldaVex.API;
using System.IO;
using System.Xml.Serialization;
using ZenroVik.Network.DataSources;
using System.Globalization;
using ZenroVik.Unlock;
using Stingray.Logging.API;

namespace ZenroVik.Network.Request
{
	public class ValidatePromoCodeRequest : RequestBase
	{
		internal const string VALIDATE_PROMO_URL = "/bundle/validate.promo/{0}/{1}";


		public virtual Promise<StingrayVoid, ValidationError> SendRequest(string code, string sku) {
			var responsePromise = new Promise<StingrayVoid, ValidationError> ();
			// Must be set before SendWebRequest, which reads UrlRequestParam at once. For example,
			// code ABC and SKU X1 give /bundle/validate.promo/ABC/X1.
			urlRequestParam = string.Format (CultureInfo.InvariantCulture, VALIDATE_PROMO_URL, code, sku);
            Promise<IWebResponse, StingrayVoid> requestPromise = SendWebRequest (new byte[0]);
			requestPromise.OnThen += async (IWebResponse response) => {
                // Stays as the result when the err element has an empty or unrecognised code.
                ValidationError error = ValidationError.UnknownExeption;
                bool result = false;
                try {
                    var responseStream = await response.ReadAsStreamAsync ();
					BaseResponseDs resultValue = (BaseResponseDs)new XmlSerializer (typeof(BaseResponseDs)).Deserialize (new StreamReader(responseStream));
					
					// Any error element is a failure, even when text containing OK is also
					// present.
					if (resultValue.Error != null) {
						var resultError = resultValue.Error.Code;
                        // A non-empty code that matches none of the known names falls through and
                        // keeps UnknownExeption.
                        if (!String.IsNullOrEmpty (resultError)) {
                            if ("com.stingray.bundle.InvalidPromoCodeException".Equals (resultError)) {
                                error = ValidationError.InvalidPromoCodeOrSku;
                            } else if ("com.stingray.bundle.OutOfDatePromoCodeException".Equals (resultError)) {
                                error = ValidationError.PromoCodeExpired;
                            } else if ("com.stingray.bundle.OutOfUsePromoCodeException".Equals (resultError)) {
                                error = ValidationError.PromoCodeMaxUse;
                            }

                        }
                    } else if (!String.IsNullOrEmpty (resultValue.ReturnValue) && resultValue.ReturnValue.Contains ("OK")) {
                        result = true;
                    } else {
                        error = ValidationError.UnknownExeption;
                    }
                } catch (System.InvalidOperationException) {
                    error = ValidationError.UnknownExeption;
                } catch (IOException) {
                    // The answer could not be read to its end.
                    error = ValidationError.UnableToConctactServer;
                }


                if (result) {
                    // Success carries no value; result is true only in the OK branch.
                    responsePromise.Fulfill (null);

                } else {
                    responsePromise.Fail (error);

                }
            };

			// Transport failures, including a failed server time lookup in RequestBase, are
			// reported as UnableToConctactServer.
			requestPromise.OnOtherwise += ((StingrayVoid objects) => {
                responsePromise.Fail (ValidationError.UnableToConctactServer);
            });

			return responsePromise;
		}

		internal override bool EncodeRequestParam
		{
			get 
			{
				return true;
			}
		}

		internal override string UrlRequestParam 
		{
			get {
				return urlRequestParam;
			}
		}

		/// <summary>
		/// Holds the path built by the latest SendRequest call.
		/// </summary>
		private string urlRequestParam;
	}
}

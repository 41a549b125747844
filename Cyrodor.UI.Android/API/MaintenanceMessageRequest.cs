using System;
using System.Collections.Generic;
using System.Text.Json;
using MeldaVex.API;
using Stingray.Logging.API;
using Stingray.Utils.API;

namespace Cyrodor.UI.Android.API
{
    /// <summary>
    /// Reads the maintenance message document at Uri: a JSON object whose keys are language codes,
    /// plus "default" for any other language, e.g. {"fr": "Service en maintenance", "default":
    /// "Service under maintenance"}. The document is published only during maintenance.
    /// </summary>
    public class MaintenanceMessageRequest : IMaintenanceMessageRequest
    {
        private const string DEFAULT_LANGUAGE_KEY = "default";

        public string LanguageCode { get; set; }

        public Uri Uri { get; set; }

        /// <summary>
        /// The promise is fulfilled with the message for LanguageCode, else the default message.
        /// It fails with NoMaintenace when no document is published (the request fails or the body
        /// is empty), ReadFailure when the body is not such an object, NoDefault when neither
        /// message exists and EmptyMessage when the chosen message is blank.
        /// </summary>
        public Promise<string, MaintenaceStatus> DoRequest()
        {
            var promise = new Promise<string, MaintenaceStatus>();

            var webClient = NetworkFactory.CreateWebClient();
            webClient.Method = WebClientMethod.Get;
            webClient.Uri = Uri;
            webClient.Synchronous = false;

            var responsePromise = webClient.GetResponse();
            responsePromise.OnThen += async response =>
            {
                string body;
                try
                {
                    body = await response.ReadAsStringAsync();
                }
                catch (Exception e)
                {
                    Logs.Warning("MaintenanceMessageRequest: reading " + Uri + " failed: " + e.Message, Constants.LOGGING_CHANNEL);
                    promise.Fail(MaintenaceStatus.ReadFailure);
                    return;
                }
                finally
                {
                    response.Dispose();
                }

                ReadMessage(body, promise);
            };
            responsePromise.OnOtherwise += _ => promise.Fail(MaintenaceStatus.NoMaintenace);

            return promise;
        }

        private void ReadMessage(string body, Promise<string, MaintenaceStatus> promise)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                promise.Fail(MaintenaceStatus.NoMaintenace);
                return;
            }

            Dictionary<string, string> messages;
            try
            {
                messages = JsonSerializer.Deserialize<Dictionary<string, string>>(body) ?? throw new JsonException("The document is null.");
            }
            catch (JsonException e)
            {
                Logs.Warning("MaintenanceMessageRequest: " + Uri + " is not a message list: " + e.Message, Constants.LOGGING_CHANNEL);
                promise.Fail(MaintenaceStatus.ReadFailure);
                return;
            }

            string message;
            // A null LanguageCode can only use the default message.
            if ((LanguageCode == null || !messages.TryGetValue(LanguageCode, out message)) &&
                !messages.TryGetValue(DEFAULT_LANGUAGE_KEY, out message))
            {
                promise.Fail(MaintenaceStatus.NoDefault);
                return;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                promise.Fail(MaintenaceStatus.EmptyMessage);
                return;
            }

            promise.Fulfill(message);
        }
    }
}

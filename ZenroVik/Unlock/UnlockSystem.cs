/*
 * Tracks whether the app is unlocked on this device and persists that state through read and write
 * streams supplied by the caller. An unlock is stored as UNLOCKCODE followed by the device id, so
 * saved data counts only when both parts match. SetDelegate must be called before Load, Store or a
 * successful Unlock, since they call the stream delegates.
 */
using System;
using System.IO;
using System.Text;
using ZenroVik.Network;
using Cyrodor.UI.Core;
using Stingray.Utils.API;
using ZenroVik.Network.Request;

namespace ZenroVik.Unlock
{
	/// <summary>
	/// Unlock system.
	/// </summary>
	public class UnlockSystem : ViewModel
	{
		/// <summary>
		/// Sku code for this app.
		/// </summary>
		/// <value>The SKU.</value>
		internal const string UNLOCKCODE = "A0";

		/// <summary>
		/// Gets the factory.
		/// </summary>
		/// <value>The factory.</value>
		private readonly RequestFactory requestFactory;

		/// <summary>
		/// Holds the device id given to the constructor; it is the suffix expected after UNLOCKCODE
		/// in saved data.
		/// </summary>
		private readonly string signature;

		/// <summary>
		/// Gets a value indicating whether this instance is unlocked.
		/// </summary>
		/// <value><c>true</c> if this instance is unlocked; otherwise, <c>false</c>.</value>
		private bool isUnlocked;
		public bool IsUnlocked
		{
			get { return isUnlocked; }
			internal set
			{
				// PropertyChanged is raised only on a real change, so assigning the same value
				// again stays silent.
				if(this.isUnlocked != value)
				{
					this.isUnlocked = value;
					NotifyPropertyChanged("IsUnlocked");
				}
			}
		}
			
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public UnlockSystem(string deviceId, RequestFactory factory)
		{
			this.signature = deviceId;
			this.requestFactory = factory;
		}

		/// <summary>
		/// Load saved data from preference.
		/// </summary>
		public void Load()
		{
		    bool isUnlockUser = false;
            // A null stream means nothing is saved, which leaves the app locked.
            Stream readStream = GetReadStream();
		    if (readStream != null)
		    {
                using (StreamReader reader = new StreamReader(readStream, Encoding.UTF8))
                {
                    string savedUnlockCode = reader.ReadToEnd();
                    // Data shorter than UNLOCKCODE, including an empty file, stays locked.
                    // Example: with device id "abc", saved text UNLOCKCODE + "abc" unlocks, while
                    // UNLOCKCODE + "xyz" does not.
                    if (savedUnlockCode.Length >= UNLOCKCODE.Length)
                    {
                        string predefinedUnlockCode = savedUnlockCode.Substring(0, UNLOCKCODE.Length);
                        string deviceSignature = savedUnlockCode.Substring(UNLOCKCODE.Length);
                        if (signature.Equals(deviceSignature) && UNLOCKCODE.Equals(predefinedUnlockCode))
                        {
                            isUnlockUser = true;
                        }
                    }
                }
            }

			IsUnlocked = isUnlockUser;
		}

        public void SetDelegate(Func<Stream> readStream, Func<Stream> writeStream)
        {
            GetReadStream = readStream;
            GetWriteStream = writeStream;
        }

		/// <summary>
		/// Save the unlock.
		/// </summary>
		public void Store()
		{
            Stream writeStream = GetWriteStream();
		    if (writeStream != null)
		    {
                // Disposing the writer also disposes the stream returned by the delegate.
                using (StreamWriter writer = new StreamWriter(writeStream, Encoding.UTF8))
                {
                    if (IsUnlocked)
                    {
                        writer.Write(UNLOCKCODE + signature);
                    }
                    else
                    {
                        writer.Write("");
                    }
                    writer.Flush();
                }    
            }
		}

		/// <summary>
		/// Unlock with the specified promo code.
		/// </summary>
		/// <param name="code">The promo code.</param>
		public Promise<StingrayVoid, ValidationError> Unlock(string code)
		{
			var responsePromise = new Promise<StingrayVoid, ValidationError> ();
			// An app that is already unlocked is fulfilled at once, without contacting the server.
			if (!this.IsUnlocked)
			{
				var promise = this.requestFactory.Create<ValidatePromoCodeRequest>().SendRequest(code, requestFactory.Sku);
				promise.OnThen += (StingrayVoid @void) => 
					{
						// The state is set before Store so that the saved record contains the
						// unlock code.
						this.IsUnlocked = true;
						this.Store();
						responsePromise.Fulfill(null);
					};
				// Validation errors from the server reach the caller unchanged, and the app stays
				// locked.
				promise.OnOtherwise += responsePromise.Fail;
			}
			else
			{
				responsePromise.Fulfill(null);
			}
			return responsePromise;
		}

        private Func<Stream> GetReadStream { get; set; }

        private Func<Stream> GetWriteStream { get; set; } 
	}
}

/*
 * Keeps an estimate of the server's clock. The server time is fetched at most once per refresh
 * period, and in between the device time elapsed since the last fetch is added to it. Callers
 * arriving while a fetch is pending share that fetch's promise.
 */
using System;
using Stingray.Utils.API;
using ZenroVik.Network.Request;

namespace ZenroVik.Network
{
	/// <summary>
	/// Server info. 
	/// </summary>
	public class ServerInfo
	{
		#region Constants

		/// <summary>
		/// Refresh time.
		/// </summary>
		internal const double REFRESH_TIME_IN_MIN = 15.0;

		#endregion



		private readonly ISystemTimeProvider timeProvider;

		/// <summary>
		/// Last update time on device's own time.
		/// </summary>
		private DateTime deviceTimeAtLastServerTime;

		/// <summary>
		/// The last updated time from server.
		/// </summary>
		private DateTime lastServerTime;

		private Promise<DateTime, StingrayVoid> resultPromise;

		public ServerInfo()
		{
			this.timeProvider = ObjectFactory.CreateAbstract<ISystemTimeProvider>();
			// MinValue makes the first call count as expired, so the first lookup always goes to
			// the server.
			this.deviceTimeAtLastServerTime = DateTime.MinValue;
		}

		public virtual Promise<DateTime, StingrayVoid> GetServerTime ()
		{
			// While a fetch is in flight its promise is returned, so no second request is started.
			if (resultPromise != null)
				return resultPromise;
			
			var returnPromise = new Promise<DateTime, StingrayVoid>();
			if (this.IsServerTimeExpired())
			{
				resultPromise = returnPromise;
				var promise = this.RequestFactory.Create<ServerInfoRequest>().SendRequest ();
				promise.OnThen += (DateTime time) => 
				{
					this.lastServerTime = time;
					this.deviceTimeAtLastServerTime = this.timeProvider.Now();
					resultPromise.Fulfill(time);
				};
				promise.OnOtherwise += (StingrayVoid arg) => 
				{
					resultPromise.Fail(null);
				};
				promise.OnAlways += () => 
				{
					resultPromise = null;
				};
			}
			else
			{
				// Example: server time 12:00 received when the device read 08:00 gives 12:05 at
				// device time 08:05.
				returnPromise.Fulfill(lastServerTime + (this.timeProvider.Now() - this.deviceTimeAtLastServerTime));
			}
			return returnPromise;
		}

		/// <summary>
		/// Gets or sets the request factory.
		/// </summary>
		/// <value>The request factory.</value>
		internal RequestFactory RequestFactory { private get; set; }

		/// <summary>
		/// Determines whether this instance is server time expired.
		/// </summary>
		/// <returns><c>true</c> if this instance is server time expired; otherwise, <c>false</c>.</returns>
		private bool IsServerTimeExpired()
		{
			TimeSpan elapsedTime = this.timeProvider.Now() - this.deviceTimeAtLastServerTime;
			// A negative elapsed time, as after the device clock was set back, also forces a
			// refresh, and at exactly 15 minutes the value counts as expired.
			return elapsedTime.TotalMinutes < 0 || REFRESH_TIME_IN_MIN <= elapsedTime.TotalMinutes;
		}
	}
}

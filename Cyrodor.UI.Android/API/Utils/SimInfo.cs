using System;

using Cyrodor.UI.Core.Utils;

using Android.App;
using Android.Content;
using Android.Telephony;
using Android.Net;
using Android.Net.Wifi;

namespace Cyrodor.UI.Android.API.Utils
{
	/// <summary>
	/// Sim info.
	/// </summary>
	public class SimInfo : ISimInfo
	{
		private readonly Context context;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimInfo"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public SimInfo(Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// Gets the sim carrier.
		/// </summary>
		/// <value>The sim carrier.</value>
		public string SimCarrier
		{
			get
			{
				// Empty or absent operator names are normalised to null, so callers test only for
				// null.
				string result = ((TelephonyManager) context.GetSystemService(Context.TelephonyService)).SimOperatorName;

				if (String.IsNullOrEmpty(result))
				{
					return null;
				}

				// Line breaks matching Environment.NewLine are removed, so the name fits on one
				// line.
				return result.Replace(Environment.NewLine, "");
			}
		}
	}
}

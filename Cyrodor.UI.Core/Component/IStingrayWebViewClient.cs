using System;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayWebViewClient
	{
		#region Properties

		/// <summary>
		///   <para>Callback for when the page has completed loading.</para>
		/// </summary>
		Func<string, bool> OnCompleted { get; set; }

		/// <summary>
		///   <para>Callback for when the page has started loading.</para>
		/// </summary>
		Action<bool> OnPageLoading { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Drops the callbacks held by the client.
		/// </summary>
		void Release();

		#endregion
	}
}

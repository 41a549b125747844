/*
 * Base for platform popup dialogs. A platform subclass supplies dismissal of the last dialog, the
 * full six-argument ShowDialog, the input dialog and the loader dialog bound to a promise. This
 * class only forwards the shorter overloads, holds no state and adds no checks, so every argument
 * value reaches the platform code unchanged. The overloads are told apart by parameter order as
 * well as count, so a caller who passes strings in the wrong position can silently pick another
 * one.
 */
using System;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.PopupDialog
{
	/// <summary>
	/// Every ShowDialog overload comes down to the one with all arguments, a missing title,
	/// positive button or callback being null; a platform implements that one and the others
	/// abstract members.
	/// </summary>
	public abstract class PopupDialogBase : IPopupDialog
	{
		#region Methods

		public abstract void DismissLastDialog();

		/// <summary>
		/// An about dialog is only a titled dialog with a dismiss button; nothing here sets it
		/// apart from ShowDialog.
		/// </summary>
		public void ShowAboutPopupDialog(string title, string message, string dismissButtonName)
		{
			ShowDialog(title, message, dismissButtonName);
		}

		/// <summary>
		/// With two strings the first is the message; with three (below) the first is the title.
		/// </summary>
		public void ShowDialog(string message, string dismissButtonName)
		{
			ShowDialog(null, message, null, null, dismissButtonName, null);
		}

		public void ShowDialog(string message, string dismissButtonName, Action dismissCallback)
		{
			ShowDialog(null, message, null, null, dismissButtonName, dismissCallback);
		}

		public void ShowDialog(string title, string message, string dismissButtonName)
		{
			ShowDialog(title, message, null, null, dismissButtonName, null);
		}

		/// <summary>
		/// Same parameter types as the overload at 321, but in another order: here the Action comes
		/// last, after the dismiss name.
		/// </summary>
		public void ShowDialog(string title, string message, string dismissButtonName, Action dismissCallback)
		{
			ShowDialog(title, message, null, null, dismissButtonName, dismissCallback);
		}

		/// <summary>
		/// A positive button with no title; the Action follows the positive name, which is how this
		/// is told apart from the titled overload at 316.
		/// </summary>
		public void ShowDialog(string message, string positiveButtonName, Action positiveCallback, string dismissButtonName)
		{
			ShowDialog(null, message, positiveButtonName, positiveCallback, dismissButtonName, null);
		}

		public void ShowDialog(string title, string message, string positiveButtonName, Action positiveCallback, string dismissButtonName)
		{
			ShowDialog(title, message, positiveButtonName, positiveCallback, dismissButtonName, null);
		}

		/// <summary>
		/// Differs from the overload at 326 by taking a dismiss callback instead of a title.
		/// </summary>
		public void ShowDialog(string message, string positiveButtonName, Action positiveCallback, string dismissButtonName, Action dismissCallback)
		{
			ShowDialog(null, message, positiveButtonName, positiveCallback, dismissButtonName, dismissCallback);
		}

		/// <summary>
		/// The only ShowDialog a platform implements; title, positive button and either callback
		/// can arrive null.
		/// </summary>
		public abstract void ShowDialog(string title, string message, string positiveButtonName, Action positiveCallback, string dismissButtonName, Action dismissCallback);

		public abstract void ShowInputDialog(string title, string defaultInputValue, int maxInputLength, string doneLabel, string cancelLabel, Action<string> acceptChangeCallback);

		public abstract void ShowLoaderDialog(Promise<StingrayVoid, StingrayVoid> loadingPromise);

		#endregion
	}
}

/*
 * Shows dialogs. ShowDialog overloads combine an optional title, a message, a dismiss button with
 * an optional callback, and an optional positive button with its callback. Further methods show an
 * about dialog, a text input limited to a maximum length, and a loader tied to a promise, and
 * DismissLastDialog closes the last dialog.
 */
using System;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.PopupDialog
{
	public interface IPopupDialog
	{
		#region Methods

		void DismissLastDialog();

		void ShowAboutPopupDialog(string title, string message, string dismissButtonName);

		void ShowDialog(string message, string dismissButtonName);

		void ShowDialog(string message, string dismissButtonName, Action dismissCallback);

		void ShowDialog(string title, string message, string dismissButtonName);

		void ShowDialog(string title, string message, string dismissButtonName, Action dismissCallback);

		void ShowDialog(string message, string positiveButtonName, Action positiveCallback, string dismissButtonName);

		void ShowDialog(string title, string message, string positiveButtonName, Action positiveCallback, string dismissButtonName);

		void ShowDialog(string message, string positiveButtonName, Action positiveCallback, string dismissButtonName, Action dismissCallback);

		void ShowDialog(string title, string message, string positiveButtonName, Action positiveCallback, string dismissButtonName, Action dismissCallback);

		void ShowInputDialog(string title, string defaultInputValue, int maxInputLength, string doneLabel, string cancelLabel, Action<string> acceptChangeCallback);

		void ShowLoaderDialog(Promise<StingrayVoid, StingrayVoid> loadingPromise);

		#endregion
	}
}

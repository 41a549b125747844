/*
 * Plain holder for the arguments of one ShowDialog call, kept until an activity exists to build
 * the dialog on.
 */
using System;

namespace Cyrodor.UI.Android.API.PopupDialog
{
    internal class DialogData
    {
        public string DismissButtonName { get; set; }
        public Action DismissCallback { get; set; }
        public string Message { get; set; }
        public string PositiveButtonName { get; set; }
        public Action PositiveCallback { get; set; }
        public string Title { get; set; }
    }
}

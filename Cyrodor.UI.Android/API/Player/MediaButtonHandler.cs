/*
 * Turns a media-button intent into one of the player's action broadcasts and sends it to a given
 * component. MediaSessionCallback and RemoteControlBroadcastReceiver both route their media-button
 * input through it, each passing its own ServiceType as the destination. The result tells the
 * caller whether the key was recognised and forwarded.
 */
using System;

using Android.Content;
using Android.Views;

namespace Cyrodor.UI.Android.API.Player
{
    /// <summary>
    /// OnMediaButtonEvent executed for media button events
    /// </summary>
    public static class MediaButtonHandler
    {
        /// <summary>
        /// Called when a media button event comes from media button receiver
        /// </summary>
        /// <returns><c>true</c>, if media button event was handled, <c>false</c> otherwise.</returns>
        /// <param name="intent">Intent.</param>
        /// <param name="context">Context.</param>
        /// <param name="destClass">Destination class.</param>
        public static bool OnMediaButtonEvent(Intent intent, Context context, Type destClass)
        {
            // Any other action is left to the caller, which gets false and can treat the intent as
            // unhandled.
            if (intent.Action != Intent.ActionMediaButton)
            {
                return false;
            }

            var keyEvent = (KeyEvent)intent.GetParcelableExtra("android.intent.extra.KEY_EVENT");

            // Only the key-down half of a press is forwarded, so one physical press (down then up)
            // yields a single action.
            if (keyEvent.Action != KeyEventActions.Down)
            {
                return false;
            }

            string actionString;

            switch (keyEvent.KeyCode)
            {
                // The headset hook has its own toggle-or-skip action instead of the plain toggle
                // used for the play/pause key.
                case Keycode.Headsethook:
                    actionString = PlayerConstants.ACTION_TOGGLE_PLAYBACK_OR_SKIP;
                    break;
                case Keycode.MediaPlayPause:
                    actionString = PlayerConstants.ACTION_TOGGLE_PLAYBACK;
                    break;
                case Keycode.MediaPlay:
                    actionString = PlayerConstants.ACTION_PLAY;
                    break;
                case Keycode.MediaPause:
                    actionString = PlayerConstants.ACTION_PAUSE;
                    break;
                case Keycode.MediaStop:
                    actionString = PlayerConstants.ACTION_STOP_WIDGET;
                    break;
                case Keycode.MediaNext:
                    actionString = PlayerConstants.ACTION_NEXT;
                    break;
                case Keycode.MediaPrevious:
                    actionString = PlayerConstants.ACTION_PREVIOUS;
                    break;
                // Keys outside this table are not forwarded.
                default:
                    return false;
            }

            var startIntent = new Intent(actionString);
            // SetClass makes the broadcast explicit, addressed to the destClass component.
            startIntent.SetClass(context, destClass);
            context.SendBroadcast(startIntent);
            return true;
        }
    }
}

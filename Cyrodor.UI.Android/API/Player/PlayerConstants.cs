/*
 * Action strings for the player: playback commands (play, pause, toggle, toggle or skip, next,
 * previous), stop requests told apart by widget or notification origin, closing the notification
 * by tap or indirectly, and an ignore action, all sharing the cyrodor.action. prefix.
 */
namespace Cyrodor.UI.Android.API.Player
{
    public static class PlayerConstants
    {
        public const string ACTION_IGNORE = "cyrodor.action.IGNORE";

        public const string ACTION_STOP_WIDGET = "cyrodor.action.STOP.widget";

        public const string ACTION_STOP_NOTIFICATION = "cyrodor.action.STOP.notification";

        public const string ACTION_TAP_CLOSE_NOTIFICATION = "cyrodor.action.TAPCLOSENOTIFICATION";

        public const string ACTION_INDIRECT_CLOSE_NOTIFICATION = "cyrodor.action.INDIRECTCLOSENOTIFICATION";

        public const string ACTION_PLAY = "cyrodor.action.PLAY";

        public const string ACTION_PAUSE = "cyrodor.action.PAUSE";

        public const string ACTION_TOGGLE_PLAYBACK = "cyrodor.action.TOGGLEPLAYBACK";

        public const string ACTION_TOGGLE_PLAYBACK_OR_SKIP = "cyrodor.action.TOGGLEPLAYBACKORSKIP";

        public const string ACTION_NEXT = "cyrodor.action.NEXT";

        public const string ACTION_PREVIOUS = "cyrodor.action.PREVIOUS";
    }
}

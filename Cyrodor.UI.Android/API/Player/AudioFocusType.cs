/*
 * Audio focus states: three kinds of loss and a gain.
 */
namespace Cyrodor.UI.Android.API.Player
{
    public enum AudioFocusType
    {
        Lost,
        LostTransient,
        LostTransientDuck,
        Gain
    }
}

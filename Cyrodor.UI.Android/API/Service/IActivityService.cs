/*
 * Supplies the FragmentActivity used elsewhere to inflate and create views.
 */
using Android.Support.V4.App;

namespace Cyrodor.UI.Android.API.Service
{
    public interface IActivityService
    {
        FragmentActivity Activity { get; }
    }
}

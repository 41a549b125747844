using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Cyrodor.FileSystem.Android.Implementation;
using Cyrodor.Threading.Core;
using ZenroVik.Android.Implementations;
using ZenroVik.Deployment;
using ZenroVik.Model;

namespace ZenroVik.Android.Views
{
    /// <summary>
    /// A square song card of the main menu carousel: the song's icon, and a lock over it while
    /// the song's package is locked. A click on an unlocked song plays it; on a locked one it
    /// offers the upgrade.
    /// </summary>
    public class SongItemView : CarouselItemView
    {
        private readonly FileInfoAndroid icon;
        private readonly int size;
        private readonly Package package;
        private readonly IWorkerThreadQueue workerQueue;
        private readonly MainMenuModel model;

        private ImageView iconView;
        private ImageView lockView;

        public SongItemView(Context context, FileInfoAndroid icon, int size, Package package, IWorkerThreadQueue workerQueue, MainMenuModel model) : base(context)
        {
            this.icon = icon;
            this.size = size;
            this.package = package;
            this.workerQueue = workerQueue;
            this.model = model;
        }

        /// <summary>
        /// Builds the card and starts loading the icon on the worker queue; the icon appears once
        /// it is loaded.
        /// </summary>
        public void Initialize()
        {
            ContentDescription = package.PackageTitle;

            iconView = new ImageView(Context);
            AddView(iconView, new FrameLayout.LayoutParams(size, size));

            // The lock darkens the whole card.
            lockView = new ImageView(Context)
            {
                ContentDescription = "Locked"
            };
            lockView.SetBackgroundColor(new Color(0, 0, 0, 128));
            AddView(lockView, new FrameLayout.LayoutParams(size, size));
            UpdateLock();

            var application = (ZenroVikApplication)((MainActivity)Context).Application;
            workerQueue.Post(() =>
            {
                // The icon is decoded into a view of its own off the UI thread; only handing the
                // image over to the shown view happens on the UI thread.
                var loadedIcon = new ImageView(Context);
                ResourcesUtils.LoadSongIcon(Context, loadedIcon, icon, application.FileSystem);
                application.Threads.Ui.Post(() => iconView.SetImageDrawable(loadedIcon.Drawable));
            });
        }

        /// <summary>
        /// The lock follows the package, which an upgrade bought meanwhile may have unlocked.
        /// </summary>
        public void OnResume()
        {
            UpdateLock();
        }

        /// <summary>
        /// Plays the song, or offers the upgrade when it is locked, once the carousel has
        /// stopped.
        /// </summary>
        public override void OnAnimDone()
        {
            base.OnAnimDone();
            if (package.IsUnlocked)
            {
                model.PlaySong(package.Key);
            }
            else
            {
                ((MainActivity)Context).BuyUpgrade();
            }
        }

        private void UpdateLock()
        {
            lockView.Visibility = package.IsUnlocked ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}

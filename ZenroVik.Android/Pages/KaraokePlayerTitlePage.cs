/*
 * Shows a song's title card over its background image, fades it in, holds it, fades it out and
 * then asks the view model to start the player. OnCreateView inflates the layout, looks up the
 * song package by the view model's key, fills the text fields and registers a layout listener.
 * Once the frame has been measured, OnGlobalLayout removes that listener, starts both fade
 * animators and shrinks the frame if it is taller than 70% of the screen. The activity's
 * background event pauses and resumes the animators. When the fade-out ends, StartPlayerActivity
 * cancels them and passes the stored key to the view model.
 */
using System;
using System.Globalization;
using Android.Animation;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using ZenroVik.Android.Implementations;
using ZenroVik.Model;
using Cyrodor.FileSystem.Android.Implementation;
using Cyrodor.UI.Android.API.Service;
using Stingray.Utils.API;
using ZenroVik.Android.Views;
using ZenroVik.Deployment;

namespace ZenroVik.Android.Pages
{
    public class KaraokePlayerTitlePage : KaraokePage, IKaraokePlayerTitlePage
    {
		#region Constants

		/// <summary>
		/// Milliseconds. Both animators start together, so fade-in runs from 100 to 1100 ms and
		/// fade-out runs from 4000 to 5000 ms, leaving the card fully visible for about 2.9 s.
		/// </summary>
		private const int ANIMATION_DURATION = 1000;
		private const int FADEOUT_DELAY = 4000;
		private const float LOGO_HEIGHT_PERCENT = 30/100f;	// Logo should be 30% of page height

        #endregion

		#region Member Variables

		private ValueAnimator animFadeIn;
		private ValueAnimator animFadeOut;
		private ZenroVikApplication application;
		private ImageView backgroundView;
		/// <summary>
		/// Song package key read in OnCreateView and passed to StartPlayer after the fade-out.
		/// </summary>
		private string currentKey;

		private GlobalLayoutListener globalLayoutListener;
		private MainActivity mainActivity;
		private LinearLayout mainView;
		private SimplePackageManager simplePackageManager;
		/// <summary>
		/// Screen height in pixels, used both to size the logo and to cap the frame height.
		/// </summary>
		private int screenHeight;

		#endregion

		#region Methods

		public override void Destroy()
        {
			DestroyFadeAnim();
            // Drops the image view's reference to the loaded background drawable before the view
            // itself is released.
            backgroundView.SetImageDrawable(null);
            backgroundView = null;

			mainActivity.BackgroundEventHandler -= BackgroundEventHandler;
            mainView = null;
            base.Destroy();
        }

		/// <summary>
		/// Invoked when the main view layout is ready (i.e. OnLayout method finished computing dimensions)
		/// </summary>
		public void OnGlobalLayout()
		{
			// A global layout callback fires on every layout pass, so it is removed first to make
			// the animations start only once.
			mainView.ViewTreeObserver.RemoveOnGlobalLayoutListener(globalLayoutListener);

			// Start fade in/out anims
			RunAlphaAnimation(mainView);

			// Make sure that the view's dimensions are under a certain percentage of the screen's size, and scale down if needed
			var maximumHeight = screenHeight * 70/100f;
			if(mainView.Height > maximumHeight)
			{
				// For example, with a 1920 px screen the cap is 1344 px; a 1600 px frame gets
				// scale 0.84 on both axes.
				var scale = maximumHeight / mainView.Height;
				mainView.ScaleX = scale;
				mainView.ScaleY = scale;
			}
		}

		protected override void OnCreateView()
		{
			var activity = ActivityService.Service.Activity as FragmentActivity;

			screenHeight = activity.Resources.DisplayMetrics.HeightPixels;

			var parentView = (ViewGroup)NativeObject;
			activity.LayoutInflater.Inflate(Resource.Layout.ks_player_title_page, parentView, true);
			mainActivity = (MainActivity) activity;
			mainActivity.BackgroundEventHandler += BackgroundEventHandler;
			parentView.Clickable = false;
			application = (ZenroVikApplication) activity.Application;

			// The key is stored so that StartPlayerActivity can hand the same key to the view
			// model later.
			currentKey = GetViewModel().SongPackageKey;
            simplePackageManager = application.SimplePackageManager;
            var package = simplePackageManager.PackageManager.GetPackageFromKey(currentKey);

			// Init background
			backgroundView = parentView.FindViewById<ImageView>(Resource.Id.background);
			ResourcesUtils.LoadSongBackground(backgroundView, (FileInfoAndroid)package.Background, application.FileSystem);

			// Init logo view size
			var logo = parentView.FindViewById<ImageView>(Resource.Id.icon);
			// Logo height is a fixed share of the screen, for example 576 px on a 1920 px screen,
			// with its width following the image and its position at the bottom right.
			var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
				(int)(screenHeight * LOGO_HEIGHT_PERCENT)) {Gravity = GravityFlags.Right | GravityFlags.Bottom};
			logo.LayoutParameters = layoutParams;

			// Init frame
			string year = package.Year > 0 ? package.Year.ToString(CultureInfo.InvariantCulture) : string.Empty;
			mainView = parentView.FindViewById<LinearLayout>(Resource.Id.ks_frame);
			InitFrame(package.PackageTitle, package.ArtistName, year, package.DurationSeconds.ToString(CultureInfo.InvariantCulture), package.SongKey);

			// Prepare animations
			globalLayoutListener = new GlobalLayoutListener {OnLayout = OnGlobalLayout};
			// Dimensions are not known yet here, so animation and scaling wait for OnGlobalLayout.
			mainView.ViewTreeObserver.AddOnGlobalLayoutListener(globalLayoutListener);
		}

		private KaraokePlayerTitleModel GetViewModel()
        {
            return (KaraokePlayerTitleModel)ViewModel;
        }

		/// <summary>
		/// Initializes the views contained in the frame layout
		/// </summary>
		private void InitFrame(string songTitle, string artistName, string year, string duration, string key)
		{
			// Starts invisible so nothing shows before the fade-in's first update.
			mainView.Alpha = 0;
			var durationText = StringUtils.FormatSecondsToTimeFormat(duration);
			// Each field falls back to "-" when its value is null or empty. A year of zero or less
			// arrives here as empty.
			mainView.FindViewById<KaraokeTitlePageTextView>(Resource.Id.title).SetText(!string.IsNullOrEmpty(songTitle) ? songTitle.ToUpperInvariant() : "-", TextView.BufferType.Normal);
			mainView.FindViewById<KaraokeTitlePageTextView>(Resource.Id.artist).SetText(!string.IsNullOrEmpty(artistName) ? artistName.ToUpperInvariant() : "-", TextView.BufferType.Normal);
			mainView.FindViewById<KaraokeTitlePageTextView>(Resource.Id.year).SetText(!string.IsNullOrEmpty(year) ? year : "-", TextView.BufferType.Normal);
			mainView.FindViewById<KaraokeTitlePageTextView>(Resource.Id.duration).SetText(!string.IsNullOrEmpty(durationText) ? durationText : "-", TextView.BufferType.Normal);
			mainView.FindViewById<KaraokeTitlePageTextView>(Resource.Id.key).SetText(!string.IsNullOrEmpty(key) ? key : "-", TextView.BufferType.Normal);
		}

		private void RunAlphaAnimation(View targetView)
		{
			animFadeIn = ValueAnimator.OfFloat(0, 1);
			animFadeIn.SetDuration(ANIMATION_DURATION);
			animFadeIn.StartDelay = 100;
			animFadeIn.Update += (sender, args) =>
			{
                // Both animators write the same view's alpha; their time windows do not overlap,
                // so they do not fight.
                targetView.Alpha = (float)args.Animation.AnimatedValue;
			};
			animFadeIn.Start();

            animFadeOut = ValueAnimator.OfFloat(1, 0);
            animFadeOut.SetDuration(ANIMATION_DURATION);
			animFadeOut.StartDelay = FADEOUT_DELAY;
            animFadeOut.Update += (sender, args) =>
            {
                targetView.Alpha = (float)args.Animation.AnimatedValue;
            };
			// The end of the fade-out is what moves the page on to the player.
			animFadeOut.AddListener(new AnimListener {AnimationEndAction = StartPlayerActivity});
            animFadeOut.Start();
		}

		private void BackgroundEventHandler(object sender, BackgroundEventArgs backgroundEventArgs)
		{
			// Both animators exist only between the first layout pass and their cancellation, so
			// background events outside that window are ignored.
			if (animFadeIn != null && animFadeOut != null)
			{
				if (backgroundEventArgs.IsInBackground)
				{
					// Pausing keeps the hold time from running out while the app is not visible.
					animFadeIn.Pause();
					animFadeOut.Pause();
				}
				else
				{
					animFadeIn.Resume();
					animFadeOut.Resume();
				}
			}
		}

		private void DestroyFadeAnim()
		{
			if (animFadeIn != null && animFadeOut != null)
			{
				animFadeIn.Cancel();
				animFadeIn = null;
				animFadeOut.Cancel();
				animFadeOut = null;
			}
		}

		/// <summary>
		/// Starts the player activity (invoked when the fadeout anim has ended)
		/// </summary>
		private void StartPlayerActivity()
		{
			// Clearing the fields first makes later background events and Destroy skip the already
			// finished animators.
			DestroyFadeAnim();
			GetViewModel().StartPlayer(currentKey);
		}

        #endregion
	}
}

/*
 * Splash page that inflates its layout and, when a view model is present, runs a 1.5 s value
 * animator used purely as a timer. When the timer ends, it is cleared and the SplashModel's
 * OnComplete is called. The activity's background event pauses and resumes the timer so the splash
 * does not finish while hidden, and Destroy cancels it and unsubscribes.
 */
using Android.Animation;
using Android.Support.V4.App;
using Android.Views;
using ZenroVik.Model;
using Cyrodor.UI.Android.API.Service;

namespace ZenroVik.Android.Pages
{
    public class SplashScreenPage : KaraokePage, ISplashPage
    {
		#region Member Variables

		private MainActivity mainActivity;

		private ValueAnimator initAnim;

		#endregion

		#region Methods

		public override void Destroy()
		{
			DestroyInitAnim();
			mainActivity.BackgroundEventHandler -= BackgroundEventHandler;
			base.Destroy();
		}

		private void BackgroundEventHandler(object sender, BackgroundEventArgs backgroundEventArgs)
		{
			if (initAnim != null)
			{
				if (backgroundEventArgs.IsInBackground)
				{
					initAnim.Pause();
				}
				else
				{
					initAnim.Resume();
				}
			}
		}

		protected override void OnCreateView()
        {
            var activity = ActivityService.Service.Activity as FragmentActivity;
			mainActivity = (MainActivity) activity;
			mainActivity.BackgroundEventHandler += BackgroundEventHandler;

            var parentView = (ViewGroup)NativeObject;
            activity.LayoutInflater.Inflate(Resource.Layout.ks_splash_screen, parentView, true);

            // Without a view model no timer starts, so this page never calls OnComplete.
            if (ViewModel != null)
            {
                initAnim = ValueAnimator.OfFloat(0, 1);
                initAnim.SetDuration(1500);
                // The animator's values are unused; only its end event matters.
                initAnim.AddListener(new AnimListener { AnimationEndAction = OnInitAnimCompleted });
                initAnim.Start();
            }
        }

		private void DestroyInitAnim()
		{
			if (initAnim != null)
			{
				initAnim.Cancel();
				initAnim = null;
			}
		}

		private void OnInitAnimCompleted()
		{
			// Cleared before completing so that Destroy and background events do nothing to a
			// finished animator.
			DestroyInitAnim();
			((SplashModel)ViewModel).OnComplete();
		}

		#endregion
	}
}

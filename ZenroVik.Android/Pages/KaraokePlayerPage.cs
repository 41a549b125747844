/*
 * Runs the Android karaoke page that plays one song package. It deserializes the package's lyric
 * markup into a KmlPlayer, plays the voice-mix audio through a MediaPlayer, and draws lyric
 * frames, the cue bar, breaks and credits. OnCreateView builds the views and starts a fade-in, and
 * when the fade ends, OnInitAnimCompleted creates the timers and sets IsPlaying, which starts the
 * audio. The seek bar's millisecond progress is the shared clock: a 25 ms timer moves it forward,
 * and every progress change seeks and renders the lyrics. Touches show the controls, and a 4000 ms
 * touch timer hides them again through tweens.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Kml;
using Kml.Player;
using Kml.Renderer;
using Kml.Serialization;
using Cyrodor.FileSystem.Android.Implementation;
using Cyrodor.Threading.Android;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using ZenroVik.Android.Implementations;
using ZenroVik.Android.Views;
using ZenroVik.Deployment;
using ZenroVik.LogPlay;
using ZenroVik.Model;
using ZenroVik.Network.DataSources;
using TweenEngine;
using Activity = Android.Support.V4.App.FragmentActivity;

namespace ZenroVik.Android.Pages
{	
	public class KaraokePlayerPage : KaraokePage, IKaraokePlayerPage
	{
		/// <summary>
		/// Used for both the solo and the duet line count in the player config, so both layouts
		/// show this many lines.
		/// </summary>
		private const int NUMBER_OF_LINES_PER_PLAYER = 4;
		/// <summary>
		/// Tick of the playback timer; when the audio is not driving the seek bar, each tick moves
		/// the progress forward by this many milliseconds.
		/// </summary>
		private const int TIMER_TASK_INTERVAL_MILLI = 25;
		/// <summary>
		/// Time without touch, while playing, before the controls are hidden; the touch timer is
		/// stopped after one hide, so it acts as a one-shot.
		/// </summary>
		private const int TIMER_TOUCH_TRACKER_INTERVAL_MILLI = 4000;

		private ZenroVikApplication application;
		private MediaPlayer audioPlayer;
		private KaraokeBreakView breakView;
		private ImageButton btnBack;
		private Tween btnBackAlphaTween;
		private KaraokePlayerAnimatable btnBackAnimator;
		private Tween btnBackYTranslateTween;
		private LinearLayout controlsLayout;
		private Tween controlsLayoutAlphaTween;
		private KaraokePlayerAnimatable controlsLayoutAnimator;
		private KaraokeCreditsTextView creditsTextView;
		private KaraokeCueBarView cueBarView;
		/// <summary>
		/// Set only at the end of OnInitAnimCompleted; until then DispatchTouchEvent leaves touches
		/// alone.
		/// </summary>
		private bool initComplete;
		/// <summary>
		/// Set once in OnCloseAction. It prevents a second stop and release of the audio player,
		/// and it turns UpdateSeekBar into a no-op once the player is gone.
		/// </summary>
		private bool instanceHasBeenDisposed;
		/// <summary>
		/// Tested by ShowControls and HideControls, so repeated calls in the same direction do not
		/// restart the tweens.
		/// </summary>
		private bool isControlsHidden;
		/// <summary>
		/// Backing field for IsPlaying; write through the property so that the audio, timers, log
		/// and controls follow the change.
		/// </summary>
		private bool isPlaying;
		private KmlPlayer kmlPlayer;
		private ILogPlaySystem logPlaySystem;
		private MainActivity mainActivity;
		private ImageButton playButton;
		private KaraokePlayerAnimatable playButtonAnimator;
		private Tween playButtonYTranslateTween;
		private ImageButton restartButton;
		private KaraokePlayerAnimatable restartButtonAnimator;
		private Tween restartButtonYTranslateTween;
		private SeekBar seekBar;
		/// <summary>
		/// Looked up by the same id as seekBar; this reference is only used to animate the bar's
		/// position.
		/// </summary>
		private SeekBar seekBarControl;
		private KaraokePlayerAnimatable seekBarControlAnimator;
		private Tween seekBarControlYTranslateTween;
		private KaraokeSingerView singerView;
		private string songId;
		private TextView timer;
		private KaraokePlayerAnimatable timerAnimator;
		private ITimer timerTask;
		private ITimer timerTouchEvent;
		private Tween timerYTranslateTween;
		private TextView totalTime;
		private KaraokePlayerAnimatable totalTimeAnimator;
		private Tween totalTimeYTranslateTween;
		private OnTouchListener touchListener;
		private LinearLayout ttaLayout;
		private Tween ttaLayoutAlphaTween;
		private KaraokePlayerAnimatable ttaLayoutAnimator;
		private TextView vCurrentTime;
		private ViewGroup view;
		/// <summary>
		/// Non-null only while the launch fade runs. BackgroundEventHandler uses this to choose
		/// between pausing the fade and pausing playback.
		/// </summary>
		private ValueAnimator animFadeIn;

		/// <summary>
		/// Cancels the launch fade and unsubscribes from the activity's background events, so the
		/// activity no longer calls into this page.
		/// </summary>
		public override void Destroy()
		{
			DestroyFadeAnim();
			mainActivity.BackgroundEventHandler -= BackgroundEventHandler;
			base.Destroy();
		}

		/// <summary>
		/// The returned value is always the baseDispatch passed in; this method only adds side
		/// effects. A Down on visible controls hides them only when baseDispatch is false. A Down
		/// on hidden controls shows them.
		/// </summary>
		public bool DispatchTouchEvent(MotionEvent e, bool baseDispatch)
		{
			if (initComplete)
			{
				switch (e.Action)
				{
					case MotionEventActions.Down:
						StopTouchTimer();
						if (isControlsHidden)
						{
							ShowControls();
						}
						else if (!baseDispatch)
						{
							HideControls();
						}
						break;
					case MotionEventActions.Up:
						if (!isControlsHidden && IsPlaying)
						{
							// Releasing the touch starts the countdown that hides the controls
							// after 4000 ms without touch, while playing only. The timer was
							// stopped on Down.
							StartTouchTimer();
						}
						break;
					// A cancelled gesture restarts the hide countdown exactly as a release does.
					case MotionEventActions.Cancel:
						if (!isControlsHidden && IsPlaying)
						{
							StartTouchTimer();
						}
						break;
				}
				return baseDispatch;
			}

			// Before the launch fade has finished, touches pass through with no effect on the
			// controls.
			return baseDispatch;
		}

		/// <summary>
		/// The handlers are removed on every call. The teardown below runs only on the first call,
		/// so a second back press does not stop or release a null player.
		/// </summary>
		public void OnCloseAction()
		{
			seekBar.ProgressChanged -= SeekBarProgressChanged;
			seekBar.StopTrackingTouch -= SeekBarStopTrackingTouch;
			seekBar.StartTrackingTouch -= SeekBarStartTrackingTouch;

			if (!instanceHasBeenDisposed)
			{
				instanceHasBeenDisposed = true;
				// Must run before the player is released: the setter pauses the audio, stops the
				// timer and stops the log. Its UpdateSeekBar call already sees the disposed flag
				// and does nothing.
				IsPlaying = false;

				audioPlayer.Stop();
				audioPlayer.Release();
				audioPlayer = null;

				GetViewModel().Back();
			}
		}

		/// <summary>
		/// Reports every touch as handled.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			return true;
		}

		/// <summary>
		/// Fires for programmatic changes as well as drags, so each UpdateSeekBar tick that changes
		/// the progress also seeks and redraws the lyrics.
		/// </summary>
		public void SeekBarProgressChanged(object sender, SeekBar.ProgressChangedEventArgs e)
		{
			UpdateRendererFromProgressBar();
		}

		/// <summary>
		/// Stops the tick while dragging, so the timer cannot overwrite the position the user is
		/// choosing. It also stops the touch timer, so the controls cannot hide mid-drag.
		/// </summary>
		public void SeekBarStartTrackingTouch(object sender, SeekBar.StartTrackingTouchEventArgs e)
		{
			StopTimer();
			StopTouchTimer();
		}

		/// <summary>
		/// The audio is only moved when the thumb is released; while dragging, only the lyrics
		/// follow the thumb.
		/// </summary>
		public void SeekBarStopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
		{
			UpdateAudioPlayerAndRendererFromProgressBar();
		}

		/// <summary>
		/// The order matters. The layout must be inflated into view before any lookup. kmlPlayer
		/// must exist before InitTta and InitSeekBar read its duration. InitPlayerControlsTweens
		/// must set controlsLayout before StartLaunchAnimation fades it. The timers are not created
		/// here; they are created after the fade.
		/// </summary>
		protected override void OnCreateView()
		{
			Activity activity = ActivityService.Service.Activity;

			view = (ViewGroup) NativeObject;
			activity.LayoutInflater.Inflate(Resource.Layout.karaokePlayerView, view, true);

			mainActivity = (MainActivity) activity;
			mainActivity.BackgroundEventHandler += BackgroundEventHandler;
			application = (ZenroVikApplication) activity.Application;
			string packageKey = GetViewModel().SongPackageKey;
			logPlaySystem = application.LogPlaySystem;
			Package package = application.SimplePackageManager.PackageManager.GetPackageFromKey(packageKey);
			songId = package.Key;
			// Reads the package's lyric markup file and turns it into the song model that
			// KmlPlayer renders frames from.
			KmlSong kmlSong = KmlSerializer.Deserialize(ResourcesUtils.GetKml(mainActivity, (FileInfoAndroid) package.Kml, application.FileSystem));
			var playerConfig = new KmlPlayerConfig
			{
				NumberOfLinesForSolo = NUMBER_OF_LINES_PER_PLAYER,
				NumberOfLinesForDuet = NUMBER_OF_LINES_PER_PLAYER
			};
			kmlPlayer = new KmlPlayer(kmlSong, playerConfig);
			// The audio that plays is the package's voice mix. Its own Duration can differ from
			// the lyric song's DurationMs, and CanPlayAudio handles that gap.
			audioPlayer = ResourcesUtils.GetMediaPlayer(mainActivity, (FileInfoAndroid) package.VoiceMix, application.FileSystem);
			KaraokePlayerView mainView = view.FindViewById<KaraokePlayerView>(Resource.Id.views);
			// Routes the main view's touch dispatch through DispatchTouchEvent, which drives
			// showing and hiding the controls.
			mainView.Dispatch = DispatchTouchEvent;

			Point screenSize = new Point();
			mainActivity.WindowManager.DefaultDisplay.GetSize(screenSize);
			var background = view.FindViewById<ImageView>(Resource.Id.karaokePlayerImageOverlay);
			// The overlay image is 30 percent of the screen height, anchored bottom-right; for
			// example, a 1920 px tall screen gives (int)576.0 = 576 px.
			var backgroundParams = new FrameLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent, (int) (screenSize.Y * 0.3f))
			{
				Gravity = GravityFlags.Bottom | GravityFlags.Right
			};
			background.LayoutParameters = backgroundParams;
			ResourcesUtils.LoadSongBackground(view.FindViewById<ImageView>(Resource.Id.karaokePlayerImageBackground),
			                                   (FileInfoAndroid) package.Background, application.FileSystem);

			vCurrentTime = mainView.FindViewById<TextView>(Resource.Id.textViewCurrentTimePlay);

			breakView = new KaraokeBreakView(mainActivity);
			mainView.AddView(breakView);
			cueBarView = new KaraokeCueBarView(mainActivity);
			mainView.AddView(cueBarView);

			// Pushes the lyric lines down by 18 percent of the screen height; for example, 1920 px
			// gives (int)345.6 = 345 px.
			var singersParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
			                                                       ViewGroup.LayoutParams.WrapContent)
			{
				TopMargin = (int) (screenSize.Y * 0.18f)
			};
			LinearLayout singers = mainView.FindViewById<LinearLayout>(Resource.Id.linearLayoutPlayerSingers);
			singers.LayoutParameters = singersParams;
			singerView = new KaraokeSingerView(mainActivity, singers);

			var creditsParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
			                                                      ViewGroup.LayoutParams.MatchParent);
			// Places the credits above the controls bar, centered in the player view.
			creditsParams.AddRule(LayoutRules.Above, Resource.Id.linearLayoutControls);
			creditsParams.AddRule(LayoutRules.CenterInParent);

			creditsTextView = new KaraokeCreditsTextView(mainActivity, kmlPlayer.Song.Credits.Lines, true);
			mainView.AddView(creditsTextView, creditsParams);

			// Each Init step below looks up its views in the inflated layout, so all four must run
			// after the inflate.
			InitTta(package.PackageTitle, package.ArtistName);
			InitPlayerControlsTweens();
			InitButtons(mainView);
			InitSeekBar(mainView);

			StartLaunchAnimation();
		}

		/// <summary>
		/// The setter acts only on a real change. Setting true while already true only retries
		/// PlayAudio, which starts the audio only if it is stopped and the progress is still within
		/// the audio's duration.
		/// </summary>
		private bool IsPlaying
		{
			get { return isPlaying; }
			set
			{
				if (isPlaying != value)
				{
					isPlaying = value;
					if (isPlaying)
					{
						var btnPlayPause = view.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerPause);
						btnPlayPause.SetImageResource(Resource.Drawable.karaoke_btn_pause);
						PlayAudio();
						StartTimer();
						// With the audio just started, this copies the audio position into the
						// progress. If the audio could not start, adding 0 leaves the progress
						// unchanged.
						UpdateSeekBar(0);
						// The logged duration is in whole seconds; for example, 215400 ms / 1000
						// gives 215.
						logPlaySystem.StartLog(songId, MixType.Voice, kmlPlayer.Song.DurationMs / 1000);
					}
					else
					{
						var btnPlayPause = view.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerPause);
						btnPlayPause.SetImageResource(Resource.Drawable.karaoke_btn_play);
						PauseAudio();
						StopTimer();
						UpdateSeekBar(0);
						logPlaySystem.StopLog();
						StopTouchTimer();
						// Pausing stops the hide countdown and brings the controls back, so a
						// paused player keeps its controls on screen.
						ShowControls();
					}
				}
				else
				{
					if (isPlaying)
					{
						PlayAudio();
					}
				}
			}
		}

		/// <summary>
		/// During the launch fade, going to the background pauses the animation instead, so
		/// OnInitAnimCompleted cannot start playback while hidden. After the fade, backgrounding
		/// pauses playback, and returning does not resume it.
		/// </summary>
		private void BackgroundEventHandler(object sender, BackgroundEventArgs backgroundEventArgs)
		{
			if (animFadeIn == null)
			{
				if (backgroundEventArgs.IsInBackground && IsPlaying)
				{
					IsPlaying = false;
				}
			}
			else
			{
				if (backgroundEventArgs.IsInBackground)
				{
					animFadeIn.Pause();
				}
				else
				{
					animFadeIn.Resume();
				}
			}
		}

		private void BtnBackClick(object sender, EventArgs e)
		{
			OnCloseAction();
		}

		/// <summary>
		/// At the end, play restarts from zero instead of toggling. Toggling at that point would
		/// resume at a position where the next progress change sets IsPlaying back to false.
		/// </summary>
		private void BtnPlayClick(object sender, EventArgs e)
		{
			if (!HasReachedEnd())
			{
				IsPlaying = !IsPlaying;
			}
			else
			{
				RestartSong();
			}
		}

		private void BtnRestartClick(object sender, EventArgs e)
		{
			RestartSong();
		}

		/// <summary>
		/// Both values are milliseconds. For example, with audio Duration 200000 and progress
		/// 200010, this returns false and the timer, not the audio, moves the seek bar from then
		/// on.
		/// </summary>
		private bool CanPlayAudio()
		{
			return audioPlayer.Duration > seekBar.Progress;
		}

		private void DestroyFadeAnim()
		{
			if (animFadeIn != null)
			{
				animFadeIn.Cancel();
				animFadeIn = null;
			}
		}

		private KaraokePlayerModel GetViewModel()
		{
			return (KaraokePlayerModel) ViewModel;
		}

		/// <summary>
		/// The seek bar's Max is DurationMs, so this is true once the thumb reaches the end of the
		/// lyric song.
		/// </summary>
		private bool HasReachedEnd()
		{
			return seekBar.Progress >= kmlPlayer.Song.DurationMs;
		}

		/// <summary>
		/// Fades the back button to 0 and slides it up by its own height. Each completion callback
		/// clears its field, so the stop helpers only kill tweens that are still running.
		/// </summary>
		private void HideBackButton()
		{
			btnBackAlphaTween = Tween.To(btnBackAnimator, KaraokePlayerAccessor.ALPHA_TWEEN_TYPE, 1f)
			                         .Target(0f)
			                         .SetCallback(TweenAlphaCallbackBtnBack);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(btnBackAlphaTween);

			btnBackYTranslateTween = Tween.To(btnBackAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
			                              .Target(btnBack.GetY() - btnBack.Height)
			                              .Ease(Equations.Sine.IN)
			                              .SetCallback(TweenYTranslationCallbackBtnBack);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(btnBackYTranslateTween);
		}

		/// <summary>
		/// Any running show tweens are killed first, so tweens in the two directions do not fight
		/// over the same alpha or Y.
		/// </summary>
		private void HideControls()
		{
			if (!isControlsHidden)
			{
				isControlsHidden = true;
				StopAlphaTweens();
				StopYTranslationTweens();
				HidePlayerControls();
				HideTta();
				HideBackButton();
			}
		}

		/// <summary>
		/// The seek bar and time labels drop by the seek bar height plus the restart button height
		/// after a 0.2 delay. The buttons drop by the restart button height at once, so the buttons
		/// lead on the way out.
		/// </summary>
		private void HidePlayerControls()
		{
			controlsLayoutAlphaTween = Tween.To(controlsLayoutAnimator, KaraokePlayerAccessor.ALPHA_TWEEN_TYPE, 1f)
			                                .Target(0f)
			                                .SetCallback(TweenAlphaCallbackControlsLayout);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(controlsLayoutAlphaTween);

			seekBarControlYTranslateTween =
				Tween.To(seekBarControlAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(seekBarControl.GetY() + seekBarControl.Height + restartButton.Height)
				     .Delay(0.2f)
				     .Ease(Equations.Sine.IN)
				     .SetCallback(TweenYTranslationCallbackSeekBarControl);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(seekBarControlYTranslateTween);

			timerYTranslateTween =
				Tween.To(timerAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(timer.GetY() + seekBarControl.Height + restartButton.Height)
				     .Delay(0.2f)
				     .Ease(Equations.Sine.IN)
				     .SetCallback(TweenYTranslationCallbackTimer);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(timerYTranslateTween);

			totalTimeYTranslateTween =
				Tween.To(totalTimeAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(totalTime.GetY() + seekBarControl.Height + restartButton.Height)
				     .Delay(0.2f)
				     .Ease(Equations.Sine.IN)
				     .SetCallback(TweenYTranslationCallbackTotalTimer);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(totalTimeYTranslateTween);

			playButtonYTranslateTween = Tween.To(playButtonAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
			                                 .Target(playButton.GetY() + restartButton.Height)
			                                 .Ease(Equations.Sine.IN)
			                                 .SetCallback(TweenYTranslationCallbackPlayButton);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(playButtonYTranslateTween);

			restartButtonYTranslateTween =
				Tween.To(restartButtonAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(restartButton.GetY() + restartButton.Height)
				     .Ease(Equations.Sine.IN)
				     .SetCallback(TweenYTranslationCallbackRestartButton);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(restartButtonYTranslateTween);
		}

		/// <summary>
		/// Fades the title, artist and time area to transparent over the same tween length as the
		/// other controls.
		/// </summary>
		private void HideTta()
		{
			ttaLayoutAlphaTween = Tween.To(ttaLayoutAnimator, KaraokePlayerAccessor.ALPHA_TWEEN_TYPE, 1f)
			                           .Target(0f)
			                           .SetCallback(TweenAlphaCallbackTtaLayout);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(ttaLayoutAlphaTween);
		}

		/// <summary>
		/// The back button gets its animator here rather than in InitPlayerControlsTweens.
		/// HideBackButton and ShowBackButton depend on it, and OnCreateView runs this before any
		/// touch can reach them.
		/// </summary>
		private void InitButtons(View mainView)
		{
			var btnPlayPause = mainView.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerPause);
			btnPlayPause.Click += BtnPlayClick;
			var btnRestart = mainView.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerRestart);
			btnRestart.Click += BtnRestartClick;
			btnBack = mainView.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerBack);
			btnBack.Click += BtnBackClick;
			btnBackAnimator = new KaraokePlayerAnimatable(btnBack);
		}

		/// <summary>
		/// Creates one animatable wrapper per animated view. The controls layout also gets a
		/// listener that consumes its touches, so taps on the bar itself are handled there.
		/// </summary>
		private void InitPlayerControlsTweens()
		{
			ttaLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutTta);
			ttaLayoutAnimator = new KaraokePlayerAnimatable(ttaLayout);

			controlsLayout = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutControls);
			touchListener = new OnTouchListener();
			controlsLayout.SetOnTouchListener(touchListener);
			controlsLayoutAnimator = new KaraokePlayerAnimatable(controlsLayout);

			seekBarControl = view.FindViewById<SeekBar>(Resource.Id.seekBarControlPlayer);
			seekBarControlAnimator = new KaraokePlayerAnimatable(seekBarControl);

			timer = view.FindViewById<TextView>(Resource.Id.textViewCurrentTimePlay);
			timerAnimator = new KaraokePlayerAnimatable(timer);

			totalTime = view.FindViewById<TextView>(Resource.Id.textViewTimeTotalPlay);
			totalTimeAnimator = new KaraokePlayerAnimatable(totalTime);

			playButton = view.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerPause);
			playButtonAnimator = new KaraokePlayerAnimatable(playButton);

			restartButton = view.FindViewById<ImageButton>(Resource.Id.imageButtonControlPlayerRestart);
			restartButtonAnimator = new KaraokePlayerAnimatable(restartButton);
		}

		/// <summary>
		/// Max is the song length in milliseconds, so the progress is a millisecond position. The
		/// same value is passed to MediaPlayer.SeekTo and KmlPlayer.Seek.
		/// </summary>
		private void InitSeekBar(KaraokePlayerView mainView)
		{
			seekBar = mainView.FindViewById<SeekBar>(Resource.Id.seekBarControlPlayer);
			seekBar.Max = kmlPlayer.Song.DurationMs;
			seekBar.ProgressChanged += SeekBarProgressChanged;
			seekBar.StopTrackingTouch += SeekBarStopTrackingTouch;
			seekBar.StartTrackingTouch += SeekBarStartTrackingTouch;
		}

		/// <summary>
		/// Runs only after the launch fade. Until then both timer fields are null, so the start and
		/// stop helpers do nothing. The touch countdown starts right away, so the controls hide
		/// 4000 ms after playback begins if nothing is touched.
		/// </summary>
		private void InitTimerTasks()
		{
			timerTask = ObjectFactory.CreateAbstract<ITimer>();
			timerTask.Interval = new TimeSpan(0, 0, 0, 0, TIMER_TASK_INTERVAL_MILLI);
			timerTask.Elapsed += TimerTaskOnElapsed;
			timerTouchEvent = ObjectFactory.CreateAbstract<ITimer>();
			timerTouchEvent.Interval = new TimeSpan(0, 0, 0, 0, TIMER_TOUCH_TRACKER_INTERVAL_MILLI);
			timerTouchEvent.Elapsed += TimerTouchEventOnElapsed;
			StartTouchTimer();
		}

		/// <summary>
		/// A null or empty title or artist shows "-". The total time comes from the lyric song's
		/// duration in whole seconds.
		/// </summary>
		private void InitTta(string songName, string artistName)
		{
			var tvTitle = view.FindViewById<TextView>(Resource.Id.textViewTitleTtaPlayer);
			tvTitle.SetText(string.IsNullOrEmpty(songName) ? "-" : songName, TextView.BufferType.Normal);
			var tvArtist = view.FindViewById<TextView>(Resource.Id.textViewArtistTtaPlayer);
			tvArtist.SetText(string.IsNullOrEmpty(artistName) ? "-" : artistName, TextView.BufferType.Normal);
			var tvDuration = view.FindViewById<TextView>(Resource.Id.textViewTimeTotalPlay);
			tvDuration.SetText(StringUtils.FormatSecondsToTimeFormat(kmlPlayer.Song.DurationMs / 1000), TextView.BufferType.Normal);
		}

		/// <summary>
		/// The order matters. Clearing animFadeIn first makes backgrounding pause playback instead
		/// of the fade. The timers must exist before IsPlaying's StartTimer runs. initComplete
		/// comes last, so touches act only once playback has begun.
		/// </summary>
		private void OnInitAnimCompleted()
		{
			DestroyFadeAnim();
			InitTimerTasks();
			IsPlaying = true;
			initComplete = true;
		}

		private void PauseAudio()
		{
			if (audioPlayer.IsPlaying)
			{
				audioPlayer.Pause();
			}
		}

		/// <summary>
		/// Does not start the audio once the progress is past the audio's duration; in that range
		/// the lyrics run on the timer alone.
		/// </summary>
		private void PlayAudio()
		{
			if (!audioPlayer.IsPlaying && CanPlayAudio())
			{
				audioPlayer.Start();
			}
		}

		/// <summary>
		/// Only the first singer of the frame is drawn. A frame that is not dirty skips every view
		/// update except the time label.
		/// </summary>
		private void Render()
		{
			SetTime(kmlPlayer.CurrentTime);

			Frame frame = kmlPlayer.Render();
			if (frame.IsDirty)
			{
				SingerItem singer = frame.Singers[0];
				RenderLines(singer);
				RenderCredits(frame);
			}
		}

		/// <summary>
		/// The break is drawn at the vertical position of the first letter in the first lyric line.
		/// </summary>
		private void RenderBreak(Break @break)
		{
			if (@break.IsDirty)
			{
				breakView.DrawBreak((float) @break.CompletionRatio,
				                     (float) @break.Opacity,
				                     singerView.GetTextViewAt(0).GetFirstLetterPosition().Y);
			}
		}

		/// <summary>
		/// Redrawn on every dirty frame. An opacity of exactly 0 hides the credits instead of
		/// drawing them invisible.
		/// </summary>
		private void RenderCredits(Frame frame)
		{
			if ((float) frame.CreditsOpacity == 0)
			{
				creditsTextView.Hide();
			}
			else
			{
				creditsTextView.DrawCredits((float) frame.CreditsOpacity);
			}
		}

		/// <summary>
		/// LineIndex selects the lyric text view that the cue bar is drawn against; a cue bar that
		/// is not visible is hidden.
		/// </summary>
		private void RenderCueBar(CueBar cueBar)
		{
			if (cueBar.IsDirty)
			{
				KaraokePlayerTextView textView = singerView.GetTextViewAt((int) cueBar.LineIndex);
				if (cueBar.Visible)
				{
					cueBarView.DrawCueBar((float) cueBar.PositionRatio, textView);
				}
				else
				{
					cueBarView.Hide();
				}
			}
		}

		/// <summary>
		/// The cue bar and break are only checked when the singer itself is dirty.
		/// </summary>
		private void RenderLines(SingerItem singer)
		{
			if (singer.IsDirty)
			{
				singerView.RenderLines(singer);
				RenderCueBar(singer.CueBar);
				RenderBreak(singer.Break);
			}
		}

		/// <summary>
		/// Setting the progress to 0 seeks and redraws the lyrics through ProgressChanged. The
		/// audio is rewound separately. Setting IsPlaying to true then starts playback if paused,
		/// or retries PlayAudio if it was already playing.
		/// </summary>
		private void RestartSong()
		{
			seekBar.Progress = 0;
			audioPlayer.SeekTo(0);
			IsPlaying = true;
		}

		/// <summary>
		/// Integer division truncates; for example, 65999 ms is shown as 65 seconds.
		/// </summary>
		private void SetTime(int milliseconds)
		{
			vCurrentTime.SetText(StringUtils.FormatSecondsToTimeFormat(milliseconds / 1000), TextView.BufferType.Normal);
		}

		/// <summary>
		/// Brings the back button back to its layout Top at full opacity with a bounce, replacing
		/// any hide tween that StopAlphaTweens and StopYTranslationTweens have just killed.
		/// </summary>
		private void ShowBackButton()
		{
			btnBackAlphaTween = Tween.To(btnBackAnimator, KaraokePlayerAccessor.ALPHA_TWEEN_TYPE, 1f)
			                         .Target(1f)
			                         .SetCallback(TweenAlphaCallbackBtnBack);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(btnBackAlphaTween);

			btnBackYTranslateTween = Tween.To(btnBackAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
			                              .Target(btnBack.Top)
			                              .Ease(Equations.Bounce.OUT)
			                              .SetCallback(TweenYTranslationCallbackBtnBack);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(btnBackYTranslateTween);
		}

		/// <summary>
		/// Runs only when the controls are hidden, so repeated touches on visible controls do not
		/// restart the tweens.
		/// </summary>
		private void ShowControls()
		{
			if (isControlsHidden)
			{
				isControlsHidden = false;
				StopAlphaTweens();
				StopYTranslationTweens();
				ShowPlayerControls();
				ShowTta();
				ShowBackButton();
			}
		}

		/// <summary>
		/// The reverse of HidePlayerControls: the seek bar and time labels bounce back to their
		/// layout Top at once, and the buttons follow after the 0.2 delay.
		/// </summary>
		private void ShowPlayerControls()
		{
			controlsLayoutAlphaTween = Tween.To(controlsLayoutAnimator, KaraokePlayerAccessor.ALPHA_TWEEN_TYPE, 1f)
			                                .Target(1f)
			                                .SetCallback(TweenAlphaCallbackControlsLayout);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(controlsLayoutAlphaTween);

			seekBarControlYTranslateTween =
				Tween.To(seekBarControlAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(seekBarControl.Top)
				     .Ease(Equations.Bounce.OUT)
				     .SetCallback(TweenYTranslationCallbackSeekBarControl);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(seekBarControlYTranslateTween);

			timerYTranslateTween = Tween.To(timerAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
			                            .Target(timer.Top)
			                            .Ease(Equations.Bounce.OUT)
			                            .SetCallback(TweenYTranslationCallbackTimer);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(timerYTranslateTween);

			totalTimeYTranslateTween = Tween.To(totalTimeAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
			                                .Target(totalTime.Top)
			                                .Ease(Equations.Bounce.OUT)
			                                .SetCallback(TweenYTranslationCallbackTotalTimer);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(totalTimeYTranslateTween);

			playButtonYTranslateTween =
				Tween.To(playButtonAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(playButton.Top)
				     .Delay(0.2f)
				     .Ease(Equations.Bounce.OUT)
				     .SetCallback(TweenYTranslationCallbackPlayButton);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(playButtonYTranslateTween);

			restartButtonYTranslateTween =
				Tween.To(restartButtonAnimator, KaraokePlayerAccessor.YTRANSLATION_TWEEN_TYPE, 1f)
				     .Target(restartButton.Top)
				     .Delay(0.2f)
				     .Ease(Equations.Bounce.OUT)
				     .SetCallback(TweenYTranslationCallbackRestartButton);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(restartButtonYTranslateTween);
		}

		private void ShowTta()
		{
			ttaLayoutAlphaTween = Tween.To(ttaLayoutAnimator, KaraokePlayerAccessor.ALPHA_TWEEN_TYPE, 1f)
			                           .Target(1f)
			                           .SetCallback(TweenAlphaCallbackTtaLayout);
			TweenEngine.StingrayTweenSystem.GetTweenSystemInstance().AddTween(ttaLayoutAlphaTween);
		}

		/// <summary>
		/// Both layouts start fully transparent and fade to opaque over 500 ms after a 100 ms
		/// delay. The end listener calls OnInitAnimCompleted, which starts playback.
		/// </summary>
		private void StartLaunchAnimation()
		{
			var topLayout = view.FindViewById<FrameLayout>(Resource.Id.frameLayoutBackgroundTop);
			controlsLayout.Alpha = 0;
			topLayout.Alpha = 0;
			animFadeIn = ValueAnimator.OfFloat(0f, 1f);
			animFadeIn.SetDuration(500);
			animFadeIn.StartDelay = 100;
			animFadeIn.Update += delegate(object sender, ValueAnimator.AnimatorUpdateEventArgs args)
			{
				topLayout.Alpha = (float) args.Animation.AnimatedValue;
				controlsLayout.Alpha = (float) args.Animation.AnimatedValue;
			};
			animFadeIn.AddListener(new AnimListener {AnimationEndAction = OnInitAnimCompleted});
			animFadeIn.Start();
		}

		/// <summary>
		/// The IsRunning check keeps a second StartTimer call from starting the timer again.
		/// </summary>
		private void StartTimer()
		{
			if (timerTask != null && !timerTask.IsRunning())
			{
				timerTask.Start(true);
			}
		}

		private void StartTouchTimer()
		{
			if (timerTouchEvent != null && !timerTouchEvent.IsRunning())
			{
				timerTouchEvent.Start(true);
			}
		}

		private void StopAlphaTweens()
		{
			TweenAlphaStopBtnBack();
			TweenAlphaStopControlsLayout();
			TweenAlphaStopTtaLayout();
		}

		private void StopTimer()
		{
			if (timerTask != null)
			{
				timerTask.Stop();
			}
		}

		private void StopTouchTimer()
		{
			if (timerTouchEvent != null)
			{
				timerTouchEvent.Stop();
			}
		}

		private void StopYTranslationTweens()
		{
			TweenYTranslationStopBtnBack();
			TweenYTranslationStopSeekBarControl();
			TweenYTranslationStopTimer();
			TweenYTranslationStopTotalTimer();
			TweenYTranslationStopPlayButton();
			TweenYTranslationStopRestartButton();
		}

		/// <summary>
		/// Posts to the UI thread because the seek bar change and the render it triggers touch
		/// views. The interval is passed so that, when the audio is not playing, the bar moves
		/// forward by 25 ms per tick.
		/// </summary>
		private void TimerTaskOnElapsed(object sender, EventArgs args)
		{
			GetViewModel().Threads.Ui.Post(() => { UpdateSeekBar(TIMER_TASK_INTERVAL_MILLI); });
		}

		/// <summary>
		/// Stops itself before posting the hide, so one countdown produces at most one
		/// HideControls; touch events restart it.
		/// </summary>
		private void TimerTouchEventOnElapsed(object sender, EventArgs args)
		{
			if (!isControlsHidden)
			{
				StopTouchTimer();
				GetViewModel().Threads.Ui.Post(HideControls);
			}
		}

		/// <summary>
		/// On completion the tween is finished, so the stop helper only drops the reference; the
		/// same pattern is used for every tween callback below.
		/// </summary>
		private void TweenAlphaCallbackBtnBack(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenAlphaStopBtnBack();
			}
		}

		private void TweenAlphaCallbackControlsLayout(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenAlphaStopControlsLayout();
			}
		}

		private void TweenAlphaCallbackTtaLayout(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenAlphaStopTtaLayout();
			}
		}

		/// <summary>
		/// Kills the tween only if it is still running, but always clears the field, so the next
		/// show or hide builds a fresh tween.
		/// </summary>
		private void TweenAlphaStopBtnBack()
		{
			if (btnBackAlphaTween != null && !btnBackAlphaTween.IsFinished())
			{
				btnBackAlphaTween.Kill();
			}
			btnBackAlphaTween = null;
		}

		private void TweenAlphaStopControlsLayout()
		{
			if (controlsLayoutAlphaTween != null && !controlsLayoutAlphaTween.IsFinished())
			{
				controlsLayoutAlphaTween.Kill();
			}
			controlsLayoutAlphaTween = null;
		}

		private void TweenAlphaStopTtaLayout()
		{
			if (ttaLayoutAlphaTween != null && !ttaLayoutAlphaTween.IsFinished())
			{
				ttaLayoutAlphaTween.Kill();
			}
			ttaLayoutAlphaTween = null;
		}

		private void TweenYTranslationCallbackBtnBack(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenYTranslationStopBtnBack();
			}
		}

		private void TweenYTranslationCallbackPlayButton(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenYTranslationStopPlayButton();
			}
		}

		private void TweenYTranslationCallbackRestartButton(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenYTranslationStopRestartButton();
			}
		}

		private void TweenYTranslationCallbackSeekBarControl(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenYTranslationStopSeekBarControl();
			}
		}

		private void TweenYTranslationCallbackTimer(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenYTranslationStopTimer();
			}
		}

		private void TweenYTranslationCallbackTotalTimer(TweenCallbackTrigger trigger)
		{
			if (trigger == TweenCallbackTrigger.COMPLETE)
			{
				TweenYTranslationStopTotalTimer();
			}
		}

		private void TweenYTranslationStopBtnBack()
		{
			if (btnBackYTranslateTween != null && !btnBackYTranslateTween.IsFinished())
			{
				btnBackYTranslateTween.Kill();
			}
			btnBackYTranslateTween = null;
		}

		private void TweenYTranslationStopPlayButton()
		{
			if (playButtonYTranslateTween != null && !playButtonYTranslateTween.IsFinished())
			{
				playButtonYTranslateTween.Kill();
			}
			playButtonYTranslateTween = null;
		}

		private void TweenYTranslationStopRestartButton()
		{
			if (restartButtonYTranslateTween != null && !restartButtonYTranslateTween.IsFinished())
			{
				restartButtonYTranslateTween.Kill();
			}
			restartButtonYTranslateTween = null;
		}

		private void TweenYTranslationStopSeekBarControl()
		{
			if (seekBarControlYTranslateTween != null && !seekBarControlYTranslateTween.IsFinished())
			{
				seekBarControlYTranslateTween.Kill();
			}
			seekBarControlYTranslateTween = null;
		}

		private void TweenYTranslationStopTimer()
		{
			if (timerYTranslateTween != null && !timerYTranslateTween.IsFinished())
			{
				timerYTranslateTween.Kill();
			}
			timerYTranslateTween = null;
		}

		private void TweenYTranslationStopTotalTimer()
		{
			if (totalTimeYTranslateTween != null && !totalTimeYTranslateTween.IsFinished())
			{
				totalTimeYTranslateTween.Kill();
			}
			totalTimeYTranslateTween = null;
		}

		/// <summary>
		/// Has three cases. Within the audio, the audio seeks to the progress, the lyrics seek to
		/// the position the audio player then reports, and the audio resumes if the page is
		/// playing. Past the audio but before the song end, the audio is paused and rewound while
		/// the lyrics follow the progress. At the end, playback stops. The timer is restarted here
		/// because SeekBarStartTrackingTouch stopped it.
		/// </summary>
		private void UpdateAudioPlayerAndRendererFromProgressBar()
		{
			if (!HasReachedEnd())
			{
				if (CanPlayAudio())
				{
					audioPlayer.SeekTo(seekBar.Progress);
					kmlPlayer.Seek(audioPlayer.CurrentPosition);
					if (!audioPlayer.IsPlaying && IsPlaying)
					{
						audioPlayer.Start();
					}
				}
				else
				{
					audioPlayer.Pause();
					audioPlayer.SeekTo(0);
					kmlPlayer.Seek(seekBar.Progress);
				}
				if (IsPlaying)
				{
					StartTimer();
				}
			}
			else
			{
				IsPlaying = false;
				audioPlayer.Pause();
				audioPlayer.SeekTo(0);
				kmlPlayer.Seek(seekBar.Progress);
			}
			// Copies the audio position into the progress if the audio is running; otherwise it
			// adds 0 and the progress stays where the user left it.
			UpdateSeekBar(0);
			Render();
		}

		/// <summary>
		/// Before the end, only the lyrics seek to the thumb; the audio waits for the drag to end.
		/// At the end, playback stops and the current frame is still rendered.
		/// </summary>
		private void UpdateRendererFromProgressBar()
		{
			if (!HasReachedEnd())
			{
				kmlPlayer.Seek(seekBar.Progress);
			}
			else
			{
				IsPlaying = false;
			}
			Render();
		}

		/// <summary>
		/// While the audio plays within its duration, the progress copies the audio position.
		/// Otherwise the progress moves forward by the given interval. For example, with 180000 ms
		/// of audio and a 190000 ms song, the progress steps 180000, 180025 and so on until
		/// HasReachedEnd stops playback.
		/// </summary>
		private void UpdateSeekBar(int intervalInMilliseconds)
		{
			if (!instanceHasBeenDisposed)
			{
				if (audioPlayer.IsPlaying && CanPlayAudio())
				{
					seekBar.Progress = audioPlayer.IsPlaying ? audioPlayer.CurrentPosition : seekBar.Progress;
				}
				else
				{
					seekBar.Progress += intervalInMilliseconds;
				}
			}
		}

		/// <summary>
		/// Extends Java.Lang.Object so Android can call it as a native touch listener. It returns
		/// true, so it consumes every touch on the view it is attached to.
		/// </summary>
		public class OnTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			public bool OnTouch(View v, MotionEvent e)
			{
				return true;
			}
		}
	}
}

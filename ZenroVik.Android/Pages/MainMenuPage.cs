/*
 * Drives a two-level karaoke menu: a category carousel at the top of a tall scroll container and a
 * song carousel lower down, with parallax layers following the scroll. OnCreateView wires views
 * and handlers, and geometry waits for OnFirstLayout, which runs InitLayout once the real size is
 * known. Picking a category loads its songs through LastSelectedCategoryIndex and sets State to
 * SongList, whose setter animates MenuPosition to maxScroll and fades the neighbouring categories.
 * The back button, a tap or a downward fling on the hider go back, and selected indices are kept
 * so Resume and later layouts can return both carousels to them.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZenroVik.Model;
using System;
using System.Linq;
using System.Collections.Generic;
using Cyrodor.UI.Core.Component;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core.Carousel;
using Cyrodor.UI.Android.API.Views;
using ZenroVik.Android.Views;
using ZenroVik.Deployment;
using Cyrodor.FileSystem.Android.Implementation;
using Android.OS;
using Android.Graphics;
using Stingray.Utils.API;
using Android.Runtime;
using Java.Lang;
using Cyrodor.Threading.Core;

namespace ZenroVik.Android.Pages
{
    public class MainMenuPage : KaraokePage, IMainMenuPage, IStingrayPage
    {
        //
        // Constant
        //
        private const int ANIMATION_DURATION = 800;
        /// <summary>
        /// Fraction of screen height where the carousel hider starts, also used for song item
        /// width: on a 1000 px tall screen the hider starts at 630 and songs are 630 wide.
        /// </summary>
        private const float CATEGORY_TITLE_HEIGHT_RATIO = 0.63f;
        /// <summary>
        /// Bundle key under which the menu state is read back as an int when InitLayout restores
        /// it.
        /// </summary>
        private const string MENU_STATE_KEY = "MenuState";

        /// <summary>
        /// Touch and gesture handler attached to the carousel hider; it only reacts while the song
        /// list is shown, and then only to switch the menu back to the category list.
        /// </summary>
        public class OnTouchListener : Java.Lang.Object, View.IOnTouchListener, GestureDetector.IOnGestureListener
        {
            private readonly MainMenuPage mainMenuPage;

            public OnTouchListener(MainMenuPage mainMenu)
            {
                mainMenuPage = mainMenu;
            }

            public bool OnDown(MotionEvent e)
            {
                return true;
            }

            /// <summary>
            /// A fling counts only when it moves downward faster than 800 (GestureDetector reports
            /// pixels per second); upward or slower flings are still consumed but leave the state
            /// unchanged.
            /// </summary>
            public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
            {
                if (System.Math.Abs(velocityY) > 800 && velocityY > 0)
                {
                    mainMenuPage.State = MenuState.CategoryList;
                    return true;
                }
                return true;
            }

            public void OnLongPress(MotionEvent e)
            {
            }

            public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
            {
                return true;
            }

            public void OnShowPress(MotionEvent e)
            {
            }

            /// <summary>
            /// Any tap on the hider while the song list is shown returns to the category list.
            /// </summary>
            public bool OnSingleTapUp(MotionEvent e)
            {
                mainMenuPage.State = MenuState.CategoryList;
                return true;
            }

            /// <summary>
            /// Gestures are forwarded and the touch consumed only in SongList; in CategoryList it
            /// returns false, so the hider does not take the touch.
            /// </summary>
            public bool OnTouch(View v, MotionEvent e)
            {
                if (mainMenuPage.state == MenuState.SongList)
                {
                    mainMenuPage.gestureDetector.OnTouchEvent(e);
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// One throttle shared by both carousels and both buttons: a click is acted on only when
        /// HasDelayElapsed reports the 300 ms interval has passed, which keeps a quick double tap
        /// from toggling State twice.
        /// </summary>
        private readonly IntervalClickValidator clickValidator = new IntervalClickValidator
        {
            Interval = TimeSpan.FromMilliseconds(300.0)
        };

        private ImageButton backButton;
        private ImageButton infoButton;
        private InfoPageDialog infoPageDialog;
        private BackgroundParallaxView backgroundParallax;
        private FrameLayout carouselHider;
        private CarouselView categoryCarouselView;
        private ViewGroup view;
        private MainActivity mainActivity;
        private MainMenuView mainLayout;
        private FrameLayout container;
        private ZenroVikApplication application;
        private ScrollView scrollView;
        private ImageParallaxView cloud01Parallax;
        private ImageParallaxView cloud02Parallax;
        private ImageParallaxView cloud03Parallax;
        private ImageParallaxView vegetationParallax;

        /// <summary>
        /// -1 means nothing selected yet, and Resume then takes the carousel's middle item. Setting
        /// the category through its property also loads that category's songs.
        /// </summary>
        private int lastSelectedCategoryIndex = -1;
        private int lastSelectedSongIndex = -1;

        private ImageView leftArrow;
        private ImageView rightArrow;

        private GlobalLayoutListener globalLayoutListener;
        private List<SongItemView> songItemViews = new List<SongItemView>();

        /// <summary>
        /// Backing field for State; assigning it directly, as InitLayout does on restore, skips the
        /// animations in the State setter.
        /// </summary>
        private MenuState state;

        private Bundle savedBundle;

        private OnTouchListener touchListener;
        private GestureDetector gestureDetector;

        /// <summary>
        /// Category items in carousel order; Visibility indexes into it with
        /// LastSelectedCategoryIndex to fade the two neighbours.
        /// </summary>
        private List<CarouselItemView> carouselItems = null;
        private CarouselView songCarouselView = null;
        /// <summary>
        /// Scroll offset at which the song list is shown: container height minus screen height,
        /// computed in InitLayout and 0 until the first layout.
        /// </summary>
        private int maxScroll;
        private float alphaTweenValue = 0.0f;
        private float visibilityValue = 0.0f;

        private int categoriesWidth;

        /// <summary>
        /// Arrow opacity; the setter applies the value to both arrows, then forces the left arrow
        /// to 0 at carousel scroll position 0 and the right arrow to 0 at the carousel's MaxScroll.
        /// </summary>
        public float AlphaTweenValue
        {
            get
            {
                return alphaTweenValue;
            }
            set
            {
                alphaTweenValue = value;
                leftArrow.Alpha = alphaTweenValue;
                rightArrow.Alpha = alphaTweenValue;
                if (categoryCarouselView.CurrentScrollPosition() == 0)
                {
                    leftArrow.Alpha = 0.0f;
                }
                else if (categoryCarouselView.CurrentScrollPosition() == categoryCarouselView.MaxScroll())
                {
                    rightArrow.Alpha = 0.0f;
                }
            }
        }

        /// <summary>
        /// Loads songs only when the index actually changes, so selecting the same category again
        /// keeps the existing song views.
        /// </summary>
        private int LastSelectedCategoryIndex
        {
            get
            {
                return lastSelectedCategoryIndex;
            }
            set
            {
                if (value != lastSelectedCategoryIndex)
                {
                    lastSelectedCategoryIndex = value;
                    LoadSongs(lastSelectedCategoryIndex);
                }
            }
        }

        /// <summary>
        /// Vertical scroll of the menu; setting it scrolls the ScrollView and passes the same value
        /// to every parallax layer, each of which maps it through the range data given in
        /// InitLayout.
        /// </summary>
        public int MenuPosition
        {
            get
            {
                return scrollView.ScrollY;
            }
            set
            {
                scrollView.ScrollTo(0, value);
                backgroundParallax.MoveParallaxToPosition(value);

                cloud01Parallax.MoveParallaxToPosition(value);
                cloud02Parallax.MoveParallaxToPosition(value);
                cloud03Parallax.MoveParallaxToPosition(value);
                vegetationParallax.MoveParallaxToPosition(value);
            }
        }

        /// <summary>
        /// Setter does nothing for an unchanged value; otherwise it swaps which carousel may scroll
        /// and starts the scroll, neighbour-fade and arrow animations.
        /// </summary>
        public MenuState State
        {
            get
            {
                return state;
            }
            set
            {
                if (value != state)
                {
                    state = value;
                    // Entering the song list: only the song carousel may scroll, the page slides
                    // to maxScroll over 800 ms and the neighbouring categories fade out over 400
                    // ms, each animator starting from the current value.
                    if (state == MenuState.SongList)
                    {
                        categoryCarouselView.LockScroll = true;
                        songCarouselView.LockScroll = false;

                        var animatedValue = ValueAnimator.OfInt(MenuPosition, maxScroll);
                        animatedValue.SetDuration(ANIMATION_DURATION);
                        animatedValue.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs args)
                        {
                            MenuPosition = (int)args.Animation.AnimatedValue;
                        };
                        animatedValue.Start();

                        var visibilityAnimator = ValueAnimator.OfFloat(Visibility, 0.0f);
                        visibilityAnimator.SetDuration(400);
                        visibilityAnimator.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs args)
                        {
                            Visibility = (float)args.Animation.AnimatedValue;
                        };
                        visibilityAnimator.Start();
                    }
                    else
                    {
                        categoryCarouselView.LockScroll = false;
                        songCarouselView.LockScroll = true;

                        // Leaving the song list forgets the song selection, so Resume picks the
                        // middle song next time.
                        lastSelectedSongIndex = -1;

                        var animatedValue = ValueAnimator.OfInt(MenuPosition, 0);
                        animatedValue.SetDuration(ANIMATION_DURATION);
                        animatedValue.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs args)
                        {
                            MenuPosition = (int)args.Animation.AnimatedValue;
                        };
                        animatedValue.Start();

                        var visibilityAnimator = ValueAnimator.OfFloat(Visibility, 1.0f);
                        visibilityAnimator.SetDuration(400);
                        visibilityAnimator.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs args)
                        {
                            Visibility = (float)args.Animation.AnimatedValue;
                        };
                        visibilityAnimator.Start();
                    }

                    // State already holds the new value here, so arrows fade out for SongList and
                    // back in for CategoryList.
                    AlphaAnimation(false, true);
                }
            }
        }

        /// <summary>
        /// Hides the arrows while the category carousel animates (start) or while the song list is
        /// shown, and otherwise fades them back to 1 over 400 ms. animated only matters for hiding:
        /// the State setter passes true for a 400 ms fade, the carousel animation event passes
        /// false to hide them at once.
        /// </summary>
        private void AlphaAnimation(bool start, bool animated)
        {
            if (start || State == MenuState.SongList)
            {
                if (animated)
                {
                    var alphaAnimator = ValueAnimator.OfFloat(AlphaTweenValue, 0.0f);
                    alphaAnimator.SetDuration(400);
                    alphaAnimator.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs args)
                    {
                        AlphaTweenValue = (float)args.Animation.AnimatedValue;
                    };
                    alphaAnimator.Start();
                }
                else
                {
                    AlphaTweenValue = 0.0f;
                }
            }
            else
            {
                var alphaAnimator = ValueAnimator.OfFloat(AlphaTweenValue, 1.0f);
                alphaAnimator.SetDuration(400);
                alphaAnimator.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs args)
                {
                    AlphaTweenValue = (float)args.Animation.AnimatedValue;
                };
                alphaAnimator.Start();
            }
        }

        /// <summary>
        /// Opacity of the categories on either side of the selected one, with the back button
        /// getting the opposite value. With category 2 of 5 selected and value 0, items 1 and 3
        /// vanish and the back button is fully opaque; the bounds checks skip a neighbour past
        /// either end.
        /// </summary>
        public float Visibility
        {
            get
            {
                return visibilityValue;
            }
            set
            {
                visibilityValue = value;
                if (LastSelectedCategoryIndex > 0)
                {
                    carouselItems[LastSelectedCategoryIndex - 1].Alpha = visibilityValue;
                }
                if (LastSelectedCategoryIndex < (carouselItems.Count - 1))
                {
                    carouselItems[LastSelectedCategoryIndex + 1].Alpha = visibilityValue;
                }

                backButton.Alpha = 1.0f - visibilityValue;
            }
        }

        private void BackButtonClicked()
        {
            State = MenuState.CategoryList;
        }

        private void InfoButtonClicked()
        {
            // A new dialog is built on each click with the application's legal documents; the
            // field keeps the latest one so Pause can dismiss it.
            infoPageDialog = new InfoPageDialog(mainActivity, application.LegalDocs);
            infoPageDialog.Show();
        }

        /// <summary>
        /// Runs once real dimensions are known: sizes parallax travel from screen height, computes
        /// maxScroll, places the arrows and applies any saved menu state.
        /// </summary>
        private void InitLayout(Point size)
        {
            var background = view.FindViewById<ImageView>(Resource.Id.BackgroundParallaxImage);

            // Travel values as fractions of screen height; for size.Y = 1000 they are background
            // 500/300, cloud01 600/200 and cloud02 700/100.
            int backgroundMaxMove = (int)(size.Y * .5);
            int backgroundMinMove = (int)(size.Y * .3);
            int cloud01MaxMove = (int)(size.Y * .6);
            int cloud01MinMove = (int)(size.Y * .2);
            int cloud02MaxMove = (int)(size.Y * .7);
            int cloud02MinMove = (int)(size.Y * .1);

            // Each cloud layer starts at the max travel of the preceding entry: cloud01 at
            // backgroundMaxMove, cloud02 at cloud01MaxMove, cloud03 at cloud02MaxMove, which is
            // 500, 600 and 700 on a 1000 px screen.
            cloud01Parallax.SetY(backgroundMaxMove);
            cloud02Parallax.SetY(cloud01MaxMove);
            cloud03Parallax.SetY(cloud02MaxMove);

            // Background and vegetation get start and end positions: the background shifts by its
            // height beyond the screen, and the vegetation goes from the container bottom to the
            // point where its full height is inside the container.
            List<int> backgroundPositionData = new List<int> { 0, background.Height - size.Y };
            List<int> vegetationPositionData = new List<int> { container.Height, container.Height - vegetationParallax.Height };

            List<int> backgroundMovementData = new List<int> { backgroundMaxMove, backgroundMinMove };
            List<int> cloud01MovementData = new List<int> { cloud01MaxMove, cloud01MinMove };
            List<int> cloud02MovementData = new List<int> { cloud02MaxMove, cloud02MinMove };

            // Scrolling to this offset brings the container's bottom edge to the screen's bottom
            // edge; every layer receives it as its full scroll range.
            maxScroll = container.Height - size.Y;

            backgroundParallax.SetParallax(maxScroll, backgroundPositionData);
            cloud01Parallax.SetParallax(maxScroll, backgroundMovementData);
            cloud02Parallax.SetParallax(maxScroll, cloud01MovementData);
            cloud03Parallax.SetParallax(maxScroll, cloud02MovementData);
            vegetationParallax.SetParallax(maxScroll, vegetationPositionData);

            // 20 dp converted to pixels for the current display density, used as the top margin
            // above the category items.
            float verticalMarginInPixel = TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, mainActivity.Resources.DisplayMetrics);


            // Arrows are centred vertically over a span of categoriesWidth below the margin, and
            // placed horizontally just outside a centred item of width categoriesWidth: with
            // size.X 1920 and categoriesWidth 1000, arrowXPosition is 460, the left arrow ends at
            // 460 and the right one starts at 1460.
            float arrowYPosition = verticalMarginInPixel + (categoriesWidth - leftArrow.Height) / 2.0f;
            float arrowXPosition = (size.X - categoriesWidth) / 2.0f;
            leftArrow.SetX(arrowXPosition - leftArrow.Width);
            leftArrow.SetY(arrowYPosition);

            rightArrow.SetX(size.X - arrowXPosition);
            rightArrow.SetY(arrowYPosition);

            // Arrows start visible; the restore path below may hide them again.
            AlphaTweenValue = 1.0f;

            // Restores the saved state by writing the field directly, so no animation plays, and
            // jumps straight to the matching scroll position and opacities; the bundle is then
            // cleared so it is applied only once.
            if (savedBundle != null)
            {
                state = (MenuState)savedBundle.GetInt(MENU_STATE_KEY);
                if (state == MenuState.SongList)
                {
                    categoryCarouselView.LockScroll = true;
                    songCarouselView.LockScroll = false;
                    MenuPosition = maxScroll;
                    AlphaTweenValue = 0.0f;
                    Visibility = 0.0f;
                }
                else
                {
                    Visibility = 1.0f;
                }
                savedBundle = null;
            }
            else
            {
                Visibility = 1.0f;
            }
        }

        /// <summary>
        /// Inflates MainMenu into the native view, scales images to the screen width, looks up
        /// every view and hooks up carousels, touch handling and buttons. Positions that need
        /// measured sizes are left to OnFirstLayout.
        /// </summary>
        protected override void OnCreateView()
        {
            FragmentActivity activity = ActivityService.Service.Activity;

            this.view = (ViewGroup)NativeObject;

            activity.LayoutInflater.Inflate(Resource.Layout.MainMenu, view, true);
            mainActivity = (MainActivity)activity;
            application = (ZenroVikApplication)activity.Application;

            Point size = new Point();
            mainActivity.WindowManager.DefaultDisplay.GetSize(size);

            var background = view.FindViewById<ImageView>(Resource.Id.BackgroundParallaxImage);
            Cyrodor.UI.Android.API.Utils.BitmapUtils.SetScaledBitmapFromResources(mainActivity.Resources, background, size.X, Resource.Drawable.mainmenu_background);
            mainLayout = view.FindViewById<MainMenuView>(Resource.Id.MainMenuView);
            // Touches reaching the main layout are routed through DispatchTouchEvent, and the next
            // layout pass calls OnFirstLayout.
            mainLayout.Dispatch = this.DispatchTouchEvent;
            mainLayout.OnLayoutChange = OnFirstLayout;

            // Created once, but registered only when a new category is chosen, so both carousels
            // can be repositioned after the new song data is laid out.
            globalLayoutListener = new GlobalLayoutListener { OnLayout = OnGlobalLayout };

            scrollView = view.FindViewById<ScrollView>(Resource.Id.ScrollView);
            container = view.FindViewById<FrameLayout>(Resource.Id.Container);
            backgroundParallax = view.FindViewById<BackgroundParallaxView>(Resource.Id.MainMenuLayout);
            cloud01Parallax = view.FindViewById<ImageParallaxView>(Resource.Id.CloudsParallax01);
            cloud02Parallax = view.FindViewById<ImageParallaxView>(Resource.Id.CloudsParallax02);
            cloud03Parallax = view.FindViewById<ImageParallaxView>(Resource.Id.CloudsParallax03);
            carouselHider = view.FindViewById<FrameLayout>(Resource.Id.CarouselHider);
            vegetationParallax = view.FindViewById<ImageParallaxView>(Resource.Id.VegetationParallax);
            backButton = view.FindViewById<ImageButton>(Resource.Id.BackButton);
            infoButton = view.FindViewById<ImageButton>(Resource.Id.InfoButton);
            categoryCarouselView = view.FindViewById<CarouselView>(Resource.Id.CategorieCarouselView);
            songCarouselView = view.FindViewById<CarouselView>(Resource.Id.SongCarouselView);

            Cyrodor.UI.Android.API.Utils.BitmapUtils.SetScaledBitmapFromResources(
                mainActivity.Resources, cloud01Parallax, size.X, Resource.Drawable.cloud_02);
            Cyrodor.UI.Android.API.Utils.BitmapUtils.SetScaledBitmapFromResources(
                mainActivity.Resources, cloud02Parallax, size.X, Resource.Drawable.cloud_03);
            Cyrodor.UI.Android.API.Utils.BitmapUtils.SetScaledBitmapFromResources(
                mainActivity.Resources, cloud03Parallax, size.X, Resource.Drawable.cloud_04);
            Cyrodor.UI.Android.API.Utils.BitmapUtils.SetScaledBitmapFromResources(
                mainActivity.Resources, vegetationParallax, size.X, Resource.Drawable.vegetation);
            leftArrow = view.FindViewById<ImageView>(Resource.Id.LeftArrow);
            rightArrow = view.FindViewById<ImageView>(Resource.Id.RightArrow);

            categoryCarouselView.Initialize();

            carouselItems = new List<CarouselItemView>();
            // The hider is 37% of screen height and starts at 63%, so it reaches exactly the
            // bottom edge.
            FrameLayout.LayoutParams carouselHiderParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, (int)(size.Y * 0.37f));
            carouselHider.LayoutParameters = carouselHiderParameters;
            carouselHider.SetY(size.Y * CATEGORY_TITLE_HEIGHT_RATIO);

            // Category items are as wide as the screen height minus 20 dp; a 1000 px tall screen
            // at density 2 gives 1000 - 40 = 960.
            categoriesWidth = (int)(size.Y - TypedValue.ApplyDimension(ComplexUnitType.Dip, 20, activity.Resources.DisplayMetrics));
            // One carousel item per category resource, in the application's list order, which is
            // the same order LoadSongs indexes into.
            foreach (var resource in application.CategoriesResourceList)
            {
                var item = new CategoriesItemView(categoryCarouselView.Context, resource.ResourceId, categoriesWidth);
                item.Initialize();
                carouselItems.Add(item);
            }

            categoryCarouselView.SetCarouselMinScale(0.8f);
            categoryCarouselView.AllowFlingSelect(true);
            categoryCarouselView.SetData(carouselItems, categoriesWidth, size.X);
            // In the category list a click selects that category and opens its songs; in the song
            // list any category click goes back. When the category changed, the middle song index
            // is stored and a one-shot layout listener is added so OnGlobalLayout can move the
            // carousels once the new songs are laid out.
            categoryCarouselView.ItemClicked += delegate (object sender, ItemClickEventArgs args)
            {
                if (clickValidator.HasDelayElapsed())
                {
                    if (State == MenuState.CategoryList)
                    {
                        var previousCategoryIndex = LastSelectedCategoryIndex;
                        LastSelectedCategoryIndex = args.Index;
                        if (LastSelectedCategoryIndex != previousCategoryIndex)
                        {
                            lastSelectedSongIndex = songCarouselView.MiddleIndex();
                            mainLayout.ViewTreeObserver.AddOnGlobalLayoutListener(globalLayoutListener);
                        }

                        State = MenuState.SongList;
                    }
                    else
                    {
                        State = MenuState.CategoryList;
                    }
                }
            };
            // Arrows are hidden at once while the carousel animates and faded back in when it
            // stops, unless the song list is shown.
            categoryCarouselView.AnimationStateChanged += delegate (object sender, CarouselAnimationStateChangeEventArgs args)
            {
                AlphaAnimation(args.State == CarouselAnimationState.Animating, false);
            };

            songCarouselView.Initialize();
            // The index is recorded even when the click is throttled, so a later layout or resume
            // returns to the touched song; only an accepted click reaches the item's OnClick.
            songCarouselView.ItemClicked += delegate (object sender, ItemClickEventArgs args)
            {
                lastSelectedSongIndex = args.Index;
                if (clickValidator.HasDelayElapsed())
                {
                    ((SongItemView)sender).OnClick();
                }
            };


            // The gesture detector reports back to the same listener, whose OnTouch decides
            // whether touches on the hider reach the detector at all.
            touchListener = new OnTouchListener(this);
            gestureDetector = new GestureDetector(carouselHider.Context, touchListener);
            carouselHider.SetOnTouchListener(touchListener);

            backButton.Click += delegate (object sender, System.EventArgs args)
            {
                if (clickValidator.HasDelayElapsed())
                {
                    BackButtonClicked();
                }
            };
            infoButton.Click += delegate (object sender, System.EventArgs args) {
                if (clickValidator.HasDelayElapsed())
                {
                    InfoButtonClicked();
                }
            };
        }

        /// <summary>
        /// Clears the hook first so later layout changes do not run InitLayout again, then moves
        /// both carousels to the stored indices without animation.
        /// </summary>
        private void OnFirstLayout(Point size)
        {
            mainLayout.OnLayoutChange = null;
            InitLayout(size);

            categoryCarouselView.MoveToItemIndex(LastSelectedCategoryIndex, false);
            songCarouselView.MoveToItemIndex(lastSelectedSongIndex, false);
        }

        /// <summary>
        /// Rebuilds the song carousel for the category at categoryIndex; an out-of-range index,
        /// such as -1, is logged and replaced by 0. The category is found by key among the package
        /// manager's categories, and each of its packages becomes a SongItemView 63% of screen
        /// height wide, kept in songItemViews for resuming.
        /// </summary>
        private void LoadSongs(int categoryIndex)
        {
            if (0 > categoryIndex || categoryIndex >= application.CategoriesResourceList.Count)
            {
                Stingray.Logging.API.Logs.Critical("LastCategoryIndexValue was out of range, value : " + categoryIndex, "MainMenuActivity");
                categoryIndex = 0;
            }
            string categoryKey = application.CategoriesResourceList[categoryIndex].Key;
            var categories = application.SimplePackageManager.PackageCategoryManagerCollection.GetCategories();
            var packages = application.SimplePackageManager.PackageManager.GetPackagesFromCategory(categories.FirstOrDefault(category => category.Key == categoryKey));

            songItemViews.Clear();

            var songItems = new List<CarouselItemView>();

            Point size = new Point();
            mainActivity.WindowManager.DefaultDisplay.GetSize(size);
            var songViewWidth = (int)(size.Y * CATEGORY_TITLE_HEIGHT_RATIO);
            IWorkerThreadQueue workerQueue = application.Threads.Worker;
            foreach (var item in packages.Select(package => new SongItemView(songCarouselView.Context, (FileInfoAndroid)package.Icon, songViewWidth, package, workerQueue,(MainMenuModel) ViewModel)))
            {
                item.Initialize();
                songItems.Add(item);
                songItemViews.Add(item);
            }
            songCarouselView.SetData(songItems, songViewWidth, size.X);
            ResumeSongItemViews();
        }

        /// <summary>
        /// Removes itself first, so it runs for a single layout pass after a category change, then
        /// snaps both carousels to the stored indices.
        /// </summary>
        public void OnGlobalLayout()
        {
            mainLayout.ViewTreeObserver.RemoveOnGlobalLayoutListener(globalLayoutListener);
            categoryCarouselView.MoveToItemIndex(LastSelectedCategoryIndex, false);
            songCarouselView.MoveToItemIndex(lastSelectedSongIndex, false);
        }

        /// <summary>
        /// Shifts the touch by the current scroll before handing it to the container, since the
        /// container content scrolls under the layout: a touch at y 200 with ScrollY 900 arrives at
        /// 1100. Always returns true, so the event counts as handled.
        /// </summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            e.SetLocation(e.GetX(), e.GetY() + scrollView.ScrollY);
            container.DispatchTouchEvent(e);

            return true;
        }

        public void Dispose()
        {
        }

        private void ResumeSongItemViews()
        {
            foreach (var songItemView in songItemViews)
            {
                songItemView.OnResume();
            }
        }

        /// <summary>
        /// Dismisses an open info dialog, if any, when the page pauses.
        /// </summary>
        public override void Pause()
        {
            base.Pause();
            infoPageDialog?.Dismiss();
        }

        public override void Resume()
        {
            base.Resume();

            if (scrollView.ScrollY > 0 && scrollView.ScrollY < maxScroll)
            {
                var animatedValue = ValueAnimator.OfInt(maxScroll);
                animatedValue.SetDuration(0);
                animatedValue.Start();
            }

            // With no category selected yet, the carousel's middle item is selected, which loads
            // its songs through the property setter; the song index falls back to the middle song
            // the same way.
            if (LastSelectedCategoryIndex == -1)
            {
                LastSelectedCategoryIndex = categoryCarouselView.MiddleIndex();
            }
            if (lastSelectedSongIndex == -1)
            {
                lastSelectedSongIndex = songCarouselView.MiddleIndex();
            }
            // Song item views are told to resume on every page resume.
            ResumeSongItemViews();
        }

    }
}

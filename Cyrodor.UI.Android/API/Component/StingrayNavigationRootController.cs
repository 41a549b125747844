/*
 * Keeps a stack of Android view controllers for one activity, with the top at the end of a list,
 * and shows each controller's view inside a shared container taken from the frame service. Push,
 * pop, insert and root changes hide, destroy and show controllers in step, with optional slide
 * animations carrying them in and out. Push and the pop methods turn user interaction off first.
 * It comes back at once when nothing animates, or from an animation-end handler. Controllers that
 * animate out are destroyed only when their animation ends, through a lookup from animation to
 * controller and the UI thread queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;






using Android.Support.V4.App;
using Android.Views;
using Android.Views.Animations;
using Cyrodor.Threading.Core;
using Cyrodor.UI.Android.API.List;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Android.API.Component
{
    public abstract class StingrayNavigationRootController : IStingrayNavigationController
    {
        public IStingrayViewController TopController
        {
            // Last() throws on an empty stack.
            get{ return viewControllers.Last(); }
        }

        public IUIThreadQueue UiThreadQueue { get; set; }

        public IEnableUserInteraction UserInteraction { get; set; }

        protected IList<ICyrodorAndroidViewController> ViewControllers { get { return viewControllers; } }

        protected FragmentActivity Activity { get; set; }

        protected ViewGroup MainView { get; set; }

        protected ViewGroup ViewContainer { get; set; }

        /// <summary>
        /// Animations that must destroy a controller when they end, each keyed to that controller.
        /// StartAnimation adds entries for DestroyOnEnd and OnAnimationEndDestroy removes them.
        /// </summary>
        private readonly Dictionary<Animation, ICyrodorAndroidViewController> controllerToDestroyLookup =
            new Dictionary<Animation, ICyrodorAndroidViewController>();
        /// <summary>
        /// The stack: index 0 is the root and the last entry is the visible top.
        /// </summary>
        private readonly List<ICyrodorAndroidViewController> viewControllers =
            new List<ICyrodorAndroidViewController>();
        
        /// <summary>
        /// Reads the activity and both views from services, so those services must be ready before
        /// any subclass is built.
        /// </summary>
        protected StingrayNavigationRootController()
        {
            Activity = Service.ActivityService.Service.Activity;

            var frameService = Service.FrameService.Service;
            MainView = frameService.MainView;
            ViewContainer = frameService.ViewContainer;
        }

        /// <summary>
        /// Counts the position from the top. With three controllers, index 0 inserts at 3 as the
        /// new top and index 1 inserts at 2, just under the top. The view joins the container, but
        /// nothing is resumed, hidden or animated.
        /// </summary>
        public void Insert(IStingrayViewController viewController,int insertIndexFromTopOfStack)
        {
            var androidController = (ICyrodorAndroidViewController) viewController;
            viewControllers.Insert(viewControllers.Count - insertIndexFromTopOfStack,androidController);
            ViewContainer.AddView(androidController.DisplayObject);
        }

        public bool IsAlreadyInStack(Type viewType)
        {
            // Matches on each controller's Page, so subclasses of viewType count too.
            return viewControllers.Any(viewController => viewType.IsInstanceOfType(viewController.Page));
        }

        public void Pop(bool animated)
        {
            UserInteraction.EnableUserInteraction = false;

            // A lone root is never popped, and interaction is restored at once.
            if(viewControllers.Count == 1)
            {
                UserInteraction.EnableUserInteraction = true;
                return;
            }

            // The old top slides out left-to-right and is destroyed when that animation ends. The
            // one beneath it is shown and brings interaction back.
            DestroyTopController(animated);
            ShowTopController(animated);
        }   

        /// <summary>
        /// Pops down to the nearest controller whose page is of viewType. It is kept when
        /// excludeDest is false and popped too when it is true. Only the old top animates out; the
        /// ones in between are destroyed at once. Example: [Root, A, B, C] popped to A gives [Root,
        /// A], and with excludeDest gives [Root].
        /// </summary>
        public void PopTo(Type viewType, bool animated, bool excludeDest)
		{
			UserInteraction.EnableUserInteraction = false;

			if (viewControllers.Count == 1)
			{
				UserInteraction.EnableUserInteraction = true;
				return;
			}

			// When the top already matches, only excludeDest causes a one-step pop.
			if (viewType.IsInstanceOfType(TopController.Page))
			{
				if (excludeDest)
				{
					DestroyTopController(animated);
					ShowTopController(animated);
				}
				else
				{
					UserInteraction.EnableUserInteraction = true;
				}
				return;
			}

			DestroyTopController(animated);

			// Walks down from the new top and stops before index 0, so the root is never removed
			// here.
			for (var i = viewControllers.Count - 1; i > 0; i--)
			{
				var viewController = viewControllers[i];

				if (!viewType.IsInstanceOfType(viewController.Page))
				{
					viewControllers.RemoveAt(i);
					viewController.Destroy();
					continue;
				}

				if (excludeDest)
				{
					viewControllers.RemoveAt(i);
					viewController.Destroy();
				}

				ShowTopController(animated);
				return;
			}

			// Reached when nothing above the root matched, so only the root is left to show.
			ShowTopController(animated);
        }
        /// <summary>
        /// Only the top animates out. Every other controller above the root is destroyed top-down
        /// without animation.
        /// </summary>
        public void PopToRoot(bool animated)
        {
            UserInteraction.EnableUserInteraction = false;

            if(viewControllers.Count == 1)
            {
                UserInteraction.EnableUserInteraction = true;
                return;
            }

            DestroyTopController(animated);

            for(var i = viewControllers.Count - 1;i > 0;i--)
            { 
                var controller = viewControllers[i];
                viewControllers.RemoveAt(i);
                controller.Destroy();
            }

            ShowTopController(animated);
        }

        public void Push(IStingrayViewController viewController,bool animated)
        {
            UserInteraction.EnableUserInteraction = false;

            // PushUnique and PushLimitInstances may have taken the root itself off, leaving
            // nothing to hide.
            if (viewControllers.Count > 0)
            {
                HideTopController(animated);
            }

            var androidController = (ICyrodorAndroidViewController) viewController;
            viewControllers.Add(androidController);
            ShowView(androidController);

            if(animated)
            {
                // The old top's out-animation and this in-animation both run right-to-left.
                // Interaction returns when this one ends.
                StartAnimation(androidController,AnimationDirection.RightToLeft, AnimationOptions.InAnim | AnimationOptions.EnableUserInteractionOnEnd);
            }
            else
            {
                UserInteraction.EnableUserInteraction = true;
            }
        }

        /// <summary>
        /// When the push would bring the count of controllers whose page is of viewType above
        /// numberOfAllowedInstancesInStack, this first removes the oldest surplus instances. It
        /// also removes everything stacked between them and the first instance that is kept.
        /// </summary>
        public void PushLimitInstances(Type viewType, IStingrayViewController viewController,int numberOfAllowedInstancesInStack,bool animated)
        {
            var differenceInInstances = (ViewControllers.Count(vc => viewType.IsInstanceOfType(vc.Page))) + 1 - numberOfAllowedInstancesInStack;

            if (differenceInInstances > 0)
            {
                var foundFirstInstance = false;
                var includingTop = false;
                var indexOfFirstInstance = -1;
                var totalRemoveAmount = 0;

                // Example: [Root, A1, X, A2, Y] with two A allowed gives a surplus of 1. A1 and X
                // are destroyed, and the walk breaks at A2. RemoveRange(1, 2) leaves [Root, A2,
                // Y], and the push adds a second A.
                for (var i = 0; i < viewControllers.Count; i++)
                {
                    var currentController = viewControllers[i];

                    if (viewType.IsInstanceOfType(currentController.Page))
                    {
                        if (differenceInInstances == 0)
                        {
                            break;
                        }

                        differenceInInstances--;
                        foundFirstInstance = true;

                        if (indexOfFirstInstance == -1)
                        {
                            indexOfFirstInstance = i;
                        }
                    }

                    if (foundFirstInstance)
                    {
                        // The top is flagged here rather than destroyed, so DestroyTopController
                        // can take it off and destroy it after the range removal.
                        if (i == viewControllers.Count - 1)
                        {
                            includingTop = true;
                        }
                        else
                        {
                            currentController.Destroy();
                        }

                        totalRemoveAmount++;
                    }
                }

                // A range that reaches the end is cut by one, which leaves the top for
                // DestroyTopController. Example: [Root, A1, Y] with one A allowed counts two from
                // index 1 and reaches the end. It removes only A1, then Y is destroyed, leaving
                // [Root].
                viewControllers.RemoveRange(indexOfFirstInstance,
                    (((indexOfFirstInstance + totalRemoveAmount) != viewControllers.Count)
                        ? totalRemoveAmount
                        : totalRemoveAmount - 1));

                if (includingTop)
                {
                    DestroyTopController(false);
                }
            }

            Push(viewController, animated);
        }

        /// <summary>
        /// Replaces the lowest controller whose page is of viewType. That controller is removed and
        /// destroyed without animation, and the new one is pushed with replaceAnimated. Without a
        /// match the push uses animated. Only the first match is taken out.
        /// </summary>
        public void PushUnique(Type viewType, IStingrayViewController viewController,bool animated,bool replaceAnimated)
        {
            var foundVC = viewControllers.FirstOrDefault(vc => viewType.IsInstanceOfType(vc.Page));

            if (foundVC != null)
            {
                // A match below the top is dropped quietly. A matching top goes through
                // DestroyTopController, so Push then hides the controller beneath it.
                if (TopController != foundVC)
                {
                    viewControllers.Remove(foundVC);
                    foundVC.Destroy();
                }
                else
                {
                    DestroyTopController(false);
                }

                Push(viewController,replaceAnimated);
                return;
            }

            Push(viewController, animated);
        }

        /// <summary>
        /// Replaces the whole stack with one controller. With a direction, the old top is taken off
        /// the list first so the loop below does not destroy it. It is paused and animated out,
        /// then destroyed at animation end, while the new root animates in the same direction and
        /// restores interaction. With None, every controller is destroyed at once and interaction
        /// is left as it was.
        /// </summary>
        public void SetRoot(IStingrayViewController viewController,AnimationDirection direction)
        {
            var androidController = (ICyrodorAndroidViewController) viewController;

            if (direction != AnimationDirection.None)
            {
                UserInteraction.EnableUserInteraction = false;

                if(viewControllers.Count > 0)
                {
                    var current = RemoveTop();
                    StartAnimation(current, direction, AnimationOptions.DestroyOnEnd);
                    current.Pause();
                }
            }

            foreach(var controller in viewControllers)
            {
                controller.Destroy();
            }

            // Empties the container so ShowView adds the new root's view fresh.
            ViewContainer.RemoveAllViews();
            viewControllers.Clear();

            viewControllers.Add(androidController);
            ShowView(androidController);

            if(direction != AnimationDirection.None)
            {
                StartAnimation(androidController,direction,AnimationOptions.InAnim | AnimationOptions.EnableUserInteractionOnEnd);
            }
        }

        /// <summary>
        /// InAnim picks the entering animation resource instead of the leaving one. The other two
        /// flags attach end handlers.
        /// </summary>
        [Flags]
        protected enum AnimationOptions
        {
            None                                = 0,
            InAnim                              = 1 << 0,
            EnableUserInteractionOnEnd          = 1 << 1,
            DestroyOnEnd                        = 1 << 2
        }
        
        /// <summary>
        /// Loads the resource id given by GetAnimation, hooks the end handlers that the options ask
        /// for, and starts the animation on the controller's view. The returned animation is the
        /// key held in the destroy lookup.
        /// </summary>
        protected virtual Animation StartAnimation(ICyrodorAndroidViewController controller,
            AnimationDirection direction,AnimationOptions options)
		{
            var anim = AnimationUtils.LoadAnimation(Activity,GetAnimation(direction,
                options.HasFlag(AnimationOptions.InAnim)));
			
			if(options.HasFlag(AnimationOptions.DestroyOnEnd))
            {
                controllerToDestroyLookup.Add(anim,controller);
                anim.AnimationEnd += OnAnimationEndDestroy;
            }
			
			if(options.HasFlag(AnimationOptions.EnableUserInteractionOnEnd))
            {
                anim.AnimationEnd += OnAnimationEndEnableUserInteraction;
            }

            controller.DisplayObject.StartAnimation(anim);
            return anim;
		}

	    /// <summary>
	    /// Slides the top out right-to-left, then hides it. It stays in the list, is not destroyed,
	    /// and interaction is left unchanged.
	    /// </summary>
	    protected void HideTopController(bool animated)
	    {
	        var controller = TopAndroidController;

	        if(animated)
	        {
	            StartAnimation(controller,AnimationDirection.RightToLeft, AnimationOptions.None);
	        }

            controller.Hide();
	    }

        /// <summary>
        /// Supplies the animation resource id for a direction, either entering (true) or leaving
        /// (false).
        /// </summary>
        protected abstract int GetAnimation(AnimationDirection direction,bool inAnim);

        private ICyrodorAndroidViewController TopAndroidController
        {
            get { return viewControllers.Last(); }
        }

        /// <summary>
        /// Takes the top off the list. When animated, it slides out left-to-right, is paused, and
        /// is destroyed only at animation end. Otherwise it is hidden and destroyed at once.
        /// </summary>
        private void DestroyTopController(bool animated)
        {
            var controller = RemoveTop();
         
			if(animated)
			{
				StartAnimation(controller, AnimationDirection.LeftToRight, AnimationOptions.DestroyOnEnd);
			}
		
			controller.Hide();
			
			if(animated)
			{
				controller.Pause();
			}
			else
			{
				controller.Destroy();
			}
        }

	    private void OnAnimationEndDestroy(object sender, Animation.AnimationEndEventArgs animationEndEventArgs) 
        {
            // Unsubscribes first, so the handler runs once per animation. Destroy is queued on the
            // UI thread instead of running inside the callback.
            animationEndEventArgs.Animation.AnimationEnd -= OnAnimationEndDestroy;
            ICyrodorAndroidViewController controller;

            if (controllerToDestroyLookup.TryGetValue(animationEndEventArgs.Animation, out controller))
            {
                controllerToDestroyLookup.Remove(animationEndEventArgs.Animation);
                UiThreadQueue.Post(controller.Destroy);
            }
        }

        private void OnAnimationEndEnableUserInteraction(object sender, Animation.AnimationEndEventArgs animationEndEventArgs)
        {
            animationEndEventArgs.Animation.AnimationEnd -= OnAnimationEndEnableUserInteraction;
            UserInteraction.EnableUserInteraction = true;
        }

	    private ICyrodorAndroidViewController RemoveTop()
	    {
	        var controller = TopAndroidController;
	        viewControllers.RemoveAt(viewControllers.Count - 1);
	        return controller;
	    }

		/// <summary>
		/// The new top enters left-to-right, the reverse of Push. Without animation, interaction
		/// comes back at once.
		/// </summary>
		private void ShowTopController(bool animated)
		{
			var top = TopAndroidController;
			ShowView(top);
			
			if(animated)
			{
				StartAnimation(top, AnimationDirection.LeftToRight,AnimationOptions.InAnim | AnimationOptions.EnableUserInteractionOnEnd);
			}
			else
			{
				UserInteraction.EnableUserInteraction = true;
			}
		}

        private void ShowView(ICyrodorAndroidViewController ctrl)
		{
		    var view = ctrl.DisplayObject;

			// A view with no parent, such as a new one or one cleared by SetRoot, is added to the
			// container. A view still in it, such as a hidden top, is made visible. The controller
			// is resumed either way.
			if(view.Parent == null)
			{
                ViewContainer.AddView(view);
			}
			else
			{
                view.Visibility = ViewStates.Visible;
			}
		    ctrl.Resume();
		}
    }
}

/*
 * Android side of the split page: CreatePageContainer builds a full-screen SplitLayout and stores
 * it and its main and detail containers through typed properties that cast the base class's object
 * fields. Pages are added and cleared as child views. The detail pane is revealed either at once
 * by ResizeMainView or by AnimateDetailPage, which animates the layout's current width toward
 * WantedMainWidth.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content.Res;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Cyrodor.UI.Android.API.Animations;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Component;
using System;

namespace Cyrodor.UI.Android.API.Behaviour
{
    public class SplitPageBehaviourAndroid : SplitPageBaseBehaviour
    {
        /// <summary>
        /// The getters cast the base class's object properties, so they hold the SplitLayout's
        /// views only after CreatePageContainer has stored them.
        /// </summary>
        private ViewGroup MainContainerView
        {
            get
            {
                return (ViewGroup)MainContainerObject;
            }

            set
            {
                MainContainerObject = value;
            }
        }

        private ViewGroup DetailContainerView
        {
            get
            {
                return (ViewGroup)DetailContainerObject;
            }

            set
            {
                DetailContainerObject = value;
            }
        }

        private SplitLayout NativeView
        {
            get
            {
                return (SplitLayout)NativeObject;
            }

            set
            {
                NativeObject = value;
            }
        }

        protected override void AddPageToContainer(object pageContainer, IStingrayPage page)
        {
            ((ViewGroup)pageContainer).AddView((ViewGroup)page.NativeObject);
        }

        protected override void AnimateDetailPage()
        {
            // The animation is started on the main container but resizes the SplitLayout, starting
            // from the main container's measured width and decelerating over TransitionDuration.
            MainContainerView.StartAnimation(
                new ResizeWidthAnimation(NativeView, MainContainerView.Width, NativeView.WantedMainWidth)
                {
                    Duration = TransitionDuration,
                    Interpolator = new DecelerateInterpolator()
                });
        }

        protected override void CleanPageContainer(object pageContainer)
        {
            ((ViewGroup)pageContainer).RemoveAllViews();
        }

        protected override object CreateNativeView(object pageContainer, String pageId)
        {
            return CyrodorUIViewController.CreatePageLabelLayout(ActivityService.Service.Activity, pageId);
        }

        protected override void CreatePageContainer()
        {
            var activity = ActivityService.Service.Activity;
            var splitLayout = new SplitLayout(activity)
            {
                LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            // Passes SizeOptions and MainViewRatio as they stand now, so values changed after this
            // call are not handed to the layout here.
            splitLayout.SetLayoutOptions(SizeOptions, MainViewRatio);

            NativeView = splitLayout;
            MainContainerView = splitLayout.MainContainerView;
            DetailContainerView = splitLayout.DetailContainerView;
        }

        protected override bool PageContainerHidden(object pageContainer)
        {
            // Only Gone counts as hidden; an Invisible container is reported as shown.
            return ((ViewGroup)pageContainer).Visibility == ViewStates.Gone;
        }

        protected override void ResizeMainView()
        {
            DetailContainerView.Visibility = ViewStates.Visible;
            // Jumps straight to the target width, the instant counterpart of AnimateDetailPage.
            NativeView.CurrentWidth = NativeView.WantedMainWidth;
            NativeView.RequestLayout();
        }

        protected override void SetParameters()
        {
            MainViewSize = 300;
            SizeOptions = SplitViewSizeOptions.FixWidth;
        }
    }
}

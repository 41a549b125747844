/*
 * Android side of the view selector: selector views are stacked as equal-height rows in one
 * container, and a tween engine animates them. ExpandSelectedPage slides rows above the chosen one
 * off the top, moves the chosen row to the top, shifts later rows with it while fading them, and
 * fades the selected page in below it; AnimateSelectorViewsIn returns every row to its slot. Every
 * tween started is kept in a list so CleanTweens can kill unfinished ones before the next
 * sequence, keeping two tweens from driving the same view.
 */
using Android.Views;
using Android.Widget;
using Cyrodor.UI.Android.API.Animations;
using Cyrodor.UI.Android.API.Component;
using Cyrodor.UI.Android.API.Service;
using Cyrodor.UI.Android.API.Views.Pager;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Behaviour;
using Cyrodor.UI.Core.Component;
using System;
using System.Collections.Generic;
using System.Linq;
using TweenEngine;

namespace Cyrodor.UI.Android.API.Behaviour
{
    public class ViewSelectorBehaviourAndroid : ViewSelectorBaseBehaviour
    {
        /// <summary>
        /// Length of the page fade-in, passed to the tween engine in the same units as the 0.3 used
        /// for row moves.
        /// </summary>
        private const float FADE_ANIMATION_DURATION = 0.2f;

        private ViewGroup UISelectorViewsContainer
        {
            get
            {
                return (ViewGroup)SelectorViewsContainer;
            }
        }

        /// <summary>
        /// Valid only while SelectedPage is set and its native object is an Android View.
        /// </summary>
        private View SelectedPageNativeView
        {
            get
            {
                return (View)SelectedPage.NativeObject;
            }
        }

        private readonly List<Tween> tweenAnimationList;

        private readonly IStingrayTweenSystem tweenSystem;

        /// <summary>
        /// Row pitch in pixels, set by AddSelectorViewToContainer and reused as tween targets and
        /// as the selected page's top offset.
        /// </summary>
        private int selectorViewHeight;

        public ViewSelectorBehaviourAndroid(
            IMultipleSelectable model,
            Func<IStingrayViewSelector> selectorViewCreationFunction,
            Func<ISelectable, StingrayPage> subViewCreationFunction):
            base(model, selectorViewCreationFunction, subViewCreationFunction)
        {
            // Registers accessors so the shared tween system can drive the position and alpha of
            // CyrodorViewSelector and the alpha of StingrayPage.
            tweenSystem = StingrayTweenSystem.GetTweenSystemInstance();
            var selectorViewAccessor = new SelectorViewAccessor();
            tweenSystem.RegisterAccessor(typeof(CyrodorViewSelector), selectorViewAccessor);
            var selectedViewAccessor = new SelectedViewAccessor();
            tweenSystem.RegisterAccessor(typeof(StingrayPage), selectedViewAccessor);
            tweenAnimationList = new List<Tween>();
        }

        protected override void AddSelectorViewToContainer(IStingrayViewSelector selectorView, int index)
        {
            // Rounded share of the container height per row; the last row absorbs the rounding
            // error. With height 1000 and 6 views, rows are 167, 6 × 167 = 1002, so missing is -2
            // and the last row gets 165.
            selectorViewHeight = (int)Math.Round((double)UISelectorViewsContainer.Height / SelectableModel.Views.Count);
            var viewHeight = selectorViewHeight;
            var missingHeight = UISelectorViewsContainer.Height - SelectableModel.Views.Count * selectorViewHeight;
            if (missingHeight != 0 && index == SelectableModel.Views.Count - 1)
            {
                viewHeight += missingHeight;
            }

            // Rows sit at a top margin of index times the row pitch, which is the Y the tweens
            // later return them to.
            UISelectorViewsContainer.AddView((CyrodorViewSelector)selectorView,
                new FrameLayout.LayoutParams(
                    ViewGroup.LayoutParams.MatchParent, viewHeight, GravityFlags.Top)
                    {
                        TopMargin = index * selectorViewHeight
                    });
        }

        protected override void AnimateSelectorViewsIn()
        {
            CleanTweens();
            for (var index = 0; index < ViewSelectorList.Count; index++)
            {
                var selectorView = (CyrodorViewSelector)ViewSelectorList[index];
                // Returns each row to its layout slot at full opacity; clicks come back through
                // the alpha tween's callback, undoing the disabling done in ExpandSelectedPage.
                var positionTween = Tween.To(selectorView, SelectorViewAccessor.TRANSLATION_TWEEN_TYPE, 0.3f)
                    .Target(index * selectorViewHeight)
                    .Ease(Equations.Quad.OUT);
                tweenAnimationList.Add(positionTween);
                tweenSystem.AddTween(positionTween);

                var alphaTween = Tween.To(selectorView, SelectorViewAccessor.ALPHA_TWEEN_TYPE, 0.3f)
                    .Target(1f)
                    .Ease(Equations.Quad.OUT)
                    .SetCallback((trigger) => selectorView.Clickable = true);
                tweenAnimationList.Add(alphaTween);
                tweenSystem.AddTween(alphaTween);
            }
        }

        protected override void ClearSelectorViews()
        {
            CleanTweens();
            // Tweens are stopped and every row is hidden before the base class clears its own
            // state.
            foreach (var selectorView in ViewSelectorList)
            {
                ((CyrodorViewSelector)selectorView).Visibility = ViewStates.Gone;
            }
            base.ClearSelectorViews();
        }

        protected override void ExpandSelectedPage(int pageIndex)
        {
            CleanTweens();

            // Becomes true once the selected index is passed, splitting rows into those above and
            // those below it.
            var isSelected = false;
            for (var index = 0; index < ViewSelectorList.Count; index++)
            {
                var selectorView = (CyrodorViewSelector)ViewSelectorList[index];
                if (index == pageIndex)
                {
                    SelectedPageNativeView.Alpha = 0;
                    // The page is added once, below the top row, with the container height minus
                    // one row; later expansions reuse it because RemoveSelectedPageFromContainer
                    // only hides it.
                    if (SelectedPageNativeView.Parent == null)
                    {
                        UISelectorViewsContainer.AddView(SelectedPageNativeView,
                            new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                UISelectorViewsContainer.Height - selectorViewHeight)
                            {
                                TopMargin = selectorViewHeight
                            });
                    }

                    SelectedPageNativeView.Visibility = ViewStates.Visible;

                    // The chosen row moves to Y 0 and back to full opacity.
                    var viewSelectorPositionTween = Tween.To(selectorView, SelectorViewAccessor.TRANSLATION_TWEEN_TYPE, 0.3f)
                        .Target(0)
                        .Ease(Equations.Quad.OUT);
                    tweenAnimationList.Add(viewSelectorPositionTween);
                    tweenSystem.AddTween(viewSelectorPositionTween);

                    var viewSelectorAlphaTween = Tween.To(selectorView, SelectorViewAccessor.ALPHA_TWEEN_TYPE, 0.3f)
                        .Target(1)
                        .Ease(Equations.Quad.OUT);
                    tweenAnimationList.Add(viewSelectorAlphaTween);
                    tweenSystem.AddTween(viewSelectorAlphaTween);

                    SelectedPageNativeView.Clickable = false;

                    // The 0.3 delay matches the row move duration, so the page fades in after the
                    // rows settle and only then becomes clickable.
                    var pageAlphaTween = Tween.To(SelectedPage, SelectedViewAccessor.ALPHA_TWEEN_TYPE, FADE_ANIMATION_DURATION)
                        .Delay(0.3f)
                        .Target(1f)
                        .Ease(Equations.Quad.OUT)
                        .SetCallback((trigger) => SelectedPageNativeView.Clickable = true);
                    tweenAnimationList.Add(pageAlphaTween);
                    tweenSystem.AddTween(pageAlphaTween);

                    isSelected = true;
                }
                else if (!isSelected)
                {
                    selectorView.Clickable = false;
                    // Rows above the chosen one go to minus their own height, just above the
                    // container's top edge, and stop taking clicks.
                    var positionTween = Tween.To(selectorView, SelectorViewAccessor.TRANSLATION_TWEEN_TYPE, 0.3f)
                        .Target(-selectorView.Height)
                        .Ease(Equations.Quad.OUT);
                    tweenAnimationList.Add(positionTween);
                    tweenSystem.AddTween(positionTween);
                }
                else
                {
                    selectorView.Clickable = false;
                    // Later rows keep their spacing relative to the chosen row, which is now at 0:
                    // with pageIndex 1, row 3 and height 200 the target is 2 × 200 = 400, while
                    // the row fades out.
                    var positionTween = Tween.To(selectorView, SelectorViewAccessor.TRANSLATION_TWEEN_TYPE, 0.3f)
                        .Target((index - pageIndex) * selectorView.Height)
                        .Ease(Equations.Quad.OUT);
                    tweenAnimationList.Add(positionTween);
                    tweenSystem.AddTween(positionTween);

                    var alphaTween = Tween.To(selectorView, SelectorViewAccessor.ALPHA_TWEEN_TYPE, 0.3f)
                        .Target(0)
                        .Ease(Equations.Quad.OUT);
                    tweenAnimationList.Add(alphaTween);
                    tweenSystem.AddTween(alphaTween);
                }
            }
        }

        protected override void RemoveSelectedPageFromContainer()
        {
            SelectedPageNativeView.Visibility = ViewStates.Gone;
        }

        private void CleanTweens()
        {
            // Only unfinished tweens are killed, but the list is emptied either way.
            foreach (var activeTween in tweenAnimationList.Where(tween => !tween.IsFinished()))
            {
                activeTween.Kill();
            }

            tweenAnimationList.Clear();
        }

        /// <summary>
        /// Tween type 0 drives the view's Y and any other type its alpha; GetValues returns 1
        /// because each type carries a single value.
        /// </summary>
        private class SelectorViewAccessor : TweenAccessor<CyrodorViewSelector>
        {
            public const int TRANSLATION_TWEEN_TYPE = 0;
            public const int ALPHA_TWEEN_TYPE = 1;

            public override int GetValues(CyrodorViewSelector target, int tweenType, float[] returnValues)
            {
                if (tweenType == TRANSLATION_TWEEN_TYPE)
                {
                    returnValues[0] = target.GetY();
                }
                else
                {
                    returnValues[0] = target.Alpha;
                }

                return 1;
            }

            public override void SetValues(CyrodorViewSelector target, int tweenType, float[] newValues)
            {
                if (tweenType == TRANSLATION_TWEEN_TYPE)
                {
                    // Y is truncated to whole pixels before it is set.
                    target.SetY((int)newValues[0]);
                }
                else
                {
                    target.Alpha = newValues[0];
                }
            }
        }

        private class SelectedViewAccessor : TweenAccessor<StingrayPage>
        {
            public const int ALPHA_TWEEN_TYPE = 1;

            /// <summary>
            /// The tween type is ignored; only the page's native view alpha is read or written.
            /// </summary>
            public override int GetValues(StingrayPage target, int tweenType, float[] returnValues)
            {
                returnValues[0] = ((View)target.NativeObject).Alpha;
                return 1;
            }

            public override void SetValues(StingrayPage target, int tweenType, float[] newValues)
            {
                ((View)target.NativeObject).Alpha = newValues[0];
            }
        }
    }
}

/*
 * A view controller whose displayed view is the native object of a SplitPageBehaviourAndroid.
 * CreateViewController runs the base setup first, then creates that behaviour for the page,
 * attaches it and calls OnCreate. OnDestroy empties the displayed view and removes it from its
 * parent.
 */
namespace Cyrodor.UI.Android.API.Component
{
    using global::Android.OS;
    using global::Android.Views;
    using Behaviour;
    using Service;
    using Utils;
    using Core.Behaviour;
    using Core.Component;

    public class StingrayUISplitViewController : StingrayUIViewController, IStingraySplitViewController
    {
        /// <summary>
        /// Null until CreateViewController has created the split behaviour.
        /// </summary>
        public override View DisplayObject => (View)SplitPageBehaviour?.NativeObject;

        public SplitPageBaseBehaviour SplitPageBehaviour { get; set; }

        /// <summary>
        /// Requires CreateViewController to have run, since SplitPageBehaviour is used without a
        /// null check.
        /// </summary>
        public void SetDetailPage(IStingrayPage detailPage, bool animated)
        {
            SplitPageBehaviour.SetDetailPage(detailPage, animated);
        }

        /// <summary>
        /// The base call must come first because the behaviour's MainPage is taken from Page, which
        /// that setup provides.
        /// </summary>
        public override void CreateViewController(IStingrayPage page, IStingrayHeader stingrayHeader)
        {
            base.CreateViewController(page, stingrayHeader);
            SplitPageBehaviour = new SplitPageBehaviourAndroid()
            {
                MainPage = this.Page
            };

            this.Page.AddBehaviour(SplitPageBehaviour);
            SplitPageBehaviour.OnCreate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ((ViewGroup)DisplayObject).RemoveAllViews();
            (DisplayObject?.Parent as ViewGroup)?.RemoveView(DisplayObject);
        }
    }
}

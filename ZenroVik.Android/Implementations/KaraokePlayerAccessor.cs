/*
 * Lets TweenEngine animate a karaoke player's opacity and vertical position. The accessor reads
 * and writes one float per tween type through IKaraokePlayerAnimatable, and the two classes below
 * apply that value to a single Android view or to a group of views. In a group, reads come only
 * from the first view while writes go to every view, so the whole group starts from the first
 * view's value.
 */
using System.Collections.Generic;
using TweenEngine;

namespace ZenroVik.Android.Implementations
{
    public class KaraokePlayerAccessor : TweenAccessor<IKaraokePlayerAnimatable>
    {
        public const int ALPHA_TWEEN_TYPE = 1;
        public const int YTRANSLATION_TWEEN_TYPE = 2;

        public override int GetValues(IKaraokePlayerAnimatable target, int tweenType, float[] returnValues)
        {
            switch(tweenType)
            {
                case ALPHA_TWEEN_TYPE:
                    returnValues[0] = target.Alpha;
                    break;

                case YTRANSLATION_TWEEN_TYPE:
                    returnValues[0] = target.Y;
                    break;
            }

            // Always reports one value, even for a tween type other than the two constants; in
            // that case returnValues[0] keeps whatever the caller put there.
            return 1; 
        }

        public override void SetValues(IKaraokePlayerAnimatable target, int tweenType, float[] newValues)
        {
            switch(tweenType)
            {
                case ALPHA_TWEEN_TYPE:
                    target.Alpha = newValues[0];
                    break;

                case YTRANSLATION_TWEEN_TYPE:
                    target.Y = newValues[0];
                    break;
            }
        }
    }

    public class KaraokePlayerAnimatable : IKaraokePlayerAnimatable
    {
        readonly global::Android.Views.View target;

        public float Alpha
        {
            get
            {
                return this.target.Alpha;
            }
            set
            {
                this.target.Alpha = value;
            }
        }

        public float Y
        {
            get
            {
                return this.target.GetY();
            }
            set
            {
                // SetY moves the view by changing its translation, so its layout position stays as
                // it was.
                this.target.SetY(value);    
            }
        }

        public KaraokePlayerAnimatable(global::Android.Views.View target)
        {
            this.target = target;
        }
    }

    public class KaraokePlayerAnimatables : IKaraokePlayerAnimatable
    {
        readonly global::Android.Views.View mainView;
        readonly IList<global::Android.Views.View> targets;

        public float Alpha
        {
            get
            {
                return this.mainView.Alpha;
            }
            set
            {
                foreach (var v in targets)
                {
                    v.Alpha = value;
                }
            }
        }

        public float Y
        {
            get
            {
                return this.mainView.GetY();
            }
            set
            {
                foreach (var v in targets)
                {
                    v.SetY(value);
                }
            }
        }

        public KaraokePlayerAnimatables(IList<global::Android.Views.View> targets)
        {
            // The first element becomes the view the getters read, so an empty list fails here.
            // The list itself is stored rather than copied, so views added to it later still
            // receive writes.
            this.mainView = targets[0];
            this.targets = targets;
        }
    }
}

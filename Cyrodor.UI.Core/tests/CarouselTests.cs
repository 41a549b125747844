/*
 * xUnit tests for StingrayCarousel, driven through a bridge that records content positions and
 * items that keep the last scale they were given. The fixture lays out five items 100 wide, so
 * content positions run from 0 to 400 and item i is centred at i * 100. Snap and tap animations
 * run through the process-wide tween system, whose UI callbacks go to a test queue that the tests
 * pump until the carousel reports Stopped. The tests cover scroll position and scaling, the eased
 * snap at the end of a move, and tap handling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cyrodor.UI.Core.Carousel;
using TweenEngine;
using Xunit;

namespace Cyrodor.UI.Core.Tests
{
    public class CarouselTests
    {
        /// <summary>
        /// The tween system is one for the process, so its queue is shared by these tests.
        /// </summary>
        private static readonly TestQueue queue = new TestQueue();

        private readonly TestBridge bridge = new TestBridge();
        private readonly StingrayCarousel carousel;
        private readonly List<CarouselAnimationState> states = new List<CarouselAnimationState>();

        public CarouselTests()
        {
            IStingrayTweenSystem tweenSystem = StingrayTweenSystem.GetTweenSystemInstance();
            // Tween callbacks reach the carousel only when the test runs this queue.
            tweenSystem.UIThreadQueue = queue;

            carousel = new StingrayCarousel { CarouselBridge = bridge, ItemWidth = 100, TweenSystem = tweenSystem };
            for (int i = 0; i < 5; i++)
            {
                carousel.CarouselItems.Add(new TestItem());
            }
            // Must follow adding the items, so sizes are computed for all five.
            carousel.InitializeItemSize();
            carousel.AnimationStateChanged += (sender, args) => states.Add(args.State);
        }

        [Fact]
        public void ScrollingMovesTheContentAndScalesTheItemsAround()
        {
            carousel.ScrollTo(250);

            Assert.Equal(250, bridge.Positions.Last());
            // Active item is 250 / 100 = 2, rounded down.
            Assert.Equal(2, carousel.ActiveItemPosition);
            // Half-way between items 2 and 3, both are half-way between full and minimum size.
            Assert.Equal(new[] { 0.75f, 0.75f, 0.875f, 0.875f, 0.75f }, Scales());

            carousel.ScrollTo(1000);
            // Scrolling is clamped to the last item: (5 - 1) * 100 = 400.
            Assert.Equal(400, bridge.Positions.Last());
            Assert.Equal(1f, Scales()[4]);
        }

        [Fact]
        public void EndOfAMoveSnapsToTheNearestItemWithAnEasedTween()
        {
            carousel.ScrollTo(160);
            var watch = Stopwatch.StartNew();
            // 160 is nearest to item 2, so the move snaps 40 px forward to 200.
            carousel.EndMove(160);

            // After a fifth of the half second, the cubic ease-out is well ahead of an even pace.
            Thread.Sleep(100);
            queue.RunDue();
            long elapsedMs = watch.ElapsedMilliseconds;
            // The lower bound is where an even pace over the 40 px would be after the elapsed
            // time, plus 1; the upper bound is the target.
            Assert.InRange(bridge.Positions.Last(), 160 + 40 * elapsedMs / 500f + 1, 200);

            // The tween calls back on completion, which ends the animation.
            Assert.True(queue.Pump(() => carousel.AnimationState == CarouselAnimationState.Stopped));
            Assert.Equal(200, bridge.Positions.Last());
            Assert.Equal(2, carousel.ActiveItemPosition);
            Assert.Equal(new[] { 0.75f, 0.75f, 1f, 0.75f, 0.75f }, Scales());
            // One change into Animating and one back to Stopped, with nothing in between.
            Assert.Equal(new[] { CarouselAnimationState.Animating, CarouselAnimationState.Stopped }, states);
        }

        [Fact]
        public void TapSelectsTheCentreItemOrMovesOneItemAside()
        {
            var clicks = new List<KeyValuePair<object, int>>();
            carousel.ItemClicked += (sender, args) => clicks.Add(new KeyValuePair<object, int>(sender, args.Index));
            // False places the carousel at 200 without a tween.
            carousel.MoveToItemIndex(2, false);

            // This tap falls on the centre item, so it is clicked with its index and nothing
            // animates.
            carousel.SingleTap(200, 10);
            Assert.Equal(new KeyValuePair<object, int>(carousel.CarouselItems[2], 2), clicks.Single());
            Assert.Equal(CarouselAnimationState.Stopped, carousel.AnimationState);

            // This tap falls beside the centre, so the carousel animates one item over, from 200
            // to 300, and raises no click.
            carousel.SingleTap(200, 60);
            Assert.True(queue.Pump(() => carousel.AnimationState == CarouselAnimationState.Stopped));
            Assert.Equal(300, bridge.Positions.Last());
            Assert.Single(clicks);
        }

        private float[] Scales()
        {
            return carousel.CarouselItems.Select(item => ((TestItem)item).Scale).ToArray();
        }

        private class TestBridge : ICarouselBridge
        {
            public List<int> Positions { get; } = new List<int>();

            /// <summary>
            /// The bridge stands for its own view.
            /// </summary>
            public object View => this;

            /// <summary>
            /// Every position the carousel sets is kept, in order.
            /// </summary>
            public void SetContentPosition(int x) => Positions.Add(x);
        }

        private class TestItem : ICarouselItem
        {
            public float Scale { get; private set; }

            public bool WaitingForAnim { get; set; }

            public void OnAnimDone()
            {
            }

            public void OnClick()
            {
            }

            public void SetScale(float scaleValue) => Scale = scaleValue;
        }
    }
}

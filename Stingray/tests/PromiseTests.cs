/*
 * Tests the order in which Promise runs its handlers. On Fulfill it runs the OnThen handlers and
 * then OnAlways; on Fail it runs the OnOtherwise handlers and then OnAlways, whatever order they
 * were added in. Handlers added after the promise settled run at once with the stored value or
 * error, and only those for the outcome that happened.
 */
using System.Collections.Generic;
using Stingray.Utils.API;
using Xunit;

namespace Stingray.Utils.Tests
{
    public class PromiseTests
    {
        [Fact]
        public void FulfilRunsThenBeforeAlwaysAndLateHandlersAtOnce()
        {
            var calls = new List<string>();
            var promise = new Promise<int, StingrayVoid>();
            // OnAlways is added first yet runs after OnThen, so the order follows the outcome, not
            // the order of subscription.
            promise.OnAlways += () => calls.Add("always");
            promise.OnThen += value => calls.Add("then " + value);
            promise.OnOtherwise += error => calls.Add("otherwise");

            promise.Fulfill(7);
            Assert.Equal(new[] { "then 7", "always" }, calls);

            // Added after settling, as ServerInfo does with a cached time: run at once, and only
            // the handlers of the outcome.
            calls.Clear();
            promise.OnThen += value => calls.Add("late then " + value);
            promise.OnOtherwise += error => calls.Add("late otherwise");
            promise.OnAlways += () => calls.Add("late always");
            // The promise is already fulfilled, so this Fail runs nothing: no otherwise entry
            // appears, and the late handlers still see the value 7.
            promise.Fail(null);
            Assert.Equal(new[] { "late then 7", "late always" }, calls);
        }

        [Fact]
        public void FailRunsOtherwiseBeforeAlways()
        {
            var calls = new List<string>();
            var promise = new Promise<string, int>();
            promise.OnThen += value => calls.Add("then");
            promise.OnAlways += () => calls.Add("always");
            promise.OnOtherwise += error => calls.Add("otherwise " + error);

            promise.Fail(404);
            // Added after Fail, so it runs at once with 404; the OnThen handler never runs.
            promise.OnOtherwise += error => calls.Add("late otherwise " + error);

            Assert.Equal(new[] { "otherwise 404", "always", "late otherwise 404" }, calls);
        }
    }
}

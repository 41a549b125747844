/*
 * Tests Binding over a NotifyProperty model. Bind calls its handler once straight away with the
 * current value and an empty old value, then with the old and new values on each change of that
 * property only, and stops after Dispose. BindCollection also follows the list's own
 * CollectionChanged events and moves over to the new list when the property is replaced.
 */
using System.Collections.Generic;
using Stingray.Utils.API;
using Xunit;

namespace Stingray.Utils.Tests
{
    public class BindingTests
    {
        [Fact]
        public void BindReportsTheCurrentValueThenOldAndNewValues()
        {
            var model = new SongsModel { Status = "loading" };
            var calls = new List<string>();

            using (var binding = new Binding(model))
            {
                // The first call passes a null old value, which concatenates to the expected
                // ">loading". Changing Songs does not call this handler.
                binding.Bind<ISongsModel, string>(m => m.Status, (old, value) => calls.Add(old + ">" + value));
                model.Status = "ready";
                model.Songs = new StingrayList<string>().AsReadOnly();
            }
            // The using block has disposed the binding, so this change reaches no handler.
            model.Status = "gone";

            Assert.Equal(new[] { ">loading", "loading>ready" }, calls);
        }

        [Fact]
        public void CollectionBindingFollowsTheListAndItsReplacement()
        {
            var first = new StingrayList<string>();
            var model = new SongsModel { Songs = first.AsReadOnly() };
            var changes = new List<(IReadOnlyStingrayList<string> Old, IReadOnlyStingrayList<string> Value)>();
            int reloads = 0;
            var binding = new Binding(model);
            binding.BindCollection<ISongsModel, IReadOnlyStingrayList<string>>(m => m.Songs, (old, value) => changes.Add((old, value)));
            // Two bindings on the same property: one gets old and new values, the other a plain
            // reload action, and both see every event.
            binding.BindCollection<ISongsModel>(m => m.Songs, () => reloads++);

            first.Add("a");
            // changes[0] is the call BindCollection makes at once. Adding to the list gives
            // changes[1], where the old and new values are both the current list.
            Assert.Equal((model.Songs, model.Songs), changes[1]);

            IReadOnlyStingrayList<string> firstView = model.Songs;
            var second = new StingrayList<string>();
            model.Songs = second.AsReadOnly();
            Assert.Equal((firstView, model.Songs), changes[2]);

            // The replaced list is no longer followed.
            first.Add("b");
            second.Add("c");
            // The count of 4 is the initial call, add a, the replacement, and add c; the add of b
            // to the old list is not reported. reloads counts the same four events.
            Assert.Equal(4, changes.Count);
            Assert.Equal(4, reloads);

            binding.Dispose();
            second.Add("d");
            // Dispose unhooks the list events as well as the property.
            Assert.Equal(4, reloads);
        }

        public interface ISongsModel
        {
            string Status { get; }

            IReadOnlyStingrayList<string> Songs { get; }
        }

        private class SongsModel : NotifyProperty, ISongsModel
        {
            public string Status
            {
                get { return status; }
                set
                {
                    status = value;
                    // Raised on every set, including one with an equal value.
                    NotifyPropertyChanged("Status");
                }
            }

            public IReadOnlyStingrayList<string> Songs
            {
                get { return songs; }
                set
                {
                    songs = value;
                    NotifyPropertyChanged("Songs");
                }
            }

            private IReadOnlyStingrayList<string> songs;
            private string status;
        }
    }
}

/*
 * Keeps timeline items in insertion order for enumeration and indexed by Id for direct lookup;
 * GetItems returns, in that order, the items whose time window contains a timestamp.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Kml.Player
{
    ///<summary>
    /// This class describes the whole timeline of the lines to orchestrate the lyrics, the ball, etc.
    ///</summary>
    public class Timeline : IEnumerable<TimelineItem>
    {
        readonly List<TimelineItem> items = new List<TimelineItem>();
        readonly Dictionary<int, TimelineItem> map = new Dictionary<int, TimelineItem>();

        public void Add(TimelineItem item)
        {
            items.Add(item);
            // Ids must be unique: a repeated Id makes Dictionary.Add throw ArgumentException.
            map.Add(item.Id, item);
        }

        public IEnumerator<TimelineItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public TimelineItem GetItem(int lineId)
        {
            // An unknown Id throws KeyNotFoundException.
            return map[lineId];
        }

        public List<TimelineItem> GetItems(int timestamp)
        {
            return items
                    .Where(item => item.CanUpdate(timestamp))
                    .ToList();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Carries the index of the carousel item selected by tap or fling.
 */
using System;
namespace Cyrodor.UI.Core.Carousel
{
    public class ItemClickEventArgs : EventArgs
    {
        public int Index { get; set; }
    }
}

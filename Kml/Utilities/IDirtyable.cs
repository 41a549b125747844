/*
 * Lets callers check an object for changes and reset it.
 */
namespace Kml.Utilities
{
	public interface IDirtyable
	{
        bool IsDirty { get; }
        void Reset();
    }
}

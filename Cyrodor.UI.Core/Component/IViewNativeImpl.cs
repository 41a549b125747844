namespace Cyrodor.UI.Core.Component
{
	public interface IViewNativeImpl
	{
		/// <summary>
		/// Destroys the specified native view creating the force GC to call the object finalizer.
		/// </summary>
		/// <param name="nativeView">The Native view to destroy</param>
		void Destroy(object nativeView);
	}
}

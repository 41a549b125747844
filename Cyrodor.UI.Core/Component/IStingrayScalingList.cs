/*
 * List that can animate to a scale factor over a duration and notify registered listeners.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayScalingList : IStingrayList
	{
		#region Methods

		void AddScaleUpdateListener(IOnScaleAnimationUpdateListener listener);

		void ScaleTo(float scaleFactor, int durationInMillis);

		#endregion
	}
}

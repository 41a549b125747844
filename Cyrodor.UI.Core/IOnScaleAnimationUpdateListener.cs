namespace Cyrodor.UI.Core
{
	/// <summary>
	/// Calls back once a scaling SL has been effectively scaled.
	/// </summary>
	public interface IOnScaleAnimationUpdateListener
	{
		/// <summary>
		/// Called with the current scale while the scaling animation runs.
		/// </summary>
		void ApplyScalingFactor(float currentScaleValue);

		void OnScaleAnimationUpdate(float scaleTo, float duration);
	}
}

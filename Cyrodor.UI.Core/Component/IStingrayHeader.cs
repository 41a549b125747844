/*
 * Page header whose title, visibility and back and option buttons can be set or reset.
 */
namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayHeader
	{
		#region Methods

		void Reset();

		void SetBackButtonVisibility(bool visible);

		void SetOptionButtonVisibility(bool visible);

		void SetViewTitle(string title);

		void SetVisibility(bool visible);

		void UseHideActivity(bool hideActivity);

		#endregion
	}
}

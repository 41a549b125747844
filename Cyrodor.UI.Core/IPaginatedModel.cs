using System;

namespace Cyrodor.UI.Core
{
	/// <summary>
	/// Interface any paginated model should implement
	/// </summary>
	/// <exception cref="System.Action">The paginated model should provide a method to retrieve the next page's items</exception>
	public interface IPaginatedModel<T>: IListable<T>
	{
		#region Properties

		/// <summary>
		/// Get the action to execute in order to retrieve the contents of the next
		/// page
		/// </summary>
		/// <exception cref="System.Action">This method should do nothing <c>if(HasNextPage == false)</c></exception>
		/// <value>The get next page.</value>
		Action GetNextPage { get; }

		/// <summary>
		/// Determines whether this instance has a next page or not
		/// </summary>
		/// <value><c>true</c> if this list has a next page; otherwise, <c>false</c></value>
		bool HasNextPage { get; }

		#endregion
	}
}

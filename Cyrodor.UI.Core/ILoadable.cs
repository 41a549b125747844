/*
 * Model exposing its loading status, together with the LoadingStatus values it uses.
 */
using System.ComponentModel;

namespace Cyrodor.UI.Core
{
	public interface ILoadable : INotifyPropertyChanged
	{
		LoadingStatus Status { get; }
	}

	public enum LoadingStatus
	{
		Unsetted,
		Done,
		Loading
	}
}

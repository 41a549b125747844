/*
 * Base for loading-indicator behaviours: the binding routes the model's ILoadable Status changes
 * to OnStatusChanged, and OnCreate has subclasses build the loader and then apply background and
 * spinner colours. SetContext supplies the parent view and colours and must run before OnCreate
 * for them to be used.
 */
using System.Linq.Expressions;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class LoadingBaseBehaviour : IBehaviour
	{
		protected LoadingBaseBehaviour()
		{
			// Without SetContext, OnCreate applies a dark spinner on a transparent background.
			Color = LoadingSpinnerColor.Dark;
			BackgroundColor = LoadingBackgroundColor.Transparent;
		}

		public virtual void Destroy()
		{
		}

		public virtual void DoBinding(Stingray.Utils.API.Binding bindingView)
		{
			bindingView.Bind<ILoadable, LoadingStatus?>(model => model.Status, OnStatusChanged);
		}

		public virtual void Pause()
		{
		}

		protected LoadingBackgroundColor BackgroundColor { get; private set; }

		protected LoadingSpinnerColor Color { get; private set; }

		public void OnCreate()
		{
			// Colour steps run after the loader exists and read BackgroundColor and Color.
			CreateLoader();
			SetBackgroundColor();
			SetSpinnerColor();
		}

		protected object ParentView { get; private set; }

		public virtual void Resume()
		{
		}

		public void SetContext(object parentView, LoadingBackgroundColor backgroundColor, LoadingSpinnerColor spinnerColor)
		{
			ParentView = parentView;
			BackgroundColor = backgroundColor;
			Color = spinnerColor;
		}
		
		public void UpdateHeader(IStingrayHeader header)
		{
		}

		protected abstract void CreateLoader();

		protected abstract void OnStatusChanged(LoadingStatus? old, LoadingStatus? value);

		protected abstract void SetBackgroundColor();

		protected abstract void SetSpinnerColor();		
	}
}

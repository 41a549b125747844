using System.Collections.Generic;
using Cyrodor.UI.Core.Behaviour;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Component
{
	/// <summary>
	/// Base of the pages. CreateView builds the page through its hooks and binds the page and its
	/// behaviours to the view model; the lifecycle calls reach every behaviour, then the view model.
	/// </summary>
	public abstract class StingrayPage : IStingrayPage
	{
		private readonly List<IBehaviour> behaviours = new List<IBehaviour>();
		private Binding binding;

		#region Properties

		/// <summary>
		/// Set by the host before CreateView is called.
		/// </summary>
		public object NativeObject { get; set; }

		public string PageID { get; set; }

		public ViewModel ViewModel { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// Behaviours are normally added in OnCreateBehaviour; one added after CreateView gets no
		/// OnCreate or DoBinding from the page.
		/// </summary>
		public void AddBehaviour(IBehaviour behaviour)
		{
			behaviours.Add(behaviour);
		}

		/// <summary>
		/// Runs OnCreateView, OnCreateBehaviour and SetupView, creates the behaviours, then binds the
		/// page and each behaviour to the view model; a binding reports the current value at once.
		/// </summary>
		public void CreateView()
		{
			OnCreateView();
			OnCreateBehaviour();
			SetupView();

			foreach (IBehaviour behaviour in behaviours)
			{
				behaviour.OnCreate();
			}

			binding = new Binding(ViewModel);
			DoBinding(binding);
			foreach (IBehaviour behaviour in behaviours)
			{
				behaviour.DoBinding(binding);
			}
		}

		/// <summary>
		/// The bindings end first, so no change of the view model reaches a destroyed behaviour.
		/// </summary>
		public virtual void Destroy()
		{
			binding?.Dispose();
			binding = null;

			foreach (IBehaviour behaviour in behaviours)
			{
				behaviour.Destroy();
			}
			behaviours.Clear();

			ViewModel?.Release();
		}

		public virtual void Pause()
		{
			foreach (IBehaviour behaviour in behaviours)
			{
				behaviour.Pause();
			}
			ViewModel?.Pause();
		}

		public virtual void Resume()
		{
			foreach (IBehaviour behaviour in behaviours)
			{
				behaviour.Resume();
			}
			ViewModel?.Resume();
		}

		public void UpdateHeader(IStingrayHeader header)
		{
			foreach (IBehaviour behaviour in behaviours)
			{
				behaviour.UpdateHeader(header);
			}
		}

		/// <summary>
		/// Binds the page's own views to the view model.
		/// </summary>
		protected virtual void DoBinding(Binding bindingView)
		{
		}

		/// <summary>
		/// Adds the page's behaviours, once its views exist.
		/// </summary>
		protected virtual void OnCreateBehaviour()
		{
		}

		/// <summary>
		/// Builds or finds the page's views in NativeObject.
		/// </summary>
		protected virtual void OnCreateView()
		{
		}

		/// <summary>
		/// Sets up the views once the behaviours exist.
		/// </summary>
		protected virtual void SetupView()
		{
		}

		#endregion
	}
}

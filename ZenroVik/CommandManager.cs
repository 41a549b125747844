/*
 * Drives screen navigation for the karaoke app. Pages are built with view models from KaraokeUI,
 * wrapped in view controllers, and then pushed, popped or set as root on NavigationController.
 * Most public methods only queue their work on UiThread, so they return before the navigation
 * stack changes. NavigationController, UiThread and KaraokeUI must be assigned before any
 * navigation method runs, and UiThread is assigned by KaraokeUIImpl.Setup.
 */
using Cyrodor.UI.Core.Component;
using System;
using Stingray.Utils.API;
using ZenroVik.Model;
using Cyrodor.Threading.Core;

namespace ZenroVik
{
	/// <summary>
	/// Manages operations related to command actions like going back, navigating to main menu.
	/// </summary>
	public class CommandManager
	{
		/// <summary>
		/// Gets or sets the karaoke ui.
		/// 
		/// This just allows subclasses to inject further as needed, its overkill but its here just for reference, for testing
		/// </summary>
		/// <value>The karaoke ui.</value>
		public virtual KaraokeUI KaraokeUI { get; set; }

		public IStingrayNavigationController NavigationController { get; set;}

		public IUIThreadQueue UiThread { get; set;}

		/// <summary>
		/// Pops to the main menu page directly on the calling thread, unlike the other methods,
		/// which queue their work on UiThread.
		/// </summary>
		public virtual void GoBackToMainMenu()
		{
			NavigationController.PopTo (typeof(IMainMenuPage), false, false);
		}

		/// <summary>
		/// Returns true when a back press was handled. A main menu in SongList state drops back to
		/// CategoryList, a player page runs its close action, and any other page is popped. It
		/// returns false only for a main menu in any other state, which leaves that press to the
		/// caller.
		/// </summary>
		public virtual bool NavigateBack ()
		{
			// The top page is read on the calling thread, while the resulting change is queued and
			// has not run yet when the method returns.
			IStingrayPage page = NavigationController.TopController.Page;
			IMainMenuPage menuPage = page as IMainMenuPage;
			if(menuPage != null)
			{
				if(menuPage.State == MenuState.SongList)
				{
					UiThread.Call(()=>{
						menuPage.State = MenuState.CategoryList;
					});
					return true;
				}
				else
					return false;
			}

			IKaraokePlayerPage playerPage = page as IKaraokePlayerPage;
			if(playerPage != null)
			{
				UiThread.Call(()=>{
					playerPage.OnCloseAction();
				});
				return true;
			}


			UiThread.Call (() => 
				{
					NavigationController.Pop(false);
				});
			return true;
		}

		/// <summary>
		/// T is resolved through ObjectFactory and cast to IStingrayPage, so a type that does not
		/// resolve to a page throws InvalidCastException here.
		/// </summary>
		public IStingrayPage CreatePage<T>(KaraokeViewModel model, string pageId) where T : class
		{
			IStingrayPage page = (IStingrayPage)ObjectFactory.CreateAbstract<T> ();
			page.ViewModel = model;
			page.PageID = pageId;
			return page;
		}

		/// <summary>
		/// Navigates to main menu.
		/// </summary>
		public void NavigateToMainMenu()
		{
			UiThread.Call (()=> 
				{
					MainMenuModel karaokeMainMenuModel = this.KaraokeUI.CreateViewModel(typeof(MainMenuModel)) as MainMenuModel;
					IStingrayPage karaokeMainMenuPage = this.CreatePage<IMainMenuPage>(karaokeMainMenuModel, "MainMenu");
					IStingrayViewController karaokeMainMenuController = ObjectFactory.CreateAbstract<IStingrayViewController>();
					karaokeMainMenuController.CreateViewController(karaokeMainMenuPage,null);
					// SetRoot replaces the whole navigation stack with the new main menu
					// controller, so earlier pages are dropped.
					this.NavigationController.SetRoot(karaokeMainMenuController, AnimationDirection.None);
				});
		}


		/// <summary>
		/// Navigates to KaraokePlayer page.
		/// </summary>
		public void NavigateToKaraokePlayer(String songPackageKey)
		{	
			UiThread.Call (()=> 
				{
					//pop any existing karaoke player page
					NavigationController.Pop(false);

					var karaokePlayerModel = this.KaraokeUI.CreateViewModel(typeof(KaraokePlayerModel)) as KaraokePlayerModel;
					karaokePlayerModel.SongPackageKey = songPackageKey;
					IStingrayPage karaokePlayerPage = this.CreatePage<IKaraokePlayerPage>(karaokePlayerModel, "KaraokePlayer");
					PushControllerAnimated(karaokePlayerPage);
				});
		}

		public void NavigateToKaraokePlayerTitle(String songPackageKey)
		{
			UiThread.Call (()=> 
				{
					var karaokePlayerTitleModel = this.KaraokeUI.CreateViewModel(typeof(KaraokePlayerTitleModel)) as KaraokePlayerTitleModel;
					karaokePlayerTitleModel.SongPackageKey = songPackageKey;
					IStingrayPage karaokePlayerTitlePage = this.CreatePage<IKaraokePlayerTitlePage>(karaokePlayerTitleModel, "KaraokePlayerTitle");
					PushControllerAnimated(karaokePlayerTitlePage);
				});
		}

		public void NavigateToSplash ()
		{
			UiThread.Call (() => 
				{
					SplashModel model = (SplashModel)KaraokeUI.CreateViewModel(typeof(SplashModel));
					IStingrayPage page = CreatePage<ISplashPage>(model, "Splash");
					this.PushControllerAnimated(page);
				});
		}

		/// <summary>
		/// Wraps the page in a new view controller and pushes it without animation; every caller
		/// invokes it inside UiThread.Call.
		/// </summary>
		private void PushControllerAnimated(IStingrayPage page)
		{
			IStingrayViewController controller = ObjectFactory.CreateAbstract<IStingrayViewController>();
			controller.CreateViewController(page, null);
			this.NavigationController.Push(controller, false);
		}
	}
}

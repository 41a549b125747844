/*
 * A page type that exposes its base view model as a KaraokeViewModel and leaves the binding,
 * behaviour and view creation hooks empty.
 */
using ZenroVik.Model;
using Cyrodor.UI.Core;
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;
using Cyrodor.UI.Core.Behaviour;

namespace ZenroVik.Model
{
		public class KaraokePage : StingrayPage
		{
				public KaraokeViewModel ViewModel {
						// Returns null when the base view model is not a KaraokeViewModel, because
						// of the as cast.
						get { return base.ViewModel as KaraokeViewModel; }
						set { base.ViewModel = value; }
				}

				protected override void DoBinding (Binding bindingView)
				{
				}

				protected override void OnCreateBehaviour ()
				{
				}

				protected override void OnCreateView ()
				{
				}

				protected override void SetupView() {

            }
		}
}

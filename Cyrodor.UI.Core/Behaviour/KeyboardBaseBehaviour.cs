/*
 * Base for keyboard behaviours: subclasses supply showing and dismissing the keyboard, and the
 * base dismisses it whenever the owning view pauses.
 */
using Cyrodor.UI.Core.Component;
using Stingray.Utils.API;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class KeyboardBaseBehaviour : IBehaviour
	{
		public abstract void DismissKeyboard();

		public abstract void ShowKeyboard(int responderIndex);

	    public virtual void Destroy()
		{
		}

        public void DoBinding(Binding bindingView)
        {
        }

        public void OnCreate()
        {
        }
		
        public void Pause()
		{
			// Dismissing here keeps the keyboard from staying open while the view is paused.
			DismissKeyboard();
		}

        public void Resume()
        {
        }
		
        public void UpdateHeader(IStingrayHeader header)
		{
		}
	}
}

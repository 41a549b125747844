/*
 * Gives grid behaviours a shared grid view property and implements the lifecycle members as
 * no-ops; only Destroy is virtual, so subclasses can override teardown.
 */
using Stingray.Utils.API;
using Cyrodor.UI.Core.Component;

namespace Cyrodor.UI.Core.Behaviour
{
	public abstract class GridBaseBehaviour : IBehaviour
	{
		protected IStingrayGridView GridView { get; set; }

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
		}

        public void Resume()
        {
        }
		
        public void UpdateHeader(IStingrayHeader header)
		{
		}
	}
}

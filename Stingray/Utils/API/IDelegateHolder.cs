namespace Stingray.Utils.API
{
    /// <summary>
    /// An item that keeps the delegates waiting on it, to call them when it is ready.
    /// </summary>
    public interface IDelegateHolder<TDelegate>
    {
        void AddDelegate(TDelegate itemDelegate);

        void RemoveDelegate(TDelegate itemDelegate);
    }
}

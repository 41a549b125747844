namespace Stingray.Utils.API
{
    /// <summary>
    /// Marks a promise type that carries no value; such promises are settled with null.
    /// </summary>
    public sealed class StingrayVoid
    {
        private StingrayVoid()
        {
        }
    }
}

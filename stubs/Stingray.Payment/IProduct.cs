// Stand-in for the Stingray billing library (not Google Play billing): a product of the store.
namespace Stingray.Payment.Core
{
    public interface IProduct
    {
        string ProductId { get; }
    }
}

/*
 * Something that reports whether its product data has finished loading.
 */
namespace solnerex.core.data.providers
{
    public interface IProductProvider
    {
        bool Initialized { get; }
    }
}

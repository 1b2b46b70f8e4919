/*
 * An empty key compared by reference, so every instance is distinct.
 */
namespace solnerex.core.data.composition
{
    public sealed class AttributeKey<T>
    {
    }
}

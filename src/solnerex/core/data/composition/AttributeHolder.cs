/*
 * A box for one attribute value; while unset, Value is default(T).
 */
namespace solnerex.core.data.composition
{
    public class AttributeHolder<T>
    {
        public T Value;
    }
}

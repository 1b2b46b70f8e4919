/*
 * A string id with value equality; its text form is the bare string.
 */
namespace Canis.utils.ids
{
    public readonly record struct ArchetypeID(string Value)
    {
        public override string ToString()
        {
            return Value;
        }
    }
}

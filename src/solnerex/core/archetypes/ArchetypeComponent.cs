/*
 * An archetype id with typed attributes stored under AttributeKey instances, which compare by
 * reference; a missing key yields a fresh holder whose Value is default(T).
 */
using System.Collections.Generic;
using Canis.utils.ids;
using solnerex.core.data.composition;

namespace solnerex.core.archetypes
{
    public class ArchetypeComponent
    {
        public readonly ArchetypeID ID;
        private readonly Dictionary<object, object> attributes = new Dictionary<object, object>();

        public ArchetypeComponent(ArchetypeID id)
        {
            ID = id;
        }

        public AttributeHolder<T> GetAttribute<T>(AttributeKey<T> key)
        {
            object holder;
            // The cast holds because SetAttribute stores only an AttributeHolder<T> under an
            // AttributeKey<T>.
            return attributes.TryGetValue(key, out holder) ? (AttributeHolder<T>)holder : new AttributeHolder<T>();
        }

        public ArchetypeComponent SetAttribute<T>(AttributeKey<T> key, T value)
        {
            // Replaces any earlier value; returning this allows chained calls.
            attributes[key] = new AttributeHolder<T> { Value = value };
            return this;
        }

        public override string ToString()
        {
            return ID.ToString();
        }
    }
}

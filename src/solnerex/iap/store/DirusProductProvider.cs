/*
 * Indexes archetypes by ID, a later archetype with the same ID replacing an earlier one, and sets
 * Initialized after any batch, even an empty one; nothing here clears it.
 */
using System.Collections.Generic;
using Canis.utils.ids;
using solnerex.core.archetypes;
using solnerex.core.data.providers;
using UnityEngine;

namespace solnerex.iap.store
{
    public class DirusProductProvider : MonoBehaviour, IProductProvider
    {
        public readonly Dictionary<ArchetypeID, ArchetypeComponent> Lookup = new Dictionary<ArchetypeID, ArchetypeComponent>();

        public bool Initialized { get; private set; }

        public void LoadArchetypes(IEnumerable<ArchetypeComponent> archetypes)
        {
            foreach (ArchetypeComponent archetype in archetypes)
                Lookup[archetype.ID] = archetype;
            Initialized = true;
        }
    }
}

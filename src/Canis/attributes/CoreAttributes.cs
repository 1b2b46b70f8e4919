/*
 * Shared attribute keys. Keys compare by reference, so each field is its own slot on an
 * ArchetypeComponent, even when two keys share a value type.
 */
using System.Collections.Generic;
using Canis.utils.localization;
using solnerex.core.data.composition;

namespace Canis.attributes
{
    public static class CoreAttributes
    {
        public static readonly AttributeKey<LocalizedString> Name = new AttributeKey<LocalizedString>();
        public static readonly AttributeKey<ulong?> GOGItemID = new AttributeKey<ulong?>();
        public static readonly AttributeKey<Dictionary<string, int>> ProductPricing = new AttributeKey<Dictionary<string, int>>();
    }
}

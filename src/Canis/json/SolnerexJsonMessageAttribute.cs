/*
 * An attribute taking one boolean argument, applicable to any target.
 */
using System;

namespace Canis.json
{
    public class SolnerexJsonMessageAttribute : Attribute
    {
        public SolnerexJsonMessageAttribute(bool flag)
        {
        }
    }
}

// Stand-in for JsonFx (served by no registry here): the name a member has in JSON.
using System;

namespace JsonFx.Json
{
    public class JsonNameAttribute : Attribute
    {
        public readonly string Name;

        public JsonNameAttribute(string name)
        {
            Name = name;
        }
    }
}

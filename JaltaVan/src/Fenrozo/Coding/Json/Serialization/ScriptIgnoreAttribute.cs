/*
 * Sealed attribute with no members, so it works purely as a marker and carries no data.
 */
using System;

namespace Fenrozo.Coding.Json.Serialization
{
    public sealed class ScriptIgnoreAttribute : Attribute
    {
        public ScriptIgnoreAttribute()
        {
        }
    }
}

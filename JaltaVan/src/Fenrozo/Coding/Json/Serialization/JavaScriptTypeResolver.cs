/*
 * Abstract base mapping a string identifier to a Type and a Type back to its identifier.
 */
using System;

namespace Fenrozo.Coding.Json.Serialization
{
    public abstract class JavaScriptTypeResolver
    {
        protected JavaScriptTypeResolver()
        {
        }

        public abstract Type ResolveType(string id);

        public abstract string ResolveTypeId(Type type);
    }
}

// Stand-in for the browser host's remote V8 API (ChromiumFX). Chromium is a Windows-only native
// browser that is not served here; this keeps the called members and holds real values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chromium
{
    public enum CfxV8PropertyAttribute
    {
        None = 0,
        ReadOnly = 1
    }
}

namespace Chromium.Remote
{
    public class CfrV8Accessor
    {
    }

    /// <summary>
    /// A V8 value: a string, an int, a bool, an object with named properties, or a function that
    /// runs a delegate.
    /// </summary>
    public class CfrV8Value
    {
        private object value;
        private Dictionary<string, CfrV8Value> properties;
        private Func<CfrV8Value, CfrV8Value[], CfrV8Value> function;

        public static CfrV8Value CreateObject(CfrV8Accessor accessor)
        {
            return new CfrV8Value { properties = new Dictionary<string, CfrV8Value>() };
        }

        public static CfrV8Value CreateString(string value)
        {
            return new CfrV8Value { value = value };
        }

        public static CfrV8Value CreateInt(int value)
        {
            return new CfrV8Value { value = value };
        }

        public static CfrV8Value CreateBool(bool value)
        {
            return new CfrV8Value { value = value };
        }

        /// <summary>
        /// The host's side: a function value whose calls run the handler with the receiver and the
        /// arguments.
        /// </summary>
        public static CfrV8Value CreateFunction(Func<CfrV8Value, CfrV8Value[], CfrV8Value> handler)
        {
            return new CfrV8Value { function = handler };
        }

        public static implicit operator CfrV8Value(string value)
        {
            return value == null ? null : CreateString(value);
        }

        public bool IsInt { get { return value is int; } }
        public bool IsBool { get { return value is bool; } }
        public bool IsObject { get { return properties != null; } }
        public bool IsFunction { get { return function != null; } }

        public string StringValue { get { return value as string; } }
        public int IntValue { get { return value is int ? (int)value : 0; } }
        public bool BoolValue { get { return value is bool && (bool)value; } }

        public bool SetValue(string key, CfrV8Value value, CfxV8PropertyAttribute attribute)
        {
            properties[key] = value;
            return true;
        }

        public CfrV8Value GetValue(string key)
        {
            CfrV8Value result;
            return properties != null && properties.TryGetValue(key, out result) ? result : null;
        }

        public string[] GetKeys()
        {
            return properties == null ? new string[0] : properties.Keys.ToArray();
        }

        public CfrV8Value ExecuteFunction(CfrV8Value obj, CfrV8Value[] arguments)
        {
            return function(obj, arguments);
        }
    }
}

namespace Chromium.Remote.Event
{
    public class CfrV8HandlerExecuteEventArgs : EventArgs
    {
        public CfrV8HandlerExecuteEventArgs(params CfrV8Value[] arguments)
        {
            Arguments = arguments;
        }

        public CfrV8Value[] Arguments { get; private set; }

        /// <summary>
        /// The value set by SetReturnValue, as the page would receive it.
        /// </summary>
        public CfrV8Value ReturnValue { get; private set; }

        public void SetReturnValue(CfrV8Value returnValue)
        {
            ReturnValue = returnValue;
        }
    }
}

namespace Chromium.WebBrowser
{
    [AttributeUsage(AttributeTargets.Class)]
    public class JSObjectAttribute : Attribute
    {
        public JSObjectAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class JSFunctionAttribute : Attribute
    {
        public JSFunctionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

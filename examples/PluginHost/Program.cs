/*
 * Loads every JaltaVan.Plugin.*.dll beside the executable and takes the first type whose JSObject
 * name matches the first argument. It then takes that type's first method whose JSFunction name
 * matches the second argument and invokes it on a fresh instance. The remaining arguments are
 * parsed as JSON. A method taking (object, CfrV8HandlerExecuteEventArgs) receives them as V8
 * values plus a trailing callback that prints its arguments. Any other method receives each
 * argument cast to string.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Chromium.Remote;
using Chromium.Remote.Event;
using Chromium.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PluginHost
{
    /// <summary>
    /// Does the browser host's part for the plug-ins: finds the script object and its function by
    /// their names, calls it with arguments given as JSON, and prints what the page would receive.
    /// Usage: PluginHost.exe OBJECT FUNCTION [JSON ARGUMENT]...
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // The exit codes are 2 for bad usage, 1 for a function that was not found, and 0 for
            // success.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PluginHost OBJECT FUNCTION [JSON ARGUMENT]...");
                return 2;
            }
            var type = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "JaltaVan.Plugin.*.dll")
                .SelectMany(f => Assembly.LoadFrom(f).GetTypes())
                .FirstOrDefault(t => t.GetCustomAttribute<JSObjectAttribute>()?.Name == args[0]);
            // The null-conditional covers the case where no type matched, so a single check
            // reports both a missing object and a missing function.
            var method = type?.GetMethods().FirstOrDefault(m => m.GetCustomAttribute<JSFunctionAttribute>()?.Name == args[1]);
            if (method == null)
            {
                Console.Error.WriteLine("no function " + args[0] + "." + args[1]);
                return 1;
            }
            var target = Activator.CreateInstance(type);
            // Each argument must be JSON text, so a bare word such as abc makes JToken.Parse
            // throw; a string needs its quotes.
            var arguments = args.Skip(2).Select(JToken.Parse).ToArray();

            if (method.GetParameters().Select(p => p.ParameterType).SequenceEqual(new[] { typeof(object), typeof(CfrV8HandlerExecuteEventArgs) }))
            {
                var callback = CfrV8Value.CreateFunction((self, values) =>
                {
                    Console.WriteLine("callback: " + JsonConvert.SerializeObject(values.Select(ToJson)));
                    return null;
                });
                // The callback is appended after the converted arguments, so it is always the last
                // entry of e.Arguments.
                var e = new CfrV8HandlerExecuteEventArgs(arguments.Select(ToV8).Concat(new[] { callback }).ToArray());
                method.Invoke(target, new object[] { null, e });
                if (e.ReturnValue != null)
                    Console.WriteLine("return: " + JsonConvert.SerializeObject(ToJson(e.ReturnValue)));
            }
            else
            {
                // The string cast works on value tokens, so 5 becomes "5", but an object or array
                // argument throws here.
                var result = method.Invoke(target, arguments.Select(a => (object)(string)a).ToArray());
                Console.WriteLine("return: " + JsonConvert.SerializeObject(result));
            }
            return 0;
        }

        private static CfrV8Value ToV8(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var value = CfrV8Value.CreateObject(new CfrV8Accessor());
                    foreach (var property in ((JObject)token).Properties())
                        value.SetValue(property.Name, ToV8(property.Value), Chromium.CfxV8PropertyAttribute.None);
                    return value;
                case JTokenType.Integer:
                    return CfrV8Value.CreateInt((int)token);
                case JTokenType.Boolean:
                    return CfrV8Value.CreateBool((bool)token);
                case JTokenType.Null:
                    return null;
                // Floats, strings and every other kind land here; a float such as 1.5 becomes the
                // string "1.5".
                default:
                    return CfrV8Value.CreateString((string)token);
            }
        }

        private static JToken ToJson(CfrV8Value value)
        {
            if (value == null)
                return JValue.CreateNull();
            // Recurses once per property, so nested V8 objects come back as nested JSON objects.
            if (value.IsObject)
                return new JObject(value.GetKeys().Select(k => new JProperty(k, ToJson(value.GetValue(k)))));
            if (value.IsInt)
                return value.IntValue;
            if (value.IsBool)
                return value.BoolValue;
            // A function has no JSON form, so it is shown as a placeholder string.
            if (value.IsFunction)
                return "[function]";
            return value.StringValue;
        }
    }
}

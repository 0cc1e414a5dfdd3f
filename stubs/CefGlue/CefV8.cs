// Stand-in for Xilium.CefGlue's V8 types (CEF): every load of a frame makes a new context, a Jint
// engine in which every registered extension's JavaScript runs, with alert, confirm and prompt
// answered by the client's JS dialog handler; see README.md.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Jint.Runtime.Interop;

namespace Xilium.CefGlue
{
    public abstract class CefV8Handler
    {
        protected internal abstract bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception);
    }

    public sealed class CefV8Exception
    {
        internal CefV8Exception(string message) { Message = message; }

        public string Message { get; }
    }

    public sealed class CefV8Context
    {
        [ThreadStatic]
        private static CefV8Context _current;
        private static readonly Regex NATIVE_FUNCTION = new Regex(@"native\s+function\s+(\w+)\s*\([^)]*\)\s*;");

        private readonly CefBrowser _browser;
        private readonly CefFrame _frame;
        internal readonly Engine Engine = new Engine();

        internal CefV8Context(CefBrowser browser, CefFrame frame)
        {
            _browser = browser;
            _frame = frame;
            Engine.SetValue("__native", new ClrFunction(Engine, "__native", CallNative));
            foreach (var type in new[] { CefJSDialogType.Alert, CefJSDialogType.Confirm, CefJSDialogType.Prompt })
            {
                var name = type.ToString().ToLowerInvariant();
                Engine.SetValue(name, new ClrFunction(Engine, name, (thisObject, arguments) => ShowDialog(type, arguments)));
            }
            for (var i = 0; i < CefRuntime.Extensions.Count; i++)
            {
                // A declaration "native function NAME(...);" calls the extension's handler with NAME.
                var index = i;
                // For example, with the extension at index 0, "native function add(a, b);" becomes
                // "function add() { return __native(0, 'add', this, ...arguments); }", whereas CEF
                // binds such declarations natively.
                Run(() => Engine.Execute(NATIVE_FUNCTION.Replace(CefRuntime.Extensions[index].Item2,
                    m => $"function {m.Groups[1]}() {{ return __native({index}, '{m.Groups[1]}', this, ...arguments); }}")));
            }
        }

        public static CefV8Context GetCurrentContext() => _current;

        public CefBrowser GetBrowser() => _browser;

        public CefFrame GetFrame() => _frame;

        public bool TryEval(string code, out CefV8Value returnValue, out CefV8Exception exception)
        {
            try
            {
                // A promise result is waited on and unwrapped here, whereas CEF's TryEval returns
                // the promise object itself.
                returnValue = Run(() => new CefV8Value(Engine.Evaluate(code).UnwrapIfPromise()));
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                returnValue = null;
                exception = new CefV8Exception(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Any thread may run V8 work here, one at a time under the global lock, with this context
        /// made current for the call and the previous one restored after it; CEF allows V8 calls
        /// only on the render thread of the context.
        /// </summary>
        internal T Run<T>(Func<T> action)
        {
            lock (CefRuntime.V8Lock)
            {
                var previous = _current;
                _current = this;
                try
                {
                    return action();
                }
                finally
                {
                    _current = previous;
                }
            }
        }

        /// <summary>
        /// As CEF does, the client's JS dialog handler answers; with no handler, or one that returns
        /// false, nothing is drawn and nobody answers.
        /// </summary>
        private JsValue ShowDialog(CefJSDialogType type, JsValue[] arguments)
        {
            var callback = new CefJSDialogCallback();
            var handler = _browser.Client.GetJSDialogHandler();
            var success = handler != null && handler.OnJSDialog(_browser, _frame.Url, type, TextArgument(arguments, 0), TextArgument(arguments, 1), callback, out _) && callback.Success;
            if (type == CefJSDialogType.Alert)
                return JsValue.Undefined;
            if (type == CefJSDialogType.Confirm)
                return success ? JsBoolean.True : JsBoolean.False;
            return success ? new JsString(callback.UserInput ?? string.Empty) : JsValue.Null;
        }

        private static string TextArgument(JsValue[] arguments, int index) => index < arguments.Length && !arguments[index].IsUndefined() ? TypeConverter.ToString(arguments[index]) : string.Empty;

        private JsValue CallNative(JsValue thisObject, JsValue[] arguments)
        {
            var handler = CefRuntime.Extensions[(int)arguments[0].AsNumber()].Item3;
            var values = arguments.Skip(3).Select(a => new CefV8Value(a)).ToArray();
            // As in CEF, a call that the handler does not report handled gives undefined and no error.
            if (!handler.Execute(arguments[1].AsString(), new CefV8Value(arguments[2]), values, out var returnValue, out var exception))
                return JsValue.Undefined;
            if (exception != null)
                throw new JavaScriptException(Engine.Intrinsics.Error, exception);
            return returnValue?.Value ?? JsValue.Undefined;
        }
    }

    public sealed class CefV8Value
    {
        internal CefV8Value(JsValue value) { Value = value; }

        internal JsValue Value { get; }

        public bool IsUndefined => Value.IsUndefined();
        public bool IsNull => Value.IsNull();
        public bool IsBool => Value.IsBoolean();
        public bool IsInt => IsWhole(int.MinValue, int.MaxValue);
        public bool IsUInt => IsWhole(0, uint.MaxValue);
        public bool IsDouble => Value.IsNumber();
        public bool IsDate => Value.IsDate();
        public bool IsString => Value.IsString();
        public bool IsObject => Value.IsObject();
        public bool IsFunction => Value.IsCallable();

        public static CefV8Value CreateUndefined() => new CefV8Value(JsValue.Undefined);

        public static CefV8Value CreateNull() => new CefV8Value(JsValue.Null);

        public static CefV8Value CreateBool(bool value) => new CefV8Value(value ? JsBoolean.True : JsBoolean.False);

        public static CefV8Value CreateDouble(double value) => new CefV8Value(JsNumber.Create(value));

        public static CefV8Value CreateString(string value) => new CefV8Value(new JsString(value ?? string.Empty));

        public bool GetBoolValue() => IsBool && Value.AsBoolean();

        public int GetIntValue() => IsInt ? (int)Value.AsNumber() : 0;

        public uint GetUIntValue() => IsUInt ? (uint)Value.AsNumber() : 0;

        public double GetDoubleValue() => IsDouble ? Value.AsNumber() : 0;

        public DateTime GetDateValue() => Value.AsDate().ToDateTime();

        public string GetStringValue() => IsString ? Value.AsString() : null;

        public string[] GetKeys() => Value.AsObject().GetOwnProperties().Where(p => p.Value.Enumerable).Select(p => p.Key.ToString()).ToArray();

        public CefV8Value GetValue(string key) => new CefV8Value(Value.AsObject().Get(key));

        public bool IsSame(CefV8Value that) => ReferenceEquals(Value, that?.Value);

        /// <summary>Like V8, an exception thrown by the function is not passed on: the result is null.</summary>
        public CefV8Value ExecuteFunctionWithContext(CefV8Context context, CefV8Value obj, CefV8Value[] arguments)
        {
            try
            {
                return context.Run(() => new CefV8Value(context.Engine.Call(Value, obj?.Value ?? JsValue.Undefined, arguments.Select(a => a.Value).ToArray())));
            }
            catch (JavaScriptException)
            {
                return null;
            }
        }

        private bool IsWhole(double min, double max) => Value.IsNumber() && Value.AsNumber() % 1 == 0 && Value.AsNumber() >= min && Value.AsNumber() <= max;
    }
}

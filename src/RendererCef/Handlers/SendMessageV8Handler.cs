/*
 * Turns page script calls into messages for the browser process. Execute builds a process message
 * named after the called function and copies each argument into the same slot, converting V8
 * values into CEF list and dictionary values. Subclasses reuse CreateMessage and then set their
 * own slots. Objects are flattened recursively into dictionaries, null and undefined both become
 * null, and any other kind of value makes the whole call fail with ArgumentException.
 */
using System;
using Kiwi.Platform.Common.Interfaces;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    /// <summary>
    /// Base class for CefV8Handler posting messages to Browser process.
    /// </summary>
    internal class SendMessageV8Handler : CefV8Handler
    {
        protected readonly INiceLogger _logger;

        public SendMessageV8Handler(INiceLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Copies an already converted CefValue into slot i. Only int, double, string, bool,
        /// dictionary and null are supported; any other type, such as a list, throws.
        /// </summary>
        public static void AddArgument(CefProcessMessage m, int i, CefValue v)
        {
            switch (v.GetValueType())
            {
                case CefValueType.Int:
                    {
                        m.Arguments.SetInt(i, v.GetInt());
                        break;
                    }

                case CefValueType.Double:
                    {
                        m.Arguments.SetDouble(i, v.GetDouble());
                        break;
                    }

                case CefValueType.String:
                    {
                        m.Arguments.SetString(i, v.GetString());
                        break;
                    }

                case CefValueType.Bool:
                    {
                        m.Arguments.SetBool(i, v.GetBool());
                        break;
                    }

                case CefValueType.Dictionary:
                    {
                        m.Arguments.SetDictionary(i, v.GetDictionary());
                        break;
                    }

                case CefValueType.Null:
                    {
                        m.Arguments.SetNull(i);
                        break;
                    }

                default:
                    {
                        throw new ArgumentException("Wrong value type");
                    }
            }
        }

        /// <summary>
        /// The checks run in this order, so a value that reports int is sent as int even if it
        /// would also pass the double test. Example: the arguments ("a", 2, {x: true}) fill slots 0
        /// to 2 with the string "a", the int 2 and a dictionary holding the bool x.
        /// </summary>
        public static void AddArgument(CefProcessMessage m, int i, CefV8Value v)
        {
            if (v.IsInt)
            {
                m.Arguments.SetInt(i, v.GetIntValue());
            }
            else if (v.IsDouble)
            {
                m.Arguments.SetDouble(i, v.GetDoubleValue());
            }
            else if (v.IsString)
            {
                m.Arguments.SetString(i, v.GetStringValue());
            }
            else if (v.IsBool)
            {
                m.Arguments.SetBool(i, v.GetBoolValue());
            }
            else if (v.IsObject)
            {
                m.Arguments.SetDictionary(i, SerializeObject(v));
            }
            else if (v.IsNull)
            {
                m.Arguments.SetNull(i);
            }
            else if (v.IsUndefined)
            {
                m.Arguments.SetNull(i);
            }
            else
            {
                throw new ArgumentException("Wrong value type");
            }
        }

        /// <summary>
        /// Builds a dictionary from the object's keys, using the same type order as AddArgument and
        /// recursing into nested objects. For example, {a: 1, b: {c: null}} becomes a with the int
        /// 1 and b with a dictionary whose c is null. Values of any other kind throw.
        /// </summary>
        public static CefDictionaryValue SerializeObject(CefV8Value cefValue)
        {
            if (!cefValue.IsObject)
            {
                throw new ArgumentException("cefValue is not object");
            }

            var r = CefDictionaryValue.Create();

            foreach (var key in cefValue.GetKeys())
            {
                var v = cefValue.GetValue(key);

                if (v.IsInt)
                {
                    r.SetInt(key, v.GetIntValue());
                }
                else if (v.IsDouble)
                {
                    r.SetDouble(key, v.GetDoubleValue());
                }
                else if (v.IsString)
                {
                    r.SetString(key, v.GetStringValue());
                }
                else if (v.IsBool)
                {
                    r.SetBool(key, v.GetBoolValue());
                }
                else if (v.IsObject)
                {
                    r.SetDictionary(key, SerializeObject(v));
                }
                else if (v.IsNull)
                {
                    r.SetNull(key);
                }
                else if (v.IsUndefined)
                {
                    r.SetNull(key);
                }
                else
                {
                    throw new ArgumentException("Wrong value type");
                }
            }
            return r;
        }

        protected override bool Execute(
            string name,
            CefV8Value obj,
            CefV8Value[] arguments,
            out CefV8Value returnValue,
            out string exception)
        {
            try
            {
                var browser = CefV8Context.GetCurrentContext().GetBrowser();
                var msg = CreateMessage(name, arguments);
                // With no browser for the current context, nothing is sent, yet the call still
                // reports success; on success, the script receives null.
                browser?.SendProcessMessage(CefProcessId.Browser, msg);
                returnValue = CefV8Value.CreateNull();
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                // Conversion or sending errors are logged and surface in the script as an
                // exception carrying the error message.
                _logger?.Error(this, ex);
                returnValue = CefV8Value.CreateUndefined();
                exception = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Argument i goes to slot i, so the receiver reads arguments by position. A conversion
        /// error stops the build and propagates to the caller.
        /// </summary>
        protected CefProcessMessage CreateMessage(string name, CefV8Value[] arguments)
        {
            var msg = CefProcessMessage.Create(name);
            for (var i = 0; i < arguments.Length; i++)
            {
                AddArgument(msg, i, arguments[i]);
            }
            return msg;
        }
    }
}

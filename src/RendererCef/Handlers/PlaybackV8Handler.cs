/*
 * Carries media playback from page script to the browser process and back. Each script call gets a
 * fresh reference id, its relative URL made absolute against the frame, and an optional onFinished
 * function stored under that id. The call is then forwarded as a process message, and the id is
 * returned to the script. When the browser process reports a finished id, the functions stored for
 * it are run in their own contexts and removed. Releasing a frame's context clears that frame's
 * entries. V8Function pairs a function with the context it must run in.
 */
using System.Linq;
using Kiwi.Platform.Common.Interfaces;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    /// <summary>
    /// V8 extension (handler) that posts medium into PlaybackPlayEvent queue and provides a callback when media is finished.
    /// </summary>
    internal class PlaybackV8Handler : SendMessageV8Handler
    {
        private readonly CallbackList _callbackList = new CallbackList();
        /// <summary>
        /// This counter is appended to each reference id; Interlocked.Increment keeps it distinct
        /// across concurrent calls.
        /// </summary>
        private long _referenceCount;

        public PlaybackV8Handler(INiceLogger logger) : base(logger) { }

        public void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            _callbackList.CleanUp(frame);
        }

        internal void OnPlaybackFinished(string mediaId)
        {
            var callbacks = _callbackList.GetAll(mediaId);
            // Entries are removed before the callbacks run, and a null result means nothing runs.
            _callbackList.RemoveAll(mediaId);

            if (callbacks != null)
            {
                foreach (var callback in callbacks)
                {
                    callback.Invoke(CefV8Value.CreateString(mediaId));
                }
            }
        }

        protected override bool Execute(string name,
            CefV8Value obj,
            CefV8Value[] arguments,
            out CefV8Value returnValue,
            out string exception)
        {
            try
            {
                var context = CefV8Context.GetCurrentContext();
                var frame = context.GetFrame();
                var browser = context.GetBrowser();

                // Construct reference ID that can be used to distinguish medium between other playback events;
                // the count keeps two requests within one clock tick apart
                var referenceId = "D" + System.DateTime.Now.Ticks + "_" + System.Threading.Interlocked.Increment(ref _referenceCount);

                // Without a string first argument, the URL stays empty. A relative path such as
                // media/a.mp4 is resolved against the frame's URL, so a page in folder app gets
                // .../app/media/a.mp4. Absolute URLs pass through unchanged.
                var urlSegment = string.Empty;
                if (arguments.Length >= 1 && arguments[0].IsString)
                {
                    urlSegment = arguments[0].GetStringValue();
                    if (System.Uri.IsWellFormedUriString(urlSegment, System.UriKind.Relative))
                    {
                        urlSegment = new System.Uri(new System.Uri(frame.Url), urlSegment).OriginalString;
                    }
                }

                // The third argument is an options object. Only a function under its onFinished
                // key is stored, captured with the current context so it can be called after this
                // call returns.
                if (arguments.Length >= 3 && arguments[2].IsObject)
                {
                    var options = arguments[2];

                    // Register callback for playback finished
                    if (options.GetKeys().Contains("onFinished") && options.GetValue("onFinished").IsFunction)
                    {
                        var callback = new V8Function(options.GetValue("onFinished"), CefV8Context.GetCurrentContext());
                        _callbackList.Add(referenceId, callback);
                    }
                }

                // The message keeps all script arguments in order; then slot 3 is overwritten with
                // the reference id, and slot 0 with the resolved URL.
                var msg = CreateMessage(name, arguments);
                msg.Arguments.SetString(3, referenceId);
                msg.Arguments.SetString(0, urlSegment);

                browser?.SendProcessMessage(CefProcessId.Browser, msg);

                // The script receives the reference id, for example D5000_3 for the third call at
                // tick 5000, and can use it later to identify the medium.
                returnValue = CefV8Value.CreateString(referenceId);
                exception = null;
                return true;
            }
            catch (System.Exception ex)
            {
                // Failures are logged and reported to the script as an exception with an undefined
                // result.
                _logger?.Error(this, ex);
                returnValue = CefV8Value.CreateUndefined();
                exception = ex.Message;
                return false;
            }
        }
    }

    /// <summary>
    /// Helper for calling V8 javascript function bound to exact context.
    /// </summary>
    internal struct V8Function
    {
        /// <summary>
        /// Receive information about media being finished.
        /// </summary>
        public CefV8Value Function { get; }
        public CefV8Context Context { get; }

        public V8Function(CefV8Value function, CefV8Context context)
        {
            Function = function;
            Context = context;
        }

        /// <summary>
        /// Runs the function in its stored context, with the function itself as the this object.
        /// </summary>
        public void Invoke(params CefV8Value[] args)
        {
            Function.ExecuteFunctionWithContext(Context, Function, args);
        }
    }
}

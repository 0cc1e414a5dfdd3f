using System.Collections.Generic;
using System.Linq;
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.Handlers
{
    /// <summary>
    /// The page callbacks, by callback id. A function is found again by IsSame.
    /// </summary>
    internal class CallbackList
    {
        private readonly Dictionary<string, List<V8Function>> _callbacks = new Dictionary<string, List<V8Function>>();

        public void Add(string callbackId, V8Function callback)
        {
            if (!_callbacks.TryGetValue(callbackId, out var callbacks))
                _callbacks[callbackId] = callbacks = new List<V8Function>();
            callbacks.Add(callback);
        }

        public void Remove(string callbackId, V8Function callback)
        {
            if (_callbacks.TryGetValue(callbackId, out var callbacks))
                callbacks.RemoveAll(c => c.Function.IsSame(callback.Function));
        }

        public void RemoveAll(string callbackId)
        {
            _callbacks.Remove(callbackId);
        }

        /// <summary>
        /// A copy of the callbacks with that id, so that a callback may register or remove others.
        /// </summary>
        public List<V8Function> GetAll(string callbackId)
        {
            return _callbacks.TryGetValue(callbackId, out var callbacks) ? callbacks.ToList() : new List<V8Function>();
        }

        /// <summary>
        /// Drops the callbacks that the frame's page registered.
        /// </summary>
        public void CleanUp(CefFrame frame)
        {
            foreach (var callbacks in _callbacks.Values)
                callbacks.RemoveAll(c => c.Context.GetFrame().Identifier == frame.Identifier);
        }
    }
}

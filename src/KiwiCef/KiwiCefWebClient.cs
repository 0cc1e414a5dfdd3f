/*
 * Acts as the CEF client for one pooled browser. It supplies a fixed handler object for each CEF
 * callback and maps renderer process messages, by name, to KiwiApiProvider calls. A message whose
 * name ends in "Remote" loses its first argument, which is the target identity, and is published
 * on the event bus. Every client receives it there and replays it through OnProcessMessageReceived
 * when one of its identities matches. The class also turns CefDictionaryValue data into settings,
 * dictionaries or plain objects by reflection, and sends barcode, playback and settings
 * notifications back to the renderer. Dispose ends the bus and barcode subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using Kiwi.Platform.Barcode.Reader;
using Kiwi.Platform.Cef.Exceptions;
using Kiwi.Platform.Cef.RendererCef.Handlers;
using Kiwi.Platform.Common.Interfaces;
using Kiwi.Platform.Configuration.Types.Settings;
using Kiwi.Platform.Modules.Events;
using Kiwi.Platform.Modules.Events.Events;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;

namespace Kiwi.Platform.Cef.KiwiCef
{
    public class KiwiCefWebClient : CefWebClient
    {
        private readonly KiwiCefWebBrowser _core;
        /// <summary>
        /// May be null, in which case no remote message ever matches this client.
        /// </summary>
        private readonly BrowserIdentity[] _browserIdentities;
        private readonly INiceLogger _logger;

        private readonly KiwiApiProvider _apiProvider;
        private readonly KiwiCefContextMenuHandler _kiwiCefContextMenuHandler = new KiwiCefContextMenuHandler();
        private readonly KiwiCefDialogHandler _kiwiCefDialogHandler = new KiwiCefDialogHandler();
        private readonly KiwiCefJsDialogHandler _kiwiCefJsDialogHandler = new KiwiCefJsDialogHandler();
        private readonly KiwiCefDownloadHandler _kiwiCefDownloadHandler = new KiwiCefDownloadHandler();
        private readonly KiwiCefFocusHandler _kiwiCefFocusHandler = new KiwiCefFocusHandler();
        private readonly KiwiCefLifeSpanHandler _kiwiCefLifeSpanHandler;
        private readonly KiwiCefRequestHandler _kiwiCefRequestHandler;
        private readonly IDisposable _remoteProcessMessagesDisp;
        /// <summary>
        /// Non-null exactly while this client listens to the barcode reader; hookUpBarcodeReader
        /// sets it and hookDownBarcodeReader clears it.
        /// </summary>
        private IDisposable _barcodeEventDisp;
        private readonly IDisposable _visualControllerSettingsApplying;

        public KiwiCefWebClient(KiwiCefWebBrowser core, BrowserIdentity[] browserIdentities, INiceLogger logger) : base(core)
        {
            _core = core;
            _browserIdentities = browserIdentities;
            _logger = logger;

            // Each client gets its own provider instance.
            _apiProvider = new KiwiApiProvider(logger);
            _kiwiCefLifeSpanHandler = new KiwiCefLifeSpanHandler(core, logger);
            _kiwiCefRequestHandler = new KiwiCefRequestHandler();
            // Every client receives every remote message; OnRemoteProcessMessage does the
            // filtering by identity.
            _remoteProcessMessagesDisp = EventBus.Instance.SubscribeToEvent<RemoteCefProcessMessageEvent>(SubscribingModules.All, OnRemoteProcessMessage);
            _visualControllerSettingsApplying = EventBus.Instance.SubscribeToEvent<VisualControllerSettingsApplying>(SubscribingModules.All, OnVisualControllerSettingsApplying);
        }

        private static void OnBarcodeScanned(CefBrowser browser, string id)
        {
            // The renderer gets the scanned code as the only argument of this message.
            var message = CefProcessMessage.Create("onBarcodeScanned");
            message.Arguments.SetString(0, id);
            browser.SendProcessMessage(CefProcessId.Renderer, message);
        }

        /// <summary>
        /// Chooses a conversion by target type: SettingsParameters, any key/value collection, or
        /// otherwise setting properties one by one. T needs a public parameterless constructor
        /// because Activator.CreateInstance runs before the type checks.
        /// </summary>
        protected static T ConvertDictionary<T>(CefDictionaryValue dictionary) where T : class
        {
            var instanceType = typeof(T);
            var instance = (T)Activator.CreateInstance(instanceType);

            if (typeof(SettingsParameters).IsAssignableFrom(instanceType))
                return ConvertDictionaryToSettingsParameters(dictionary) as T;

            if (typeof(ICollection<KeyValuePair<string, object>>).IsAssignableFrom(instanceType))
                return ConvertDictionaryToDictionary<T>(instance as ICollection<KeyValuePair<string, object>>, dictionary);

            return ConvertDictionaryToObject(instance, dictionary);
        }

        private static SettingsParameters ConvertDictionaryToSettingsParameters(CefDictionaryValue dictionary)
        {
            var instance = new SettingsParameters();

            foreach (var key in dictionary.GetKeys())
            {
                // A nested dictionary becomes a nested SettingsParameters and is added through the
                // three-argument overload with null as its second argument.
                var unwrapped = UnwrapValue(dictionary.GetValue(key), typeof(SettingsParameters));
                if (unwrapped is SettingsParameters)
                    instance.Add(key, null, unwrapped as SettingsParameters);
                else
                    instance.Add(key, unwrapped);
            }

            return instance;
        }

        private static T ConvertDictionaryToDictionary<T>(ICollection<KeyValuePair<string, object>> instance, CefDictionaryValue dictionary)
        {
            foreach (var key in dictionary.GetKeys())
            {
                var unwrapped = UnwrapValue(dictionary.GetValue(key), typeof(object));
                instance.Add(new KeyValuePair<string, object>(key, unwrapped));
            }

            // The cast through object is needed because the compiler cannot relate the collection
            // type to T.
            return (T)(object)instance;
        }

        private static T ConvertDictionaryToObject<T>(T instance, CefDictionaryValue dictionary)
        {
            var instanceType = typeof(T);

            foreach (var key in dictionary.GetKeys())
            {
                var value = dictionary.GetValue(key);
                // Keys match property names case-insensitively, and keys with no public instance
                // property are skipped.
                var propertyInfo = instanceType.GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (propertyInfo == null)
                    continue;

                var propertyType = propertyInfo.PropertyType;
                // A nested dictionary is converted recursively to the property's own type.
                var propertyValue = UnwrapValue(value, propertyType);

                // The empty index array marks a non-indexed property.
                propertyInfo.SetValue(instance, propertyValue, new object[0]);
            }

            return instance;
        }

        private static object UnwrapValue(CefValue value, Type dictionaryTargetType)
        {
            object result;

            // Only bool, dictionary, double, int, null and string values are handled. Any other
            // CEF value type throws ArgumentException, which OnProcessMessageReceived catches and
            // logs.
            switch (value.GetValueType())
            {
                case CefValueType.Bool:
                    result = value.GetBool();
                    break;
                case CefValueType.Dictionary:
                    result = ConvertDictionaryToTargetType(value.GetDictionary(), dictionaryTargetType);
                    break;
                case CefValueType.Double:
                    result = value.GetDouble();
                    break;
                case CefValueType.Int:
                    result = value.GetInt();
                    break;
                case CefValueType.Null:
                    result = null;
                    break;
                case CefValueType.String:
                    result = value.GetString();
                    break;
                default:
                    throw new ArgumentException("Unsupported member type.");
            }

            return result;
        }

        protected static object ConvertDictionaryToTargetType(CefDictionaryValue cefDictionaryValue, Type targetType)
        {
            // Looks up ConvertDictionary by its name string with NonPublic static binding, which
            // matches because that method is protected. Renaming or overloading it breaks this
            // lookup.
            return typeof(KiwiCefWebClient).GetMethod("ConvertDictionary", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(targetType).Invoke(null, new object[] { cefDictionaryValue });
        }

        protected static void OnPlaybackFinished(CefBrowser browser, string mediumReferenceId)
        {
            // The callback passed to PlayMedium sends this, so the renderer learns which reference
            // id has finished.
            var message = CefProcessMessage.Create("onPlaybackFinished");
            message.Arguments.SetString(0, mediumReferenceId);
            browser.SendProcessMessage(CefProcessId.Renderer, message);
        }

        protected static Size? CreateSize(CefValue width, CefValue height)
        {
            // Both values must be CEF ints. For example, width 800 with a height sent as the
            // string "600" gives null, not a partial size.
            if (width.GetValueType() != CefValueType.Int || height.GetValueType() != CefValueType.Int)
                return null;

            return new Size(width.GetInt(), height.GetInt());
        }

        protected static Point? CreatePoint(CefValue x, CefValue y)
        {
            if (x.GetValueType() != CefValueType.Int || y.GetValueType() != CefValueType.Int)
                return null;

            return new Point(x.GetInt(), y.GetInt());
        }

        private void OnVisualControllerSettingsApplying(VisualControllerSettingsApplying visualControllerSettingsApplying)
        {
            var message = CefProcessMessage.Create("onSettingsApplying");
            // If the CEF browser does not exist yet, the notification is dropped.
            _core.Browser?.SendProcessMessage(CefProcessId.Renderer, message);
        }

        private void OnRemoteProcessMessage(RemoteCefProcessMessageEvent evt)
        {
            var cefMessage = evt.Message as CefProcessMessage;
            // Bus messages that are not CEF process messages are ignored.
            if (cefMessage == null)
                return;

            // Ujisteme se, ze zprava je tomuto prohlizeci adresovana.
            var targetIdentityMatches = _browserIdentities?.Any(i => i.Matches(evt.TargetIdentity)) ?? false;
            if (targetIdentityMatches)
                OnProcessMessageReceived(_core.Browser, CefProcessId.Browser, cefMessage);
        }

        protected override CefDownloadHandler GetDownloadHandler()
        {
            return _kiwiCefDownloadHandler;
        }

        protected override CefJSDialogHandler GetJSDialogHandler()
        {
            return _kiwiCefJsDialogHandler;
        }

        protected override CefRequestHandler GetRequestHandler()
        {
            return _kiwiCefRequestHandler;
        }

        protected override CefFocusHandler GetFocusHandler()
        {
            return _kiwiCefFocusHandler;
        }

        protected override CefContextMenuHandler GetContextMenuHandler()
        {
            return _kiwiCefContextMenuHandler;
        }

        protected override CefDialogHandler GetDialogHandler()
        {
            return _kiwiCefDialogHandler;
        }

        protected override CefLifeSpanHandler GetLifeSpanHandler()
        {
            return _kiwiCefLifeSpanHandler;
        }

        /// <summary>
        /// Every name is tested with a separate if rather than else-if, and then the base class
        /// also receives the message. So this returns the base result, except on the Remote path
        /// and on errors.
        /// </summary>
        protected override bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            try
            {
                if (message.Name.EndsWith("Remote")) // Pokud se zprava s timto koncovkou objevi v tomto misto, znamena to, ze je adresovana nam. Predany argument je vzdy cilova identita, kde se ma spustit, takze si ho vezmem a dalsi argumenty posunem do puvodniho stavu.
                {
                    // A Remote message without the identity argument is rejected.
                    if (message.Arguments.Count == 0)
                        return false;
                    var targetIdentityString = message.Arguments.GetString(0);
                    // Strips the suffix; for example "switchTargetRemote" becomes "switchTarget".
                    var newCefMessage = CefProcessMessage.Create(message.Name.Substring(0, message.Name.Length - "Remote".Length));
                    // Shifts the arguments down by one; for example [identity, a, b] becomes [a,
                    // b] at indexes 0 and 1.
                    for (var i = 1; i < message.Arguments.Count; i++)
                        SendMessageV8Handler.AddArgument(newCefMessage, i - 1, message.Arguments.GetValue(i));
                    // The matching client, which may be this one, receives this through
                    // OnRemoteProcessMessage.
                    EventBus.Instance.SendEvent<RemoteCefProcessMessageEvent>("KiwiCefWebClient", "KiwiCefWebClient", "1.0.0.0", new RemoteCefProcessMessageEvent(targetIdentityString, newCefMessage));
                    return true;
                }

                if (message.Name.Equals("showDevTools"))
                {
                    _apiProvider.ShowDevTools(browser);
                }

                if (message.Name.Equals("runScreensaver"))
                {
                    _apiProvider.RunScreensaver();
                }

                if (message.Name.Equals("switchTarget") || message.Name.Equals("switchContent"))
                {
                    // Messages with too few arguments are skipped silently here, and the same
                    // holds for each guarded case below.
                    if (message.Arguments.Count >= 1)
                        _apiProvider.SwitchTarget(message.Arguments.GetString(0));
                }

                if (message.Name.Equals("showTarget") || message.Name.Equals("showContent"))
                {
                    if (message.Arguments.Count >= 5)
                    {
                        var targetId = message.Arguments.GetString(0);
                        // Position and size each become null on their own when either of their two
                        // values is not an int.
                        var position = CreatePoint(message.Arguments.GetValue(1), message.Arguments.GetValue(2));
                        var size = CreateSize(message.Arguments.GetValue(3), message.Arguments.GetValue(4));
                        _apiProvider.ShowTarget(targetId, position, size);
                    }
                }

                if (message.Name.Equals("hideTarget") || message.Name.Equals("hideContent"))
                {
                    if (message.Arguments.Count >= 1)
                        _apiProvider.HideTarget(message.Arguments.GetString(0));
                }

                if (message.Name.Equals("createTarget"))
                {
                    if (message.Arguments.Count >= 1)
                        _apiProvider.CreateTarget(message.Arguments.GetString(0));
                }

                if (message.Name.Equals("destroyTarget"))
                {
                    if (message.Arguments.Count >= 1)
                        _apiProvider.DestroyTarget(message.Arguments.GetString(0));
                }

                if (message.Name.Equals("moveTarget"))
                {
                    if (message.Arguments.Count >= 5)
                    {
                        var targetId = message.Arguments.GetString(0);
                        var position = CreatePoint(message.Arguments.GetValue(1), message.Arguments.GetValue(2));
                        var size = CreateSize(message.Arguments.GetValue(3), message.Arguments.GetValue(4));
                        _apiProvider.MoveTarget(targetId, position, size);
                    }
                }

                if (message.Name.Equals("playMedium"))
                {
                    if (message.Arguments.Count >= 4)
                    {
                        // The arguments are two strings at 0 and 1, a dictionary of play options
                        // at 2, and the reference id at 3.
                        var mediumReferenceId = message.Arguments.GetString(3);

                        _apiProvider.PlayMedium(mediumReferenceId, message.Arguments.GetString(0), message.Arguments.GetString(1), ConvertDictionary<PlaybackPlayEvent.PlayOptions>(message.Arguments.GetDictionary(2)), () =>
                        {
                            // Reports back to the browser that sent this message, using the same
                            // reference id.
                            OnPlaybackFinished(browser, mediumReferenceId);
                        });
                    }
                }

                if (message.Name.Equals("stopMedium"))
                {
                    if (message.Arguments.Count >= 1)
                        _apiProvider.StopMedium(message.Arguments.GetString(0));
                }

                // A second hook-up while already subscribed is ignored, so only one barcode
                // subscription exists per client.
                if (message.Name.Equals("hookUpBarcodeReader") && _barcodeEventDisp == null)
                {
                    // The callback keeps the browser from this message, so scans go to that
                    // browser until the subscription is disposed.
                    _barcodeEventDisp = SerialBarcodeProvider.Instance.BarcodeReceived.Subscribe(bc => OnBarcodeScanned(browser, bc));
                    _logger.Debug(this, "Nyni posloucham zpravy z ctecky.");
                }

                if (message.Name.Equals("hookDownBarcodeReader"))
                {
                    // Safe to call when not subscribed, because the null-conditional skips the
                    // dispose.
                    _barcodeEventDisp?.Dispose();
                    _barcodeEventDisp = null;
                    _logger.Debug(this, "Jiz neposloucham zpravy z ctecky.");
                }

                return base.OnProcessMessageReceived(browser, sourceProcess, message);
            }
            catch (ApiMethodNotAllowedException)
            {
                return false;
            }
            catch (Exception ex)
            {
                _logger.Error(this, ex);
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Subscriptions end before the base class is disposed, so no bus event reaches a
            // disposed client.
            _barcodeEventDisp?.Dispose();
            _remoteProcessMessagesDisp?.Dispose();
            _visualControllerSettingsApplying?.Dispose();
            base.Dispose(disposing);
        }
    }
}

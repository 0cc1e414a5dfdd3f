/*
 * Adds kiwi.injectCss(cssCode) entirely in page script: each call appends a new style element
 * holding the given CSS to document.body. The script declares no native function, and Handler is
 * never assigned, so it stays null.
 */
using Xilium.CefGlue;

namespace Kiwi.Platform.Cef.RendererCef.V8Extensions
{
    internal class InjectCssExtension : IV8Extension
    {
        #region Overrides of Extension

        public string Name
        {
            get { return "Ext_InjectCssExtension"; }
        }

        public string Javascript
        {
            get
            {
                // The code needs document.body to exist, since appendChild on a null body throws;
                // repeated calls add more style elements and never replace earlier ones.
                return
                    @"var kiwi;
                                    if (!kiwi)
                                      kiwi = {};
                                    (function() {
                                      kiwi.injectCss = function(cssCode) {
                                        var node = document.createElement('style');
                                        node.innerHTML = cssCode;
                                        document.body.appendChild(node);
                                      };
                                    })();";
            }
        }

        public CefV8Handler Handler { get; }

        #endregion
    }
}

/*
 * Lets COM-visible callers, such as page script, signal completion back to .NET, where it is
 * raised as a DocumentCompleted-style event carrying the wrapped browser.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LMGoogleMap.Helper
{
    [ComVisible(true)]
    public class CallbackObject
    {
        public event WebBrowserDocumentCompletedEventHandler JavascriptCompletedEvent;
        WebBrowser browser = null;

        public CallbackObject(WebBrowser browser)
        {
            this.browser = browser;
        }

        public void JavascriptCompleted()
        {
            if (JavascriptCompletedEvent != null)
            {
                // The browser is the sender, and its URL is read at the moment of the call.
                this.JavascriptCompletedEvent(browser, new WebBrowserDocumentCompletedEventArgs(browser.Url));
            }
        }
    }
}

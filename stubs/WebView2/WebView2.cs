// Stand-in for the WebView2 browser control (package Microsoft.Web.WebView2), which drives the
// Edge browser and does not run here. It renders nothing: Navigate fetches the page over HTTP,
// and ExecuteScriptAsync answers the one script that MdlWx runs,
// document.getElementById("ID").innerHTML, from that page, JSON-encoded as a browser returns it.
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlAgilityPack;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : System.Windows.Forms.Control
    {
        public Core.CoreWebView2 CoreWebView2 { get; } = new Core.CoreWebView2();
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private static readonly HttpClient client = new HttpClient();
        private Task<string> page = Task.FromResult("");

        public void Navigate(string uri)
        {
            page = client.GetStringAsync(uri);
        }

        public async Task<string> ExecuteScriptAsync(string javaScript)
        {
            Match m = Regex.Match(javaScript, "^document\\.getElementById\\(\"(.+)\"\\)\\.innerHTML$");
            if (!m.Success)
                throw new NotSupportedException(javaScript);
            // A browser answers through its message loop, never at once.
            await Task.Yield();
            string html;
            try
            {
                html = await page;
            }
            catch (HttpRequestException)
            {
                html = "";
            }
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            HtmlNode node = doc.GetElementbyId(m.Groups[1].Value);
            if (node == null)
                return "null";
            return "\"" + node.InnerHtml.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t") + "\"";
        }
    }
}

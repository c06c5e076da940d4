/*
 * Starts the example site through run-site.sh on a free local port and drives Default.aspx over
 * HTTP. The first GET is retried until the host answers. Each post-back copies every hidden field
 * of the last page (such as view state), sets the event target and argument, and posts to the same
 * URL. After each step, the status texts of the three pagers are compared. Dispose terminates the
 * script and waits for it to exit.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace PagerComponent.Tests
{
    /// <summary>
    /// 示例站点 WebSite2, 由 run-site.sh 在 mono-fastcgi-server4 与 nginx 下启动
    /// </summary>
    public class SiteTests : IDisposable
    {
        private readonly Process site;
        private readonly string url;

        public SiteTests()
        {
            // Walks up from the test output folder until it reaches the folder that holds
            // run-site.sh.
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "run-site.sh")))
                dir = dir.Parent;
            // Port 0 lets the system pick a free port; the listener is stopped so that the site
            // can bind that port itself.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            url = "http://127.0.0.1:" + port + "/Default.aspx";
            site = Process.Start(new ProcessStartInfo("bash", Path.Combine(dir.FullName, "run-site.sh") + " " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Standard output is read and discarded so that the child process does not stall on a
            // full pipe.
            site.OutputDataReceived += (sender, e) => { };
            site.BeginOutputReadLine();
        }

        public void Dispose()
        {
            // Sends TERM to the script process, then waits up to 20 seconds for it to exit.
            Process.Start("kill", "-TERM " + site.Id).WaitForExit();
            site.WaitForExit(20000);
        }

        private string get(string address)
        {
            // Retries a failed request once a second: attempts 0 to 119 are caught, and the 121st
            // failure is thrown, since the filter no longer matches.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (WebClient web = new WebClient { Encoding = Encoding.UTF8 })
                        return web.DownloadString(address);
                }
                catch (WebException) when (i < 120)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        private string post(string page, string target, string argument, string typed = null)
        {
            NameValueCollection form = new NameValueCollection();
            // Copies every hidden input, HTML-decoding its value as it appears in the markup, so
            // that the server accepts the post-back state.
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = HttpUtility.HtmlDecode(hidden.Groups[2].Value);
            form["__EVENTTARGET"] = target;
            form["__EVENTARGUMENT"] = argument;
            // The jump box is named after the target control, so typed text is posted under the
            // target's name.
            if (typed != null) form[target] = typed;
            using (WebClient web = new WebClient())
                return Encoding.UTF8.GetString(web.UploadValues(url, form));
        }

        private static string pages(string page)
        {
            // Collects the "page x of y" status texts in page order, one for each pager.
            return string.Join(" ", Regex.Matches(page, "第\\d+页/共\\d+页").Cast<Match>().Select(m => m.Value));
        }

        [Fact]
        public void theExampleSitePagesEachControlThroughTheHost()
        {
            string page = get(url);
            Assert.Equal("第1页/共5页 第1页/共5页 第1页/共5页", pages(page));
            Assert.Contains("function CheckNum(evt)", page);
            // The stylesheet href is decoded and resolved against the page URL, and the response
            // must be served as text/css.
            string css = HttpUtility.HtmlDecode(Regex.Match(page, "<link type=\"text/css\" rel=\"stylesheet\" href=\"([^\"]+)\"").Groups[1].Value);
            HttpWebResponse answer = (HttpWebResponse)WebRequest.Create(new Uri(new Uri(url), css)).GetResponse();
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
            Assert.StartsWith("text/css", answer.ContentType);
            answer.Close();

            // Moves the second pager to its third page, which starts at row 11, while the other
            // two stay on page 1.
            page = post(page, "repeater", "pager$2");
            Assert.Equal("第1页/共5页 第3页/共5页 第1页/共5页", pages(page));
            Assert.Contains("<li>行11</li>", page);
            page = post(page, "list", "jump$", "99");
            Assert.Equal("第1页/共5页 第3页/共5页 第5页/共5页", pages(page));
            // Non-numeric input in the grid's jump box leaves every page number unchanged.
            page = post(page, "grid", "jump$", "abc");
            Assert.Equal("第1页/共5页 第3页/共5页 第5页/共5页", pages(page));
        }
    }
}

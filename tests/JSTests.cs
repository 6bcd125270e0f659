/*
 * Runs the JS helpers inside a real ASP.NET application domain and checks the page text they
 * produce. The Site fixture builds a throwaway site directory. Host, created inside that domain,
 * takes a query string, runs it as a request for js.axd and returns the output. JSPage, mapped to
 * js.axd, picks a JS call by the job parameter, and each test sends one job and inspects the
 * returned HTML.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// 宿主应用程序域中的请求入口
    /// </summary>
    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// Host derives from MarshalByRefObject, so the test domain calls it through a proxy while
        /// the request runs in the hosted domain.
        /// </summary>
        public string Get(string query)
        {
            StringWriter writer = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest("js.axd", query, writer));
            return writer.ToString();
        }
    }

    /// <summary>
    /// 调用JS各方法、显示Pager的测试页，不引用xunit以便在宿主中加载
    /// </summary>
    public class JSPage : Page
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(new HtmlForm());
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            switch (Request["job"])
            {
                case "alert":
                    JS.alert("hi");
                    break;
                case "run":
                    JS.RunJS("console.log(1)");
                    JS.RunJS("console.log(2)");
                    // The repeated script checks that a duplicate call adds nothing to the page.
                    JS.RunJS("console.log(1)");
                    break;
                case "register":
                    JS.RegisterJS("/a.js");
                    JS.RegisterJS("/b.js");
                    JS.RegisterJS("/a.js");
                    break;
                case "pager":
                    Pager pager = new Pager { ID = "pg", PageOrder = "Id DESC" };
                    Controls.Add(pager);
                    pager.SetPage(95);
                    break;
                // Any job not listed above, including redirect, calls Redirect.
                default:
                    JS.Redirect("/next.aspx");
                    break;
            }
        }
    }

    /// <summary>
    /// 在ASP.NET宿主中运行JS的各方法，查看请求输出的页面
    /// </summary>
    public class JSTests : IClassFixture<JSTests.Site>
    {
        public class Site
        {
            public readonly Host Host;

            public Site()
            {
                // A fresh GUID-named directory keeps each fixture's site separate.
                string dir = Path.Combine(Path.GetTempPath(), "common-js-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(dir, "bin"));
                // The config maps js.axd to JSPage and sets PagerHashKey to TestKey, which
                // PagerTests uses to decrypt pager links.
                File.WriteAllText(Path.Combine(dir, "web.config"), "<configuration><appSettings><add key=\"PagerHashKey\" value=\"TestKey\" /></appSettings><system.web><httpHandlers><add verb=\"*\" path=\"js.axd\" type=\"" + typeof(JSPage).FullName + ", " + typeof(JSPage).Assembly.GetName().Name + "\" /></httpHandlers></system.web></configuration>");
                foreach (Type type in new Type[] { typeof(JSPage), typeof(JS) })
                {
                    // The hosted domain loads types from the site's bin folder, so the assemblies
                    // holding JSPage and JS are copied there.
                    File.Copy(type.Assembly.Location, Path.Combine(dir, "bin", Path.GetFileName(type.Assembly.Location)));
                }
                Host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", dir);
            }
        }

        private readonly Host host;

        public JSTests(Site site)
        {
            host = site.Host;
        }

        /// <summary>
        /// Counts non-overlapping occurrences: splitting "a;a" on "a" gives three pieces, so the
        /// count is 2.
        /// </summary>
        private static int Count(string html, string part)
        {
            return html.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void AlertShowsDialog()
        {
            Assert.Contains("setTimeout(\"artDialog({content:'hi'},function(){})\", 100);", host.Get("job=alert"));
        }

        [Fact]
        public void RunJSKeepsEveryScriptOnceAndEndsEach()
        {
            string html = host.Get("job=run");
            // Each script must appear exactly once and end with a semicolon added to the text that
            // was passed in.
            Assert.Equal(1, Count(html, "console.log(1);"));
            Assert.Equal(1, Count(html, "console.log(2);"));
        }

        [Fact]
        public void RegisterJSKeepsEveryFileOnce()
        {
            string html = host.Get("job=register");
            Assert.Equal(1, Count(html, "src='/a.js'"));
            Assert.Equal(1, Count(html, "src='/b.js'"));
        }

        [Fact]
        public void RedirectWritesLocation()
        {
            Assert.Contains("window.location='/next.aspx'", host.Get("job=redirect"));
        }
    }
}

/*
 * Tests the Pager control by building a fake HttpContext for a request to /list.aspx, calling
 * SetPage with a row count, and checking the rendered HTML and page properties. One test also
 * fetches a pager page from the hosted site that JSTests.Site sets up, whose configuration sets
 * PagerHashKey.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Xunit;

namespace Common.Tests
{
    public class PagerTests : IClassFixture<JSTests.Site>, IDisposable
    {
        static PagerTests()
        {
            //Mono的配置系统须有站点的虚拟路径，否则读appSettings出错
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        private readonly Host host;

        public PagerTests(JSTests.Site site)
        {
            host = site.Host;
        }

        public void Dispose()
        {
            // Clears the fake context so a later test does not run against this test's request.
            HttpContext.Current = null;
        }

        private static void Request(string query)
        {
            // Links in the rendered pager are built on /list.aspx, the path of this URL.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/list.aspx?" + query, query), new HttpResponse(new StringWriter()));
        }

        private static string Render(Pager pager)
        {
            StringWriter writer = new StringWriter();
            pager.RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }

        [Fact]
        public void SetPageShowsCurrentPageAndLinksKeepQuery()
        {
            Request("pg=2&x=1");
            Pager pager = new Pager { ID = "pg" };
            // Here 95 rows show as 5 pages; the links move pg to the end and keep the other
            // parameters.
            pager.SetPage(95);
            string html = Render(pager);
            Assert.Contains("第2页/共5页", html);
            Assert.Contains("<b>2</b>", html);
            Assert.Contains("<a href=\"/list.aspx?x=1&pg=1\">", html);
            Assert.Contains("<a href=\"/list.aspx?x=1&pg=3\">", html);
            Assert.Contains("<a href=\"/list.aspx?x=1&pg=5\">", html);
            Assert.Contains("self.location.href='/list.aspx?x=1", html);

            Request("pg=2&x=';alert(1);'");
            pager = new Pager { ID = "pg" };
            pager.SetPage(95);
            Assert.Contains("self.location.href='/list.aspx?x=\\u0027;alert(1);\\u0027", Render(pager));
        }

        [Fact]
        public void PageIndexPastLastIsResetAndPageSizeComesFromQuery()
        {
            Request("pg=9");
            Pager pager = new Pager { ID = "pg" };
            pager.SetPage(95);
            // Asking for page 9 of 5 falls back to page 1.
            Assert.Equal(1, pager.PageIndex);

            Request("pg=2&pgs=10");
            pager = new Pager { ID = "pg" };
            pager.SetPage(95);
            // With pgs=10, the 95 rows make 10 pages.
            Assert.Equal(10, pager.PageTotal);
            Assert.Contains("<a href=\"/list.aspx?pg=3&pgs=10\">", Render(pager));
        }

        [Fact]
        public void WhereAndOrderTravelProtectedInLinks()
        {
            Request("pg=1");
            Pager pager = new Pager { ID = "pg", PageWhere = "Name = '张三'", PageOrder = "Id DESC" };
            pager.SetPage(95);
            Match link = Regex.Match(Render(pager), "href=\"/list.aspx\\?pg=2(&pgw=\\w+&pgo=\\w+)\"");
            Assert.True(link.Success);
            // The hosted page's pgo value decrypts with TestKey, the PagerHashKey set in that
            // site's web.config.
            Assert.Equal("Id DESC", EnDeStr.DecryptDES(Regex.Match(host.Get("job=pager"), "pgo=(\\w+)").Groups[1].Value, "TestKey"));

            Request("pg=2" + link.Groups[1].Value);
            Pager next = new Pager { ID = "pg" };
            // Where and order are read back from pgw and pgo before SetPage is called, and the
            // next page's link carries them unchanged.
            Assert.Equal("Name = '张三'", next.PageWhere);
            Assert.Equal("Id DESC", next.PageOrder);
            next.SetPage(95);
            Assert.Contains("href=\"/list.aspx?pg=3" + link.Groups[1].Value + "\"", Render(next));

            Request("pg=1&pgw=");
            Assert.Equal("", new Pager { ID = "pg" }.PageWhere);
        }

        [Fact]
        public void FixedDisplaysWithoutIdOrContext()
        {
            Request("");
            Assert.Contains("你未设置分页控件ID", Render(new Pager()));
            // Without an ID, or without a current context, the pager renders fixed text instead of
            // pages.
            HttpContext.Current = null;
            Assert.Contains("分页控件（Pager Control）: <u>首页</u>", Render(new Pager { ID = "pg" }));
        }
    }
}

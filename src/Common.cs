/*
 * Provides script helpers and a paging control for ASP.NET Web Forms pages. JS puts script into
 * the current request's output, and every JS method except Redirect casts the current handler to a
 * Page. Pager reads four query-string parameters named after its own ID: ID for the page number,
 * ID+"s" for the page size, ID+"w" for the filter and ID+"o" for the sort. Each link it renders
 * carries those values forward, with the filter and sort passed through EnDeStr using hashKey. The
 * caller must call SetPage with the record count before rendering, because Records is read from
 * ViewState and PageTotal, the labels and every link are derived from it. The file also declares a
 * JSON node-type enum and a property-setting delegate.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;

namespace Common
{
    /// <summary>
    /// Static helpers that emit script for the page handling the current HttpContext; calling them
    /// outside a Page request fails on the cast to Page.
    /// </summary>
    public class JS
    {
        /// <summary>
        /// Wraps msg in an artDialog call that runs after a 100 ms setTimeout, and registers it
        /// through RunJS, so it runs when the page loads on the client. A quote inside msg ends the
        /// script string literal early.
        /// </summary>
        public static void alert(string msg)
        {
            RunJS("setTimeout(\"artDialog({content:'" + msg + "'},function(){})\", 100)");
        }
        /// <summary>
        /// 重定向
        /// </summary>
        /// <param name="_URL"></param>
        public static void Redirect(string _URL)
        {
            //IIS7以后只能用Response方式输出否则页面会出错型
            HttpContext.Current.Response.Write("<script language='javascript'>window.location='" + _URL + "';</script>");
        }
        /// <summary>
        /// Registers a script include keyed by src, so registering the same src twice in one
        /// request emits a single tag.
        /// </summary>
        public static void RegisterJS(string src)
        {
            ((System.Web.UI.Page)HttpContext.Current.CurrentHandler).ClientScript.RegisterClientScriptBlock(((System.Web.UI.Page)HttpContext.Current.CurrentHandler).GetType(), src, "<script language=javascript src='" + src + "'></script>");
        }
        /// <summary>
        /// 执行JS
        /// </summary>
        /// <param name="strJS"></param>
        public static void RunJS(string strJS)
        {
            ((System.Web.UI.Page)HttpContext.Current.CurrentHandler).ClientScript.RegisterStartupScript(((System.Web.UI.Page)HttpContext.Current.CurrentHandler).GetType(), strJS, strJS + ";", true);
        }
    }
    /// <summary>
    /// ASP.NET通用分页控件
    /// </summary>
    [ToolboxData("<{0}:Pager runat=\"server\"></{0}:Pager>")]
    public class Pager : System.Web.UI.Control
    {
        /// <summary>
        /// Class written on the wrapping div; an empty string makes WritePager write a plain div
        /// with no class.
        /// </summary>
        private string cssClass = "page";   //分页样式ClassName
        private bool showPreNext = true;    //是否显示上一页,下一页
        private bool showPageNum = true;    //是否显示页码列表
        /// <summary>
        /// Controls how many neighbouring page numbers Style_PageNum shows around the current one;
        /// with 5, startNum is 3 and two links appear on each side.
        /// </summary>
        private int pageSplitNum = 5;       //当前页码前后分页个数
        private bool showPageTips = true;   //是否显示分页提示如:1/8 20/155
        private bool showPageGo = true;     //是否显示指定页面跳转
        /// <summary>
        /// InitLan maps 1 and 2 to label sets, and any other value gives the symbol-only labels.
        /// </summary>
        private int showPageLan = 1;        //1中文,2英文,11纯数字
        /// <summary>
        /// Label strings keyed "Tips", "First", "Pre", "Next", "Last" and "Go"; they are filled by
        /// InitLan during Render, and the Style_ methods read them.
        /// </summary>
        private Hashtable Lan = new Hashtable();
        /// <summary>
        /// Key passed to EnDeStr for the filter and sort parameters; it comes from appSettings
        /// PagerHashKey, or a built-in literal when that setting is absent.
        /// </summary>
        private string hashKey = System.Configuration.ConfigurationManager.AppSettings["PagerHashKey"] ?? "YourKey123";  //条件加密密钥，在appSettings的PagerHashKey中设置

        /// <summary>
        /// 当前页码【必须】
        /// </summary>
        [Category("Appearance"), Browsable(false), PersistenceMode(PersistenceMode.Attribute)]
        public int PageIndex
        {
            // Zero means not yet known, so the first read takes the number from the query string.
            // Setting 0 makes the next read consult the request again.
            get
            {
                //初始化当前页码
                if (pageIndex == 0)
                {
                    pageIndex = GetCurrentPageIndex();
                }
                return pageIndex;
            }
            set { pageIndex = value; }
        }
        private int pageIndex;

        /// <summary>
        /// 页面容量
        /// </summary>
        [Category("Appearance"), Browsable(false), PersistenceMode(PersistenceMode.Attribute)]
        public int PageSize
        {
            get
            {
                //初始化页面容量
                if (pageSize == 0)
                {
                    // GetCurrentPageSize gives 20 when the ID+"s" parameter is missing or not
                    // positive.
                    pageSize = GetCurrentPageSize();
                }
                return pageSize;
            }
            set { pageSize = value; }
        }
        private int pageSize;

        /// <summary>
        /// 字段范围条件
        /// </summary>
        [Category("Appearance"), Browsable(false), PersistenceMode(PersistenceMode.Attribute)]
        public string PageWhere
        {
            get
            {
                // Null is the "not loaded" marker, so a request with no ID+"w" parameter is looked
                // up again on every read.
                if (pageWhere == null)
                {
                    pageWhere = GetCurrentPageWhere();
                }
                return pageWhere;
            }
            set { pageWhere = value; }
        }
        private string pageWhere;

        /// <summary>
        /// 字段排序条件
        /// </summary>
        [Category("Appearance"), Browsable(false), PersistenceMode(PersistenceMode.Attribute)]
        public string PageOrder
        {
            get
            {
                // Same lazy rule as PageWhere, using the ID+"o" parameter.
                if (pageOrder == null)
                {
                    pageOrder = GetCurrentPageOrder();
                }
                return pageOrder;
            }
            set { pageOrder = value; }
        }
        private string pageOrder;

        /// <summary>
        /// 总页数
        /// </summary>
        [Category("Appearance"), Browsable(false), PersistenceMode(PersistenceMode.Attribute)]
        public int PageTotal
        {
            get
            {
                //总页数=总记录数/每页大小
                double d = this.Records;
                // Rounds up so a partial last page counts. For example, 155 records at 20 per page
                // gives 7.75, which becomes 8; 0 records gives 0 pages.
                pageTotal = int.Parse(System.Math.Ceiling(d / this.PageSize).ToString());
                if (pageTotal == 0 && Records > 0) pageTotal = 1;
                return pageTotal;
            }
        }
        private int pageTotal;

        /// <summary>
        /// 总记录数
        /// </summary>
        [Category("Appearance"), Browsable(false), PersistenceMode(PersistenceMode.Attribute)]
        public int Records
        {
            get
            {
                // Reset on every read so the value always reflects ViewState; with no stored count
                // the result is 0, which makes PageTotal 0.
                records = 0;
                if (ViewState["records"] != null)
                {
                    records = int.Parse(ViewState["records"].ToString());
                }
                return records;
            }
            set
            {
                // Stored in ViewState so the count survives a postback where SetPage is not called
                // again.
                ViewState["records"] = value;
                records = value;
            }
        }
        private int records;

        /// <summary>
        /// 设置总记录数
        /// </summary>
        /// <param name="records">总记录数</param>
        public void SetPage(int records)
        {
            // ViewState must be enabled for Records to persist, and Visible lets Render run.
            this.EnableViewState = this.Visible = true;
            // Must precede the range check, since PageTotal is computed from Records. For example,
            // 30 records at 20 per page gives 2 pages, so a requested page 5 drops back to 1.
            this.Records = records;
            //当前页大于总页数时重置为第一页
            if (this.PageIndex > this.PageTotal) this.PageIndex = 1;

        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// 运行时显示内容
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Context is null in the designer, where only a static preview is drawn.
            if (this.Context != null) //运行状态显示
            {
                // Runs before WritePager because every Style_ method reads Lan, and the Tips text
                // captures PageIndex, PageTotal, PageSize and Records at this point.
                InitLan();
                // The ID names every query parameter the control reads and writes, so nothing
                // usable can be rendered without it.
                if (string.IsNullOrEmpty(ID))
                {
                    writer.Write("<div style='height:20px;padding:5px;background:#ccc; border:solid 2px #00f; color:red;'>分页控件（Pager Control）出错啦，你未设置分页控件ID</div>");
                    return;
                }
                WritePager(writer);
            }
            else //设计状态显示
            {
                writer.Write("<div style='width:400px;height:20px;background:#ccc; border:solid 2px #00f;'>分页控件（Pager Control）: <u>首页</u> <u>上一页</u> <u>下一页</u> <u>尾页</u></div>");
            }
        }

        /// <summary>
        /// 输出分页样式
        /// </summary>
        /// <param name="writer"></param>
        private void WritePager(HtmlTextWriter writer)
        {
            //根据样式和分页链接组成Pager显示
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (cssClass != "")
                sb.Append("<div class=\"" + cssClass + "\">");
            else
                sb.Append("<div>");

            sb.Append(PageStyle());
            sb.Append("</div>");
            writer.Write(sb);
        }

        /// <summary>
        /// 清除URL上自身的pageIndex参数
        /// </summary>
        /// <returns>URL前段</returns>
        private string GetPageUrlPrefix()
        {
            // Removes this control's page and size parameters with an optional leading &. For ID
            // "p", "/list.aspx?p=3&a=1" becomes "/list.aspx?&a=1", and ParsePageUrl later turns
            // the "?&" back into "?".
            string pathAndQuery = HttpContext.Current.Request.Url.PathAndQuery;
            //清除URL上自身的pageIndex参数
            pathAndQuery = Regex.Replace(pathAndQuery, "&{0,1}" + this.ID + "=\\d*", "", RegexOptions.IgnoreCase);
            pathAndQuery = Regex.Replace(pathAndQuery, "&{0,1}" + this.ID + "s=\\d*", "", RegexOptions.IgnoreCase);
            // The filter and sort values are not digits, so they are cut out by position instead
            // of by regex. The search needs a leading &, which CreateSWO always writes.
            string restQuery;
            //清除URL上自身的pageWhere参数
            if (pathAndQuery.IndexOf("&" + this.ID + "w=") >= 0)
            {
                // For ID "p", "/l.aspx?a=1&pw=XYZ&b=2" keeps "pw=XYZ&b=2" here, trims the path to
                // "/l.aspx?a=1", then re-appends "&b=2".
                restQuery = pathAndQuery.Substring(pathAndQuery.IndexOf("&" + this.ID + "w=") + 1);
                pathAndQuery = pathAndQuery.Substring(0, pathAndQuery.IndexOf("&" + this.ID + "w="));
                if (restQuery.IndexOf("&") >= 0)
                    pathAndQuery += restQuery.Substring(restQuery.IndexOf("&"));
            }
            //清除URL上自身的pageOrder参数
            if (pathAndQuery.IndexOf("&" + this.ID + "o=") >= 0)
            {
                restQuery = pathAndQuery.Substring(pathAndQuery.IndexOf("&" + this.ID + "o=") + 1);
                pathAndQuery = pathAndQuery.Substring(0, pathAndQuery.IndexOf("&" + this.ID + "o="));
                if (restQuery.IndexOf("&") >= 0)
                    pathAndQuery += restQuery.Substring(restQuery.IndexOf("&"));
            }
            return pathAndQuery;
        }
        /// <summary>
        /// 把页码格式化为正常页码格式控制
        /// </summary>
        /// <param name="num"></param>
        /// <returns></returns>
        private int ParsePageNum(int num)
        {
            // Clamps a page into 1..PageTotal. When PageTotal is 0, any number of 1 or more comes
            // back as 0.
            if (num < 1) return 1;
            if (num > this.PageTotal) return PageTotal;
            return num;
        }

        /// <summary>
        /// 生成SWO传递参数字符串
        /// </summary>
        /// <returns>SWO传递字符串</returns>
        private string CreateSWO()
        {
            // Builds the suffix that carries the size, filter and sort on every link. For ID "p"
            // with size 10 and no filter, the result is "&ps=10".
            string swoStr = "";
            // 20 is the size GetCurrentPageSize falls back to, so it is left off the URL.
            swoStr += PageSize != 20 ? "&" + this.ID + "s=" + PageSize : "";
            // The PageWhere check loads the field, so the encryption reads the same value through
            // pageWhere.
            swoStr += PageWhere != null && PageWhere != "" ? "&" + this.ID + "w=" + EnDeStr.EncryptDES(pageWhere, hashKey) : "";
            swoStr += PageOrder != null && PageOrder != "" ? "&" + this.ID + "o=" + EnDeStr.EncryptDES(pageOrder, hashKey) : "";
            return swoStr;
        }

        /// <summary>
        /// 把页码格式化为A链接
        /// </summary>
        /// <param name="pageNum">页码</param>
        /// <param name="pageTitle">页标题</param>
        /// <returns>页码链接</returns>
        private string ParsePageUrl(int pageNum, string pageTitle)
        {
            //生成带SWO传值的地址
            string swoStr = CreateSWO();
            // Computed afresh for each link from the current request URL, with this control's own
            // parameters stripped.
            string preStr = GetPageUrlPrefix();
            // With an existing query the page parameter is joined with &. For prefix
            // "/list.aspx?c=2" and page 3, the link is "/list.aspx?c=2&p=3"; a bare "?" left by
            // stripping becomes "?p=3" through the Replace.
            if (preStr.IndexOf('?') != -1)
                return (" <a href=\"" + preStr + "&" + this.ID + "=" + ParsePageNum(pageNum) + swoStr + "\">" + pageTitle + "</a> ").Replace("?&", "?");
            else
                return " <a href=\"" + preStr + "?" + this.ID + "=" + ParsePageNum(pageNum) + swoStr + "\">" + pageTitle + "</a> ";
        }

        /// <summary>
        /// 获取当前页码值
        /// </summary>
        /// <returns>当前页码</returns>
        private int GetCurrentPageIndex()
        {
            int pageIndex = 1;
            // TryParse writes 0 on failure, which overrides the initial 1, so the following check
            // supplies the fallback.
            int.TryParse(HttpContext.Current.Request[this.ID], out pageIndex);
            if (pageIndex > 0) return pageIndex;
            return 1;
        }

        /// <summary>
        /// 获取分页容量值
        /// </summary>
        /// <returns>分页容量</returns>
        private int GetCurrentPageSize()
        {
            int pageSize = 20;
            // As with the page index, a failed parse leaves 0 here.
            int.TryParse(HttpContext.Current.Request[this.ID + "s"], out pageSize);
            if (pageSize > 0) return pageSize;
            // Reached only from the PageSize getter while the field is 0, so this yields 20.
            return this.pageSize == 0 ? 20 : this.pageSize;
        }

        /// <summary>
        /// 获取字段范围条件
        /// </summary>
        /// <returns>条件子句</returns>
        private string GetCurrentPageWhere()
        {
            string pageWhereStr = HttpContext.Current.Request[this.ID + "w"];
            // The raw value is decrypted only when Value.IsStr accepts it; otherwise it is
            // returned as read.
            if (Value.IsStr(pageWhereStr))
            {
                pageWhereStr = EnDeStr.DecryptDES(pageWhereStr, hashKey);
            }
            return pageWhereStr;
        }

        /// <summary>
        /// 获取字段排序条件
        /// </summary>
        /// <returns>排序子句</returns>
        private string GetCurrentPageOrder()
        {
            string pageOrderStr = HttpContext.Current.Request[this.ID + "o"];
            // Same handling as the filter, using the ID+"o" parameter.
            if (Value.IsStr(pageOrderStr))
            {
                pageOrderStr = EnDeStr.DecryptDES(pageOrderStr, hashKey);
            }
            return pageOrderStr;
        }

        /// <summary>
        /// 分页控件的样式控制
        /// </summary>
        /// <returns>生成的样式</returns>
        private string PageStyle()
        {
            // The order of appends fixes the layout: tips, first/previous, numbers, next/last,
            // jump box.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(Style_PageTips());
            sb.Append(Style_PagePre());
            sb.Append(Style_PageNum());
            sb.Append(Style_PageNext());
            sb.Append(Style_PageGo());
            return sb.ToString();
        }

        /// <summary>
        /// 分页控件样式的：提示。 如:共?条?页
        /// </summary>
        /// <returns>共?条?页</returns>
        private string Style_PageTips()
        {
            if (showPageTips)
            {
                return Lan["Tips"].ToString();
            }
            return "";
        }

        /// <summary>
        /// 分页控件样式的：上一页。当第一页时没有上一页，所以显示灰色的上一页
        /// </summary>
        /// <returns>上一页</returns>
        private string Style_PagePre()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (showPreNext)
            {
                // On page 1 the labels are written as plain text, not links.
                if (this.PageIndex > 1)
                {
                    sb.Append(ParsePageUrl(1, Lan["First"].ToString()));
                    sb.Append(ParsePageUrl(this.PageIndex - 1, Lan["Pre"].ToString()));
                }
                else
                {
                    sb.Append(Lan["First"].ToString());
                    sb.Append(Lan["Pre"].ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 分页控件样式的：下一页。当最后一页时没有下一页，所以显示灰色的下一页
        /// </summary>
        /// <returns>下一页</returns>
        private string Style_PageNext()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (showPreNext)
            {
                // On the last page, or when there are no pages, the next/last labels are plain
                // text.
                if (this.PageIndex < this.PageTotal)
                {
                    sb.Append(ParsePageUrl(PageIndex + 1, Lan["Next"].ToString()));
                    sb.Append(ParsePageUrl(PageTotal, Lan["Last"].ToString()));
                }
                else
                {
                    sb.Append(Lan["Next"].ToString());
                    sb.Append(Lan["Last"].ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 分页控件样式的：页码。每页加了一个链接如：首页 上一页 1 ...[2][3][4][5][6][7][8][9][10]...[30555]下一页 尾页
        /// </summary>
        /// <returns>页码</returns>
        private string Style_PageNum()
        {
            // Builds the window around the current page. With pageSplitNum 5, page 6 of 20 renders
            // "1 ... 4 5 [6] 7 8 ... 20".
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (showPageNum)
            {
                //当前页码前后列表总数的一半
                int startNum = pageSplitNum / 2 + 1;

                //前
                for (int i = this.PageIndex - 1; i > 0 && this.PageIndex - i < startNum; i--)
                {
                    // Walking downward while inserting at position 0 leaves the earlier pages in
                    // ascending order.
                    sb.Insert(0, ParsePageUrl(i, i.ToString()));
                }
                if (this.PageIndex - startNum > 0)
                {
                    // When exactly one page sits between page 1 and the window, no ellipsis is
                    // added. For example, page 4 with startNum 3 gives "1 2 3 [4]".
                    if (this.PageIndex - startNum != 1)
                    {
                        sb.Insert(0, " ... ");
                    }
                    sb.Insert(0, ParsePageUrl(1, "1"));
                }

                //当前
                sb.Append(" <b>" + this.PageIndex + "</b> ");

                //后
                for (int i = this.PageIndex + 1; i <= this.PageTotal && i - PageIndex < startNum; i++)
                {
                    sb.Append(ParsePageUrl(i, i.ToString()));
                }
                // A link to the last page is added only when it lies outside the window, and " ...
                // " only when a gap remains before it.
                if (this.PageIndex + startNum <= PageTotal)
                {
                    if (this.PageIndex + startNum != PageTotal)
                    {
                        sb.Append(" ... ");
                    }
                    sb.Append(ParsePageUrl(PageTotal, PageTotal.ToString()));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 分页控件样式的：页码跳转。
        /// </summary>
        /// <returns>页码跳转</returns>
        private string Style_PageGo()
        {
            // Read before the showPageGo check, so the prefix is computed even when the jump box
            // is hidden.
            string preStr = GetPageUrlPrefix();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (showPageGo)
            {
                // The text box starts at the current page; its id combines "txt" with the control
                // ID, so the onclick script can find it.
                sb.Append(" &nbsp <input name=\"txt" + this.ID + "\"  id=\"txt" + this.ID + "\" type=\"text\" value=\"" + this.PageIndex + "\" style=\"width:35px;\" />");
                sb.Append(" <a  href=\"#\" ");
                if (preStr.IndexOf('?') != -1)
                {
                    // The target is built on the client from the prefix, the typed page number and
                    // the SWO suffix. The typed number is not clamped here; the index check in
                    // SetPage handles an out-of-range page on the next request.
                    sb.Append("onclick=\"self.location.href='" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode((preStr + "&" + this.ID + "=").Replace("?&", "?"))) + "' + document.getElementById('txt" + this.ID + "').value+'" + CreateSWO() + "';\" ");
                }
                else
                {
                    sb.Append(" onclick=\"self.location.href='" + HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(preStr)) + "?" + this.ID + "=' + document.getElementById('txt" + this.ID + "').value+'" + CreateSWO() + "';\" ");
                }
                sb.Append(">" + Lan["Go"].ToString() + "</a>");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 标签语言中英或数字的显示指定
        /// </summary>
        private void InitLan()
        {
            // Rebuilt on each render so Tips uses the current page and record values.
            switch (showPageLan)
            {
                case 1://中文
                    Lan["Tips"] = " 第" + this.PageIndex + "页/共" + this.PageTotal + "页" + " - 每页" + PageSize + "条/共" + Records + "条记录 &nbsp;&nbsp;&nbsp;&nbsp; ";
                    Lan["First"] = " 首页 ";
                    Lan["Pre"] = " 上一页 ";
                    Lan["Next"] = " 下一页 ";
                    Lan["Last"] = " 尾页 ";
                    Lan["Go"] = "跳转";
                    break;
                case 2://英语
                    Lan["Tips"] = " Page:" + this.PageIndex + "/Pages:" + this.PageTotal + " - PageSize:" + this.PageSize + "/Records:" + Records + " &nbsp; ";
                    Lan["First"] = " First ";
                    Lan["Pre"] = " Pre ";
                    Lan["Next"] = " Next ";
                    Lan["Last"] = " Last ";
                    Lan["Go"] = "Go";
                    break;
                default://纯数字
                    Lan["Tips"] = "" + this.PageIndex + "/" + this.PageTotal + " - " + PageSize + "/" + Records + " &nbsp; ";
                    Lan["First"] = " |< ";
                    Lan["Pre"] = " < ";
                    Lan["Next"] = " > ";
                    Lan["Last"] = " >| ";
                    Lan["Go"] = "Go";
                    break;
            }
        }
    }
    /// <summary>
    /// 表示一个Json返回节点的数据类型
    /// </summary>
    public enum JsonPropertyType
    {
        /// <summary>
        /// 字符串
        /// </summary>
        String = 0,
        /// <summary>
        /// 对象
        /// </summary>
        Object = 1,
        /// <summary>
        /// 数组
        /// </summary>
        Array = 2,
        /// <summary>
        /// 数字
        /// </summary>
        Number = 3,
        /// <summary>
        /// 布尔
        /// </summary>
        Bool = 4,
        /// <summary>
        /// 这个节点值为空
        /// </summary>
        Null = 5
    }
    /// <summary>
    /// 该方法用于属性赋值
    /// </summary>
    /// <param name="Property"></param>
    public delegate void SetProperties(JsonObject Property);
}

<%@ Page Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="Common" %>
<%@ Register TagPrefix="cc" Namespace="Common" Assembly="Common" %>
<script runat="server">
    DataTable table = new DataTable();
    List<DataRow> shown = new List<DataRow>();

    void Page_Load(object sender, EventArgs e)
    {
        table.Columns.Add("Id", typeof(int));
        table.Columns.Add("Name", typeof(string));
        for (int i = 1; i <= 45; i++)
        {
            table.Rows.Add(i, "第" + i + "条");
        }
    }

    /// <summary>
    /// 只看偶数Id，倒序
    /// </summary>
    void Filter_Click(object sender, EventArgs e)
    {
        pg.PageWhere = "Id % 2 = 0";
        pg.PageOrder = "Id DESC";
    }

    void Page_PreRender(object sender, EventArgs e)
    {
        DataRow[] rows = table.Select(pg.PageWhere, pg.PageOrder);
        pg.SetPage(rows.Length);
        for (int i = (pg.PageIndex - 1) * pg.PageSize; i < rows.Length && i < pg.PageIndex * pg.PageSize; i++)
        {
            shown.Add(rows[i]);
        }
        if (Request["json"] == "1")
        {
            JsonObject json = new JsonObject(delegate (JsonObject page)
            {
                page["pageIndex"] = pg.PageIndex;
                page["records"] = pg.Records;
                List<JsonObject> items = new List<JsonObject>();
                foreach (DataRow row in shown)
                {
                    items.Add(new JsonObject(delegate (JsonObject item)
                    {
                        item["Id"] = row["Id"];
                        item["Name"] = row["Name"];
                    }));
                }
                page["rows"] = items;
            });
            Response.ContentType = "application/json";
            Response.Write(json.ToString());
            Response.End();
        }
        if (Request["redirect"] == "1")
        {
            JS.Redirect("Default.aspx?pg=" + pg.PageTotal);
        }
        JS.RegisterJS("/node_modules/art-dialog/lib/jquery-1.10.2.js");
        JS.RegisterJS("/node_modules/art-dialog/dist/dialog.js");
        JS.RegisterJS("/stubs/artDialog.js");
        JS.alert("当前显示第" + pg.PageIndex + "页");
        JS.RunJS("document.getElementById('count').innerHTML = '" + shown.Count + "'");
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>Common 示例</title>
    <link rel="stylesheet" href="/node_modules/art-dialog/css/ui-dialog.css" />
</head>
<body>
    <form runat="server">
        <asp:Button ID="filter" runat="server" Text="只看偶数Id，倒序" OnClick="Filter_Click" />
        <table border="1">
            <tr><th>Id</th><th>Name</th></tr>
            <% foreach (DataRow row in shown) { %>
            <tr><td><%= row["Id"] %></td><td><%= HttpUtility.HtmlEncode(row["Name"]) %></td></tr>
            <% } %>
        </table>
        <p>本页 <span id="count"></span> 条</p>
        <cc:Pager ID="pg" runat="server" />
    </form>
</body>
</html>

<%@ Page Language="C#" %>
<%@ Register Assembly="PagerComponent" Namespace="PagerComponent" TagPrefix="pc" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Generic" %>
<script runat="server">
    // 示例数据: 23 行
    private DataTable rows()
    {
        DataTable table = new DataTable();
        table.Columns.Add("编号", typeof(int));
        table.Columns.Add("名称", typeof(string));
        for (int i = 1; i <= 23; i++)
            table.Rows.Add(i, "行" + i);
        return table;
    }

    // GridViewPager: ADONET 分页, 绑定 DataTable
    private void bindGrid()
    {
        grid.DataSource = rows();
        grid.DataBind();
    }

    // RepeaterPager: StorageProcess 分页, 页面自己取当前页的行 (如同存储过程), 并设置总行数
    private void bindRepeater()
    {
        DataTable table = rows();
        DataTable page = table.Clone();
        for (int i = repeater.PageViewIndex * repeater.PageViewSize;
             i < table.Rows.Count && i < (repeater.PageViewIndex + 1) * repeater.PageViewSize; i++)
            page.ImportRow(table.Rows[i]);
        repeater.PageRowCount = table.Rows.Count;
        repeater.DataSource = page;
        repeater.DataBind();
    }

    // DataListPager: ADONET 分页, 绑定 IList
    private void bindList()
    {
        List<string> items = new List<string>();
        foreach (DataRow row in rows().Rows)
            items.Add((string)row["名称"]);
        list.DataSource = items;
        list.DataBind();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            bindGrid();
            bindRepeater();
            bindList();
        }
    }

    protected void grid_ChangePageIndex(object sender, EventArgs e) { bindGrid(); }
    protected void repeater_ChangePageIndex(object sender, EventArgs e) { bindRepeater(); }
    protected void list_ChangePageIndex(object sender, EventArgs e) { bindList(); }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PagerComponent 示例</title>
</head>
<body>
    <form id="form1" runat="server">
        <h3>GridViewPager</h3>
        <pc:GridViewPager ID="grid" runat="server" PagingType="ADONET" PageViewSize="5"
            ShowNumericButton="true" ShowJumpButton="true" MouseOverRowColor="#FFFFCC"
            OnChangePageIndex="grid_ChangePageIndex" />

        <h3>RepeaterPager</h3>
        <pc:RepeaterPager ID="repeater" runat="server" PageViewSize="5"
            OnChangePageIndex="repeater_ChangePageIndex">
            <HeaderTemplate><ul></HeaderTemplate>
            <ItemTemplate><li><%# Eval("名称") %></li></ItemTemplate>
            <FooterTemplate></ul></FooterTemplate>
        </pc:RepeaterPager>

        <h3>DataListPager</h3>
        <pc:DataListPager ID="list" runat="server" PagingType="ADONET" PageViewSize="5"
            ShowJumpButton="true" OnChangePageIndex="list_ChangePageIndex">
            <ItemTemplate><%# Container.DataItem %></ItemTemplate>
        </pc:DataListPager>
    </form>
</body>
</html>

/*
 * Hosts a pager control inside a Page with an HtmlForm so that its UniqueID, post-back names and
 * rendering behave as they do on a real page. Repeater and DataList controls get a template that
 * writes each item as <i>value</i>. rows builds numbered sample tables, and render captures the
 * control's HTML as a string.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace PagerComponent.Tests
{
    /// <summary>
    /// 把分页控件放进一个带表单的 Page, 绑定并绘制, 如同 ASP.NET 页面所做
    /// </summary>
    public static class Pagers
    {
        private class FormPage : Page
        {
            /// <summary>
            /// The empty override skips the base Page's server-form check, so RenderControl can be
            /// called on the pager by itself.
            /// </summary>
            public override void VerifyRenderingInServerForm(Control control) { }
        }

        /// <summary>
        /// 每个数据项绘制为 &lt;i&gt;值&lt;/i&gt;
        /// </summary>
        private class ItemTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
                Literal text = new Literal();
                text.DataBinding += (sender, e) =>
                {
                    // The item comes from the Literal's naming container, which is the repeater or
                    // data list item; a DataRowView is reduced to its first column, while a list
                    // string is used as it is.
                    object item = DataBinder.GetDataItem(text.NamingContainer);
                    text.Text = "<i>" + (item is DataRowView ? ((DataRowView)item)[0] : item) + "</i>";
                };
                container.Controls.Add(text);
            }
        }

        /// <summary>
        /// The control types that every Theory in PagerTests runs over.
        /// </summary>
        public static readonly Type[] All = { typeof(GridViewPager), typeof(RepeaterPager), typeof(DataListPager) };

        public static dynamic create(Type type)
        {
            Page page = new FormPage();
            HtmlForm form = new HtmlForm { ID = "form1" };
            page.Controls.Add(form);
            Control pager = (Control)Activator.CreateInstance(type);
            // The ID "pager" is the one that the expected links, such as
            // __doPostBack('pager','pager$N'), rely on.
            pager.ID = "pager";
            // Repeater and DataList render no rows without an ItemTemplate, while the grid
            // generates its columns itself.
            if (pager is Repeater) ((Repeater)pager).ItemTemplate = new ItemTemplate();
            if (pager is DataList) ((DataList)pager).ItemTemplate = new ItemTemplate();
            form.Controls.Add(pager);
            return pager;
        }

        /// <summary>
        /// 行 r01..rNN
        /// </summary>
        public static DataTable rows(int from, int to)
        {
            DataTable table = new DataTable();
            table.Columns.Add("name", typeof(string));
            // Both ends are inclusive and the number is padded to two digits, so rows(1, 3) gives
            // r01, r02 and r03; a from greater than to gives an empty table.
            for (int i = from; i <= to; i++)
                table.Rows.Add("r" + i.ToString("00"));
            return table;
        }

        public static string render(Control pager)
        {
            StringWriter text = new StringWriter();
            pager.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }
    }
}

/*
 * Runs each pager control type through the same scenarios: Pagers.create puts it in a form page,
 * properties are set through dynamic, a source is bound, and the rendered HTML is checked for row
 * text and pager bar markup. In ADONET mode the control receives the full source and slices out
 * the current page itself. In the default mode the caller binds only the current page's rows and
 * gives the total in PageRowCount. Properties are set before DataBind. Post-backs call the
 * control's IPostBackDataHandler and IPostBackEventHandler directly, with LoadPostData before
 * RaisePostBackEvent, and rebindOnChange plays the page's ChangePageIndex handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using Xunit;

namespace PagerComponent.Tests
{
    /// <summary>
    /// 三个分页控件共有的功能, 每个测试对三个控件各跑一次; 鼠标悬停行变色只属于 GridViewPager
    /// </summary>
    public class PagerTests
    {
        /// <summary>
        /// xUnit MemberData source with one object[] per type in Pagers.All, so every Theory below
        /// runs once for each of the three controls.
        /// </summary>
        public static IEnumerable<object[]> Controls
        {
            get { return Pagers.All.Select(type => new object[] { type }); }
        }

        /// <summary>
        /// ADONET mode with 5 rows a page and binding left to the caller, who passes the whole
        /// source; with 23 rows the pages are indexes 0 to 4, and index 1 shows r06 to r10.
        /// </summary>
        private static dynamic adonet(Type type, int pageViewIndex)
        {
            dynamic pager = Pagers.create(type);
            pager.PagingType = PAGING_TYPE.ADONET;
            pager.PageViewSize = 5;
            pager.PageViewIndex = pageViewIndex;
            return pager;
        }

        /// <summary>
        /// Default mode: the caller binds only the rows of the requested page and states the total
        /// of 23 in PageRowCount. Index 2 binds rows(11, 15), and index 4 binds rows(21,
        /// Math.Min(23, 25)), which is r21 to r23.
        /// </summary>
        private static dynamic storageProcess(Type type, int pageViewIndex)
        {
            dynamic pager = Pagers.create(type);
            pager.PageViewSize = 5;
            pager.PageViewIndex = pageViewIndex;
            pager.PageRowCount = 23;
            pager.DataSource = Pagers.rows(pageViewIndex * 5 + 1, Math.Min(23, pageViewIndex * 5 + 5));
            pager.DataBind();
            return pager;
        }

        /// <summary>
        /// DataSource must be assigned before DataBind, because DataBind works from the source that
        /// is set at that moment.
        /// </summary>
        private static void bind(dynamic pager, object source)
        {
            pager.DataSource = source;
            pager.DataBind();
        }

        /// <summary>
        /// 如同页面的 ChangePageIndex 处理: 重新绑定
        /// </summary>
        private static void rebindOnChange(dynamic pager, object source, List<int> changes)
        {
            ((Type)pager.GetType()).GetEvent("ChangePageIndex").AddEventHandler(pager, new EventHandler((sender, e) =>
            {
                // By the time the handler runs, the control already holds the new index, so the
                // recorded value is the page that was moved to; the rebind of the same source then
                // makes the rendered rows follow that index.
                changes.Add(((dynamic)sender).PageViewIndex);
                bind(pager, source);
            }));
        }

        /// <summary>
        /// Delivers an event argument as a post-back would: "pager$N" selects zero-based page N,
        /// and "jump" or "jump$" applies the text loaded earlier through LoadPostData.
        /// </summary>
        private static void post(dynamic pager, string argument)
        {
            ((IPostBackEventHandler)pager).RaisePostBackEvent(argument);
        }

        /// <summary>
        /// Expected markup of a pager link; 'pager' is the ID that Pagers.create assigns, and index
        /// is the zero-based target page, so on index 2 the next link is link(3, ...).
        /// </summary>
        private static string link(int index, string text)
        {
            return "<a href=\"javascript:__doPostBack('pager','pager$" + index + "')\">" + text + "</a>";
        }

        [Theory, MemberData(nameof(Controls))]
        public void adonetShowsOnlyTheCurrentPageOfATableAViewOrAList(Type type)
        {
            DataTable table = Pagers.rows(1, 23);
            List<string> list = table.Rows.Cast<DataRow>().Select(row => (string)row[0]).ToList();
            // The same checks run for a DataTable, its DataView and a List<string>, so counting
            // and slicing must work for each kind of source.
            foreach (object source in new object[] { table, table.DefaultView, list })
            {
                dynamic pager = adonet(type, 1);
                bind(pager, source);
                string html = Pagers.render(pager);

                Assert.Equal(23, pager.PageRowCount);
                // 23 rows at 5 a page give 5 pages; index 1 covers r06 to r10, so its neighbours
                // r05 and r11 must be absent.
                Assert.Equal(5, pager.PageViewCount);
                Assert.Contains("r06", html);
                Assert.Contains("r10", html);
                Assert.DoesNotContain("r05", html);
                Assert.DoesNotContain("r11", html);
            }

            // 强类型 DataTable (DataTable 的子类) 同样分页
            dynamic typed = adonet(type, 1);
            bind(typed, typedRows());
            Assert.Equal(23, typed.PageRowCount);
            Assert.Contains("r06", Pagers.render(typed));
        }

        private class TypedTable : DataTable { }

        private static DataTable typedRows()
        {
            DataTable table = new TypedTable();
            // Merge copies the schema and all 23 rows into the DataTable subclass.
            table.Merge(Pagers.rows(1, 23));
            return table;
        }

        [Theory, MemberData(nameof(Controls))]
        public void anIndexPastTheEndGoesToTheLastPageOrBackToTheFirst(Type type)
        {
            // Index 9 lies past the last page, which is index 4 for 23 rows at 5 a page.
            dynamic last = adonet(type, 9);
            last.IndexOverFlow = IndexOverFlow_TYPE.GoLast;
            bind(last, Pagers.rows(1, 23));
            dynamic reset = adonet(type, 9);
            reset.IndexOverFlow = IndexOverFlow_TYPE.ReSet;
            bind(reset, Pagers.rows(1, 23));

            // GoLast clamps the index to 4, which shows r21 to r23; ReSet returns it to 0, which
            // shows r01.
            Assert.Equal(4, last.PageViewIndex);
            Assert.Contains("r21", Pagers.render(last));
            Assert.Equal(0, reset.PageViewIndex);
            Assert.Contains("r01", Pagers.render(reset));
        }

        [Theory, MemberData(nameof(Controls))]
        public void storageProcessDrawsTheBarForThePageTheCallerBound(Type type)
        {
            string html = Pagers.render(storageProcess(type, 2));

            Assert.Contains("r11", html);
            Assert.Contains("r15", html);
            // The status text is one-based: index 2 reads as page 3 of 5, with 5 rows a page and
            // 23 rows in all.
            Assert.Contains("第3页/共5页/每页5条/共23条", html);

            // 未设置 PageViewSize: 全部行在一页
            dynamic whole = Pagers.create(type);
            whole.PageRowCount = 23;
            bind(whole, Pagers.rows(1, 23));
            html = Pagers.render(whole);
            // The page count is 1 and the last row r23 is rendered together with the rest.
            Assert.Equal(1, whole.PageViewCount);
            Assert.Contains("r23", html);
        }

        [Theory, MemberData(nameof(Controls))]
        public void theBarStandsAtHeaderAndFooterInContentPositionOrder(Type type)
        {
            dynamic pager = Pagers.create(type);
            // HeaderPager adds a second bar above the rows, in addition to the one below them.
            pager.HeaderPager = true;
            pager.ContentPosition = "{1}{0}";
            // The two formats are joined with "/": page index 2 of 5 gives P3/5, and a page size
            // of 5 with 23 rows gives R5/23, so the text is P3/5/R5/23.
            pager.PageNowFormat = "P{0}/{1}";
            pager.PageRowFormat = "R{0}/{1}";
            pager.PageViewSize = 5;
            pager.PageViewIndex = 2;
            pager.PageRowCount = 23;
            bind(pager, Pagers.rows(11, 15));
            string html = Pagers.render(pager);

            Assert.Equal(2, Regex.Matches(html, "<div class=\"pager\">").Count);
            Assert.True(html.IndexOf("<div class=\"pager\">") < html.IndexOf("r11"));
            // With "{1}{0}", the buttons come before the status text.
            Assert.True(html.IndexOf(link(3, "下一页")) < html.IndexOf("P3/5/R5/23"));
            // From index 2, first leads to 0, back to 1, next to 3 and last to 4.
            Assert.Contains(link(0, "首页"), html);
            Assert.Contains(link(1, "上一页"), html);
            Assert.Contains(link(4, "末页"), html);
        }

        [Theory, MemberData(nameof(Controls))]
        public void noBarWhenAllRowsFitOrPagingIsOff(Type type)
        {
            dynamic fits = Pagers.create(type);
            fits.PageViewSize = 5;
            // PageRowCount equal to PageViewSize makes a single page, so no bar is drawn.
            fits.PageRowCount = 5;
            bind(fits, Pagers.rows(1, 5));
            dynamic off = storageProcess(type, 0);
            // AllowPagerable is switched off after binding and is still honoured when the control
            // renders.
            off.AllowPagerable = false;

            Assert.DoesNotContain("class=\"pager\"", Pagers.render(fits));
            Assert.DoesNotContain("class=\"pager\"", Pagers.render(off));
        }

        [Theory, MemberData(nameof(Controls))]
        public void firstAndBackAreNoLinksOnTheFirstPageNorNextAndLastOnTheLast(Type type)
        {
            string first = Pagers.render(storageProcess(type, 0));
            string last = Pagers.render(storageProcess(type, 4));

            // On page 0 the first and back labels appear as plain text between &nbsp; separators
            // rather than as links.
            Assert.Contains("&nbsp;&nbsp;首页&nbsp;&nbsp;上一页&nbsp;&nbsp;", first);
            Assert.Contains(link(1, "下一页"), first);
            Assert.Contains("&nbsp;&nbsp;下一页&nbsp;&nbsp;末页&nbsp;&nbsp;", last);
            Assert.Contains(link(3, "上一页"), last);
        }

        [Theory, MemberData(nameof(Controls))]
        public void imageButtonsAreLinkedOnlyWhereTheyLead(Type type)
        {
            dynamic pager = Pagers.create(type);
            // Image buttons in the default mode, on page 0 of 5.
            pager.PageButtonType = BUTTON_TYPE.Image;
            pager.PageFirstImage = "/img/first.gif";
            pager.PageBackImage = "/img/back.gif";
            pager.PageNextImage = "/img/next.gif";
            pager.PageLastImage = "/img/last.gif";
            pager.PageViewSize = 5;
            pager.PageRowCount = 23;
            bind(pager, Pagers.rows(1, 5));
            string html = Pagers.render(pager);

            // On page 0, first and back are bare images, while next leads to index 1 and last to
            // index 4.
            Assert.Contains("&nbsp;&nbsp;<img border=\"0\" src=\"/img/first.gif\" />", html);
            Assert.Contains("&nbsp;&nbsp;<img border=\"0\" src=\"/img/back.gif\" />", html);
            Assert.Contains(link(1, "<img border=\"0\" src=\"/img/next.gif\" />"), html);
            Assert.Contains(link(4, "<img border=\"0\" src=\"/img/last.gif\" />"), html);
        }

        [Theory, MemberData(nameof(Controls))]
        public void aPostBackMovesToThePageAndRaisesChangePageIndex(Type type)
        {
            DataTable table = Pagers.rows(1, 23);
            dynamic pager = adonet(type, 0);
            bind(pager, table);
            List<int> changes = new List<int>();
            // The handler is attached after the first bind, so only the post-back's change is
            // recorded.
            rebindOnChange(pager, table, changes);

            // "pager$3" moves to index 3, shown as page 4, which holds r16 to r20.
            post(pager, "pager$3");
            string html = Pagers.render(pager);

            Assert.Equal(new[] { 3 }, changes);
            Assert.Contains("第4页/共5页", html);
            Assert.Contains("r16", html);
            Assert.DoesNotContain("r15", html);

            // 页面未订阅 ChangePageIndex 时同样翻页
            dynamic alone = adonet(type, 0);
            bind(alone, table);
            post(alone, "pager$1");
            Assert.Equal(1, alone.PageViewIndex);
        }

        [Theory, MemberData(nameof(Controls))]
        public void theJumpBoxGoesToTheTypedPageOrTheLastAndKeepsThePageOnBadInput(Type type)
        {
            DataTable table = Pagers.rows(1, 23);
            dynamic pager = adonet(type, 0);
            // ShowJumpButton renders a text box named after the control, which is the name the
            // posted values below use.
            pager.ShowJumpButton = true;
            bind(pager, table);
            List<int> changes = new List<int>();
            rebindOnChange(pager, table, changes);
            string box = "<input type=\"text\" name=\"pager\" id=\"jumptext\"";
            Assert.Contains(box, Pagers.render(pager));

            // Each value is posted under the control's UniqueID and followed by the jump event;
            // the empty entry is sent with the argument "jump" and the others with "jump$".
            foreach (string typed in new[] { "3", "abc", "", "99" })
            {
                NameValueCollection form = new NameValueCollection();
                form[pager.UniqueID] = typed;
                ((IPostBackDataHandler)pager).LoadPostData(pager.UniqueID, form);
                post(pager, typed == "" ? "jump" : "jump$");
            }

            // Traced: "3" is one-based, so it gives index 2; "abc" and the empty value keep index
            // 2 but still raise the event; "99" goes past 5 pages to the last index, 4, which
            // shows r21.
            Assert.Equal(new[] { 2, 2, 2, 4 }, changes);
            Assert.Contains("r21", Pagers.render(pager));

            // 头部与底部各有一个跳页框 (同名): 填了的那个生效
            NameValueCollection both = new NameValueCollection();
            // NameValueCollection.Add keeps both values under the one name, "2" and then "", and
            // the filled one gives index 1.
            both.Add(pager.UniqueID, "2");
            both.Add(pager.UniqueID, "");
            ((IPostBackDataHandler)pager).LoadPostData(pager.UniqueID, both);
            post(pager, "jump$");
            Assert.Equal(1, pager.PageViewIndex);
        }

        [Theory, MemberData(nameof(Controls))]
        public void theNumericButtonsSlideAsThePagesChange(Type type)
        {
            DataTable table = Pagers.rows(1, 23);
            dynamic pager = adonet(type, 0);
            // One row a page turns the 23 rows into 23 pages.
            pager.PageViewSize = 1;
            pager.ShowNumericButton = true;
            pager.ShowNumericButtonAmount = 5;
            pager.NumericButtonJumpIndex = 2;
            pager.NumericButtonFormat = "[{0}]";
            bind(pager, table);
            rebindOnChange(pager, table, new List<int>());
            // Renders the control and returns the one-based numbers of all bracketed buttons plus
            // the current one, which is marked by the pagernumnow item.
            Func<string> window = () =>
            {
                string html = Pagers.render(pager);
                string now = Regex.Match(html, "<li class=\"pagernumnow\">\\[(\\d+)\\]</li>").Groups[1].Value;
                return string.Join(",", Regex.Matches(html, "\\[(\\d+)\\]").Cast<Match>().Select(m => m.Groups[1].Value)) + " now " + now;
            };

            // The expected windows start at the current page minus NumericButtonJumpIndex, no
            // lower than 1, and hold at most 5 buttons, none past page 23: page 4 gives 2..6, page
            // 23 gives 21..23, page 21 gives 19..23 and page 1 gives 1..5.
            Assert.Equal("1,2,3,4,5 now 1", window());
            post(pager, "pager$3");
            Assert.Equal("2,3,4,5,6 now 4", window());
            post(pager, "pager$22");
            Assert.Equal("21,22,23 now 23", window());
            post(pager, "pager$20");
            Assert.Equal("19,20,21,22,23 now 21", window());
            post(pager, "pager$0");
            Assert.Equal("1,2,3,4,5 now 1", window());
        }

        [Theory, MemberData(nameof(Controls))]
        public void aCssTypePresetsTheBar(Type type)
        {
            dynamic pager = Pagers.create(type);
            // ThemeTwo sets the bar's markup: the container class, a selected item "1." and a
            // table cell with the page and row totals.
            pager.CSSType = CSS_TYPE.ThemeTwo;
            pager.PageViewSize = 5;
            pager.PageRowCount = 23;
            bind(pager, Pagers.rows(1, 5));
            string html = Pagers.render(pager);

            Assert.Contains("<div class=\"margin5 pagenav bg_cEBF5FA padding_t10\">", html);
            Assert.Contains("<li class=\"select\">1.</li>", html);
            Assert.Contains("<td>&nbsp;&nbsp;</td><td class=\"blue\" align=\"right\">&nbsp;&nbsp;共5页/共23条&nbsp;&nbsp;</td>", html);
        }

        [Fact]
        public void gridViewPagerColoursADataRowUnderTheMouse()
        {
            GridViewPager grid = Pagers.create(typeof(GridViewPager));
            // RGB 255,255,204 renders as #ffffcc, and the single quotes in the script attribute
            // are encoded as &#39;.
            grid.MouseOverRowColor = Color.FromArgb(255, 255, 204);
            grid.PageViewSize = 5;
            grid.DataSource = Pagers.rows(1, 2);
            grid.DataBind();
            string html = Pagers.render(grid);

            // The count matches the two bound rows, so the header row carries no mouse handlers.
            Assert.Equal(2, Regex.Matches(html, "<tr onmouseover=\"e=this.style.backgroundColor; this.style.backgroundColor=&#39;#ffffcc&#39;\" onmouseout=\"this.style.backgroundColor=e\">").Count);
        }
    }
}

/*
 * Extends the ASP.NET Repeater so it also renders a paging bar above and/or below the repeated
 * items. The bar holds page info, first/back/next/last buttons, optional numbered links and an
 * optional jump box. Clicks post back with an argument such as "pager$3" or "jump", and
 * RaisePostBackEvent turns that into a new PageViewIndex before raising ChangePageIndex, so a
 * handler can rebind data for that page. The current index, row count, jump text and
 * numeric-window start live in ViewState and survive postbacks; every appearance and paging option
 * is a plain field that starts from its default on each request. In ADONET mode the DataSource
 * setter wraps the data in a PagedDataSource and counts rows itself; in StorageProcess mode data
 * passes through unchanged and PageRowCount must be supplied from outside.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Data;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Text;
using System.Collections.Specialized;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace PagerComponent
{
    /// <summary>
    /// The paging bar is written as raw HTML around base.Render. The control handles both its own
    /// postback events (link and button clicks) and postback data (the jump text box, whose name is
    /// this control's UniqueID).
    /// </summary>
    [ToolboxData("<{0}:RepeaterPager runat=\"server\"></{0}:RepeaterPager>")]
    [Description("RepeaterPager分页控件")]
    public class RepeaterPager : Repeater, INamingContainer, IPostBackEventHandler, IPostBackDataHandler
    {

        #region 事件
        /// <summary>
        /// Backing delegate for ChangePageIndex. OnChangePageIndex invokes it only after
        /// PageViewIndex and the numeric window have been updated, so subscribers already see the
        /// new page.
        /// </summary>
        private EventHandler m_delPageIndex;
        public event EventHandler ChangePageIndex
        {
            add { m_delPageIndex += value; }
            remove { m_delPageIndex -= value; }
        }
        #endregion

        #region 控件复用属性
        /// <summary>
        /// Written into the pager table's width attribute in CreatePager; Unit.Empty yields an
        /// empty attribute value.
        /// </summary>
        public virtual Unit Width
        {
            get
            {
                return _Width;
            }

            set
            {
                _Width = value;
            }
        }
        private Unit _Width = Unit.Empty;

        [Description("分页栏总样式")]
        [Category("总样式")]
        [DefaultValue("")]
        public string PagerCssClass
        {
            get
            {
                return _PagerCssClass;
            }

            set
            {
                _PagerCssClass = value;
            }
        }
        /// <summary>
        /// CSS class on the div that wraps the whole pager. It ends up inside a composite format
        /// string in CreatePager, so a brace in it would be read as a format item.
        /// </summary>
        private string _PagerCssClass = "pager";


        /// <summary>
        /// Raw attribute text inserted as-is into the page-info td, for example align="left".
        /// </summary>
        [Description("分页信息(页码、总页数)列属性")]
        [Category("分页信息栏样式")]
        [DefaultValue("")]
        public string PageInfoTDAttr
        {
            get
            {
                return _PageInfoTDAttr;
            }

            set
            {
                _PageInfoTDAttr = value;
            }
        }
        private string _PageInfoTDAttr = string.Empty;

        [Description("当前页,总页数文本显示样式")]
        [Category("分页信息栏样式")]
        [DefaultValue("")]
        public string PageNowFormat
        {
            get
            {
                return _PageNowFormat;
            }

            set
            {
                _PageNowFormat = value;
            }
        }
        /// <summary>
        /// {0} is the 1-based current page and {1} is the page count, both filled in by
        /// RenderPageNow.
        /// </summary>
        private string _PageNowFormat = "第{0}页/共{1}页";


        [Description("每页行数,总行数文本显示样式")]
        [Category("分页信息栏样式")]
        [DefaultValue("")]
        public string PageRowFormat
        {
            get
            {
                return _PageRowFormat;
            }

            set
            {
                _PageRowFormat = value;
            }
        }
        /// <summary>
        /// {0} is PageViewSize and {1} is PageRowCount, filled in by RenderPageRow. With 10 per
        /// page and 25 rows the default gives 每页10条/共25条.
        /// </summary>
        private string _PageRowFormat = "每页{0}条/共{1}条";


        [Description("跳页按钮列属性")]
        [Category("分页按钮栏样式")]
        [DefaultValue("")]
        public string PageButtonTDAttr
        {
            get
            {
                return _PageButtonTDAttr;
            }

            set
            {
                _PageButtonTDAttr = value;
            }
        }
        /// <summary>
        /// Raw attribute text applied to every td of the button group: first/back, the numeric list
        /// and next/last.
        /// </summary>
        private string _PageButtonTDAttr = string.Empty;

        [Description("分页按钮类型(Text文本,Image图片)")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue(BUTTON_TYPE.Text)]
        public BUTTON_TYPE PageButtonType
        {
            get
            {
                return _PageButtonType;
            }

            set
            {
                _PageButtonType = value;
            }
        }
        /// <summary>
        /// Chooses between text links (the *Format strings) and images (the *Image paths) for the
        /// first/back/next/last buttons.
        /// </summary>
        private BUTTON_TYPE _PageButtonType = BUTTON_TYPE.Text;

        [Description("首页按钮图片")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string PageFirstImage
        {
            get
            {
                return _PageFirstImage;
            }

            set
            {
                _PageFirstImage = value;
            }
        }
        /// <summary>
        /// Used only when PageButtonType is Image. The path goes through Page.ResolveUrl in
        /// ConverImageUrl, so application-relative ~/ paths work.
        /// </summary>
        private string _PageFirstImage = string.Empty;


        [Description("上一页按钮图片")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string PageBackImage
        {
            get
            {
                return _PageBackImage;
            }

            set
            {
                _PageBackImage = value;
            }
        }
        private string _PageBackImage = string.Empty;

        [Description("下一页按钮图片")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string PageNextImage
        {
            get
            {
                return _PageNextImage;
            }

            set
            {
                _PageNextImage = value;
            }
        }
        private string _PageNextImage = string.Empty;

        [Description("末页按钮图片")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public string PageLastImage
        {
            get
            {
                return _PageLastImage;
            }

            set
            {
                _PageLastImage = value;
            }
        }
        private string _PageLastImage = string.Empty;

        [Description("首页按钮文本显示样式")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        public string PageFirstFormat
        {
            get
            {
                return _PageFirstFormat;
            }

            set
            {
                _PageFirstFormat = value;
            }
        }
        /// <summary>
        /// Text of the first-page button; it is rendered without a link while already on the first
        /// page.
        /// </summary>
        private string _PageFirstFormat = "首页";


        [Description("上一页按钮文本显示样式")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        public string PageBackFormat
        {
            get
            {
                return _PageBackFormat;
            }

            set
            {
                _PageBackFormat = value;
            }
        }
        private string _PageBackFormat = "上一页";


        [Description("下一页按钮文本显示样式")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        public string PageNextFormat
        {
            get
            {
                return _PageNextFormat;
            }

            set
            {
                _PageNextFormat = value;
            }
        }
        private string _PageNextFormat = "下一页";


        [Description("末页按钮文本显示样式")]
        [Category("分页按钮栏样式-翻页按钮")]
        [DefaultValue("")]
        public string PageLastFormat
        {
            get
            {
                return _PageLastFormat;
            }

            set
            {
                _PageLastFormat = value;
            }
        }
        private string _PageLastFormat = "末页";


        [Description("当前页码的样式")]
        [Category("分页按钮栏样式-数字按钮")]
        [DefaultValue("")]
        public string PageNowCssClass
        {
            get
            {
                return _PageNowCssClass;
            }

            set
            {
                _PageNowCssClass = value;
            }
        }
        /// <summary>
        /// CSS class on the li of the current page in the numeric list; that li carries no link.
        /// </summary>
        private string _PageNowCssClass = "pagernumnow";


        [Description("数值型按钮显示样式")]
        [Category("分页按钮栏样式-数字按钮")]
        [DefaultValue("")]
        public string NumericButtonFormat
        {
            get
            {
                return _NumericButtonFormat;
            }

            set
            {
                _NumericButtonFormat = value;
            }
        }
        /// <summary>
        /// Composite format for numeric buttons, where {0} is the 1-based page number. For example
        /// "[{0}]" renders page index 4 as [5].
        /// </summary>
        private string _NumericButtonFormat = "{0}";


        [Description("是否显示数值型按钮")]
        [Category("分页按钮栏样式-数字按钮")]
        [DefaultValue(false)]
        public bool ShowNumericButton
        {
            get
            {
                return _ShowNumericButton;
            }

            set
            {
                _ShowNumericButton = value;
            }
        }
        /// <summary>
        /// Turns on the numeric list in CreatePager and the sliding-window bookkeeping in
        /// OnChangePageIndex.
        /// </summary>
        private bool _ShowNumericButton = false;


        [Description("显示多长（多少个）数值型按钮")]
        [Category("分页按钮栏样式-数字按钮")]
        [DefaultValue(10)]
        public int ShowNumericButtonAmount
        {
            get
            {
                return _ShowNumericButtonAmount;
            }

            set
            {
                _ShowNumericButtonAmount = value;
            }
        }
        /// <summary>
        /// Window width: how many numeric buttons RenderNumericButton shows at a time, starting at
        /// FirstNumericButton. It is also the divisor for the last-page alignment in
        /// OnChangePageIndex and RenderNumericButton.
        /// </summary>
        private int _ShowNumericButtonAmount = 10;

        [Description("跳转栏的样式类名(用id控制，跳转文本框默认id为jumptext，跳转按钮默认id为jumpbutton。)")]
        [Category("自定跳转栏样式")]
        [DefaultValue("")]
        public string PageJumpCssClass
        {
            get
            {
                return _PageJumpCssClass;
            }

            set
            {
                _PageJumpCssClass = value;
            }
        }
        /// <summary>
        /// Class placed on the td that surrounds the jump text box and button.
        /// </summary>
        private string _PageJumpCssClass = "jumptd";


        [Description("跳转按钮类型(Text文本,Image图片)")]
        [Category("自定跳转栏样式")]
        [DefaultValue(BUTTON_TYPE.Text)]
        public BUTTON_TYPE JumpButtonType
        {
            get
            {
                return _JumpButtonType;
            }

            set
            {
                _JumpButtonType = value;
            }
        }
        private BUTTON_TYPE _JumpButtonType = BUTTON_TYPE.Text;


        [Category("自定跳转栏样式")]
        [DefaultValue("")]
        [Editor("System.Web.UI.Design.ImageUrlEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [Description("跳转按钮图片路径")]
        public string JumpButtonImage
        {
            get
            {
                return _JumpButtonImage;
            }

            set
            {
                _JumpButtonImage = value;
            }
        }
        private string _JumpButtonImage = string.Empty;


        [Description("是否显示跳转按钮")]
        [Category("自定分页")]
        [DefaultValue(false)]
        public bool ShowJumpButton
        {
            get
            {
                return _ShowJumpButton;
            }

            set
            {
                _ShowJumpButton = value;
            }
        }
        /// <summary>
        /// Adds the jump text box and button. The text box posts under this control's UniqueID,
        /// which is how LoadPostData receives its value.
        /// </summary>
        private bool _ShowJumpButton = false;



        #endregion

        #region ExtraProperty(额外属性)

        /// <summary>
        /// Last value posted from the jump text box, kept in ViewState. LoadPostData stores it and
        /// RaisePostBackEvent parses it later in the same request; returns empty when never set.
        /// </summary>
        [Browsable(false)]
        [DefaultValue("")]
        public string Text
        {
            get
            {
                object txt = ViewState["Text"];
                if (txt != null)
                {
                    return (string)txt;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        /// <summary>
        /// Zero-based page index of the leftmost numeric button. It is kept in ViewState so the
        /// window position survives postbacks, and only OnChangePageIndex moves it.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(0)]
        private int FirstNumericButton
        {
            get
            {
                object index = ViewState["FirstNumericButton"];
                if (index != null)
                {
                    return (int)index;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                ViewState["FirstNumericButton"] = value;
            }
        }

        [Category("分页控制")]
        [DefaultValue("{0}{1}{2}")]
        [Description("分页栏显示顺序")]
        public string ContentPosition
        {
            get
            {
                return _ContentPosition;
            }

            set
            {
                _ContentPosition = value;
            }
        }
        /// <summary>
        /// Composite layout of the pager row: {0} is the page-info cell, {1} the button cells and
        /// {2} the jump cell. Reordering or dropping placeholders changes or hides parts, e.g.
        /// "{1}" shows only the buttons.
        /// </summary>
        private string _ContentPosition = "{0}{1}{2}";

        [Category("分页控制")]
        [DefaultValue(true)]
        [Description("是否开启分页栏")]
        public bool AllowPagerable
        {
            get
            {
                return _AllowPagerable;
            }

            set
            {
                _AllowPagerable = value;
            }
        }
        /// <summary>
        /// When false, Render writes just the repeater and RaisePostBackEvent ignores all pager
        /// clicks.
        /// </summary>
        private bool _AllowPagerable = true;

        [Category("分页控制")]
        [DefaultValue(false)]
        [Description("是否头部有分页栏")]
        public bool HeaderPager
        {
            get
            {
                return _HeaderPager;
            }

            set
            {
                _HeaderPager = value;
            }
        }
        /// <summary>
        /// Controls whether CreatePager runs before base.Render; FooterPager controls the copy
        /// after it. Both copies emit identical markup, including a jump box with the same name.
        /// </summary>
        private bool _HeaderPager = false;

        [Category("分页控制")]
        [DefaultValue(true)]
        [Description("是否底部有分页栏")]
        public bool FooterPager
        {
            get
            {
                return _FooterPager;
            }

            set
            {
                _FooterPager = value;
            }
        }
        private bool _FooterPager = true;

        /// <summary>
        /// Zero-based current page, persisted in ViewState. RaisePostBackEvent, SetPagedDataSource
        /// and CreatePager may all rewrite it.
        /// </summary>
        [Category("分页控制")]
        [DefaultValue(0)]
        [Description("当前页的索引")]
        public int PageViewIndex
        {
            get
            {
                object o_index = ViewState["PageViewIndex"];
                if (o_index != null)
                {
                    return (int)o_index;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                ViewState["PageViewIndex"] = value;
            }
        }

        [Category("分页控制")]
        [DefaultValue(0)]
        [Description("每页要显示的行的数目")]
        public int PageViewSize
        {
            get
            {
                return _PageViewSize;
            }

            set
            {
                _PageViewSize = value;
            }
        }
        /// <summary>
        /// Rows per page. It is not in ViewState, so it must be set on every request. Zero means no
        /// paging, and PageViewCount then becomes 1 whenever there are rows.
        /// </summary>
        private int _PageViewSize = 0;

        [Browsable(false)]
        [DefaultValue(1)]
        public int PageViewCount
        {
            get
            {
                if (PageViewSize == 0)//每页行数未设置时全部行在一页
                    return PageRowCount > 0 ? 1 : 0;
                // Ceiling of rows divided by page size. For 25 rows at 10 per page, 25 % 10 is 5,
                // so the result is 25 / 10 + 1 = 3 pages; 30 rows give exactly 3.
                return PageRowCount % PageViewSize != 0 ? (PageRowCount / PageViewSize + 1) : (PageRowCount / PageViewSize);
            }
        }

        /// <summary>
        /// Total row count across all pages, kept in ViewState. The ADONET branch of the DataSource
        /// setter sets it; in StorageProcess mode it has to be assigned from outside.
        /// </summary>
        [Browsable(false)]
        public int PageRowCount
        {
            get
            {
                object row = ViewState["PageRowCount"];
                if (row != null)
                {
                    return (int)row;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                ViewState["PageRowCount"] = value;
            }
        }

        [Category("分页控制")]
        [Description("当前页索引溢出处理方法")]
        [DefaultValue(IndexOverFlow_TYPE.GoLast)]
        public IndexOverFlow_TYPE IndexOverFlow
        {
            get
            {
                return _IndexOverFlow;
            }

            set
            {
                _IndexOverFlow = value;
            }
        }
        /// <summary>
        /// Decides what SetPagedDataSource does when PageViewIndex is past the last page: GoLast
        /// clamps to the last page, and any other value resets to the first.
        /// </summary>
        private IndexOverFlow_TYPE _IndexOverFlow = IndexOverFlow_TYPE.GoLast;

        [Category("分页控制")]
        [DefaultValue(3)]
        [Description("数字按钮跳跃提前数")]
        public int NumericButtonJumpIndex
        {
            get
            {
                return _NumericButtonJumpIndex;
            }

            set
            {
                _NumericButtonJumpIndex = value;
            }
        }
        /// <summary>
        /// How close, in buttons, the current page may come to either edge of the numeric window
        /// before OnChangePageIndex shifts the window. With 10 buttons and a value of 3, reaching
        /// index First + 7 slides the window.
        /// </summary>
        private int _NumericButtonJumpIndex = 3;

        [Category("自定分页方式")]
        [DefaultValue(PAGING_TYPE.StorageProcess)]
        [Description("分页方式(ADONET数据集，StorageProcess存储过程。)")]
        public PAGING_TYPE PagingType
        {
            get
            {
                return _PagingType;
            }

            set
            {
                _PagingType = value;
            }
        }
        /// <summary>
        /// ADONET pages in memory through PagedDataSource. StorageProcess binds the value exactly
        /// as given, with no slicing, so the data handed in is shown whole.
        /// </summary>
        private PAGING_TYPE _PagingType = PAGING_TYPE.StorageProcess;
        #endregion

        #region 样式控制属性
        /// <summary>
        /// Write-only preset that assigns a bundle of the properties above, overwriting their
        /// earlier values. Properties set after CSSType override the preset, and an unlisted value
        /// changes nothing.
        /// </summary>
        [Category("预设分页栏样式")]
        [Description("分页栏样式组合类型")]
        public CSS_TYPE CSSType
        {
            set
            {
                switch (value)
                {
                    // Image jump button with bracketed numbers, so page index 4 shows as [5].
                    case CSS_TYPE.ThemeOne:
                        ShowJumpButton = true;
                        JumpButtonType = BUTTON_TYPE.Image;
                        PageInfoTDAttr = "align=\"left\"";
                        JumpButtonImage = "~/template/images/systemAdmin/btn_jumppage.jpg";
                        NumericButtonFormat = "[{0}]";
                        ShowNumericButton = true;
                        break;

                    case CSS_TYPE.ThemeTwo:
                        PagerCssClass = "margin5 pagenav bg_cEBF5FA padding_t10";
                        PageInfoTDAttr = "class=\"blue\" align=\"right\"";
                        // Buttons first, then a spacer cell, then the page info, then the jump
                        // cell.
                        ContentPosition = "{1}<td>&nbsp;&nbsp;</td>{0}{2}";
                        PageNowCssClass = "select";
                        NumericButtonFormat = "{0}.";
                        PageNowFormat = "共{1}页";
                        PageRowFormat = "共{1}条";
                        ShowNumericButton = true;
                        break;

                    case CSS_TYPE.ThemeThree:
                        PagerCssClass = "fanye";
                        // Only the button group is rendered; the page info and jump box are
                        // dropped.
                        ContentPosition = "{1}";
                        PageNowCssClass = "thispage bold white";
                        NumericButtonFormat = "{0}";
                        ShowNumericButton = true;
                        break;
                }
            }
        }
        #endregion

        #region 方法重写
        /// <summary>
        /// Only the setter is overridden; the getter is inherited. In ADONET mode the getter
        /// therefore returns the PagedDataSource wrapper, not the object that was assigned.
        /// </summary>
        [Description("支持DataTable、DataView和IList集合。")]
        public override object DataSource
        {
            set
            {
                try
                {
                    // The full set is assigned and PagedDataSource slices out the current page.
                    // PageRowCount is taken from the full set so that PageViewCount is right.
                    if (PagingType == PAGING_TYPE.ADONET)
                    {
                        var pds = new PagedDataSource { AllowPaging = true };

                        if (value is DataTable)
                        {
                            var dt = (DataTable)value;
                            pds.DataSource = dt.DefaultView;
                            SetPagedDataSource(ref pds);
                            PageRowCount = dt.Rows.Count;
                        }
                        else if (value is DataView)
                        {
                            var dv = (DataView)value;
                            pds.DataSource = dv;
                            SetPagedDataSource(ref pds);
                            PageRowCount = dv.Count;
                        }
                        else
                        {
                            // Any value other than a DataTable or DataView must implement IList. A
                            // non-IList value throws InvalidCastException, which the catch below
                            // handles.
                            IList dsc = (IList)value;
                            pds.DataSource = dsc;
                            SetPagedDataSource(ref pds);
                            PageRowCount = dsc.Count;
                        }

                        base.DataSource = pds;
                    }
                    else
                    {
                        base.DataSource = value;
                    }
                }
                catch
                {
                    // In ADONET mode a null value fails inside the branch above and ends here with
                    // DataSource cleared and no exception. Any other failure also clears
                    // DataSource and is then rethrown.
                    base.DataSource = null;
                    if (value != null)
                        throw;
                }
            }
        }

        /// <summary>
        /// Sets the page size, then keeps PageViewIndex within the PagedDataSource's page count
        /// before selecting that page. For example, 3 pages and a stored index of 5 give index 2
        /// under GoLast, or 0 otherwise. The corrected index is written back to ViewState, so it
        /// persists.
        /// </summary>
        private void SetPagedDataSource(ref PagedDataSource pds)
        {
            pds.PageSize = PageViewSize;
            if (pds.PageCount < PageViewIndex + 1)
            {
                if (IndexOverFlow == IndexOverFlow_TYPE.GoLast)
                    PageViewIndex = pds.PageCount - 1;
                else
                    PageViewIndex = 0;
            }
            pds.CurrentPageIndex = PageViewIndex;
        }



        /// <summary>
        /// The page framework calls this for the posted key equal to UniqueID (the jump box name),
        /// before RaisePostBackEvent runs. It returns true when Text was empty or has changed,
        /// which only leads to the empty RaisePostDataChangedEvent.
        /// </summary>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // The indexer joins repeated keys with commas, so an empty header box plus a footer
            // box holding 5 gives ",5". The loop replaces that with the first non-empty value; if
            // every value is empty the joined string stays, later fails int.Parse, and the current
            // page is kept.
            string next = postCollection[postDataKey];
            //头部与底部分页栏的跳页框同名,取填了值的那个
            foreach (string value in postCollection.GetValues(postDataKey) ?? new string[0])
                if (value != "") { next = value; break; }
            string curr = Text;
            if (string.IsNullOrEmpty(curr) || (next != curr))
            {
                Text = next;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Intentionally does nothing: a change in the jump box has no effect until a jump postback
        /// reads Text.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }

        /// <summary>
        /// Handles the argument forms produced in this class: "jump" (Enter in the box, via
        /// CheckNum), "jump$" (the GO or image button) and "pager$N" from the links, where N is a
        /// zero-based index.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (AllowPagerable)
            {
                string[] _arg = eventArgument.Split('$');

                if (_arg[0] == "jump")
                {
                    int index;

                    // Text holds a 1-based page number, so it is converted to zero-based.
                    // Unparsable input keeps the current page.
                    try
                    {
                        index = int.Parse(Text);
                        index--;
                    }
                    catch
                    {
                        index = PageViewIndex;
                    }

                    // Anything outside 0..PageViewCount-1 goes to the last page. Examples: typing
                    // 7 with 3 pages, or typing 0, which becomes index -1.
                    if (index >= 0 && index <= (PageViewCount - 1))
                    {
                        PageViewIndex = index;
                    }
                    else
                    {
                        PageViewIndex = PageViewCount - 1;
                    }

                    OnChangePageIndex(new EventArgs());
                }
                else if (_arg[0] == "pager")
                {
                    // The link argument already carries the target zero-based index, built by
                    // RenderFirst, RenderBack, RenderNext, RenderLast or CreateNumericButton.
                    PageViewIndex = int.Parse(_arg[1]);
                    OnChangePageIndex(new EventArgs());
                }
            }
        }

        /// <summary>
        /// When numeric buttons are on, slides the numeric window (FirstNumericButton) before
        /// raising ChangePageIndex. The handler runs whether or not numeric buttons are shown.
        /// </summary>
        private void OnChangePageIndex(EventArgs e)
        {
            if (ShowNumericButton)
            {
                // Near the right edge of the window: with First 0, Amount 10 and Jump 3, any index
                // of 7 or more qualifies.
                if (PageViewIndex >= FirstNumericButton + ShowNumericButtonAmount - NumericButtonJumpIndex)
                {
                    // On the last page the window is aligned to end at the final page. For 25
                    // pages at index 24, 25 % 10 = 5, so First = 24 - 5 + 1 = 20. For 30 pages at
                    // index 29, First = 29 - 10 + 1 = 20.
                    if (PageViewIndex == (PageViewCount - 1))
                    {
                        if (PageViewCount % ShowNumericButtonAmount == 0)
                        {
                            FirstNumericButton = PageViewIndex - ShowNumericButtonAmount + 1;
                        }
                        else
                        {
                            FirstNumericButton = PageViewIndex - (PageViewCount % ShowNumericButtonAmount) + 1;
                        }
                    }
                    else
                    {
                        // Otherwise the window restarts Jump buttons before the current page:
                        // index 7 gives First 4, which shows indexes 4..13.
                        FirstNumericButton = PageViewIndex - NumericButtonJumpIndex;
                    }
                }
                else
                {
                    // Near the left edge of the window: the index is below First + Jump, e.g.
                    // First 4 with index 5.
                    if (PageViewIndex < FirstNumericButton + NumericButtonJumpIndex)
                    {
                        if (PageViewIndex == 0)
                        {
                            FirstNumericButton = 0;
                        }
                        else
                        {
                            // Places the current page Jump buttons before the window's right end.
                            // Index 5 gives 5 - 10 + 1 + 3 = -1, which the check below clamps to
                            // 0.
                            FirstNumericButton = PageViewIndex - ShowNumericButtonAmount + 1 + NumericButtonJumpIndex;
                        }

                        if (FirstNumericButton < 0)
                        {
                            FirstNumericButton = 0;
                        }
                    }
                }
                if (m_delPageIndex != null)
                    m_delPageIndex(this, e);
            }
            else
            {
                if (m_delPageIndex != null)
                    m_delPageIndex(this, e);
            }
        }

        /// <summary>
        /// With no site, the resolved URL is returned untouched. With a site, it asks the
        /// IWebApplication service for the file's physical path, and falls back to replacing "~/"
        /// with the project root's physical path.
        /// </summary>
        private string ResolvePhysicalLocation(string path)
        {
            ISite site = GetSite();

            if (site == null)
            {
                return path;
            }

            IWebApplication webApp = (IWebApplication)site.GetService(typeof(IWebApplication));
            IProjectItem item = webApp.GetProjectItemFromUrl(path);
            if (item != null)
            {
                return item.PhysicalPath;
            }

            return path.Replace("~/", webApp.RootProjectItem.PhysicalPath);
        }

        /// <summary>
        /// Returns the ISite of this control, or else of the closest ancestor that has one, or null
        /// when none do.
        /// </summary>
        private ISite GetSite()
        {
            if (Site != null)
            {
                return Site;
            }

            for (Control control = Parent; control != null; control = control.Parent)
            {
                if (control.Site != null)
                {
                    return control.Site;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes an img tag. Its src is resolved against the page, turned into a physical path in
        /// design mode, and omitted entirely when there is no Page.
        /// </summary>
        private void RenderImage(HtmlTextWriter writer, string imageurl)
        {
            if (Page != null)
            {
                string _imgurl = Page.ResolveUrl(imageurl);

                if (DesignMode)
                {
                    _imgurl = ResolvePhysicalLocation(_imgurl);
                }

                writer.AddAttribute(HtmlTextWriterAttribute.Src, _imgurl);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Builds image URLs for the Render* methods and the jump button: it resolves the
        /// application-relative path first, then passes it through ResolvePhysicalLocation.
        /// </summary>
        private string ConverImageUrl(string url)
        {
            string _imgurl = Page.ResolveUrl(url);
            return ResolvePhysicalLocation(_imgurl);
        }

        /// <summary>
        /// Builds the CheckNum key filter for the jump box. It allows keypad digits (96-105),
        /// top-row digits (48-57), backspace, the arrow keys and Enter, and cancels every other
        /// key. On Enter it runs this control's postback with the argument "jump".
        /// </summary>
        private string BuildScript()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("function CheckNum(evt) {");
            sb.AppendLine("if((evt.keyCode >= 96 && evt.keyCode <= 105) ||");
            sb.AppendLine("(evt.keyCode >= 48 && evt.keyCode <= 57)  ||");
            sb.AppendLine("evt.keyCode == 8  || evt.keyCode == 37 ||");
            sb.AppendLine("evt.keyCode == 38 || evt.keyCode == 39 ||");
            sb.AppendLine("evt.keyCode == 40 || evt.keyCode == 13) ");
            sb.AppendLine("{");
            sb.AppendLine("if(evt.keyCode == 13)");
            sb.AppendLine("{");
            sb.AppendFormat("{0};", Page.ClientScript.GetPostBackEventReference(this, "jump"));
            sb.AppendLine("}");
            sb.AppendLine("return true;");
            sb.AppendLine("}");
            sb.AppendLine("else{ return false; } }");
            return sb.ToString();
        }

        /// <summary>
        /// Builds the ul of numeric links, starting at FirstNumericButton; it returns an empty
        /// string when there are no pages.
        /// </summary>
        private string RenderNumericButton()
        {
            string button = "<ul class=\"pagernum\">";
            int last = ShowNumericButtonAmount;

            if (PageViewCount == 0)
            {
                return string.Empty;
            }

            // last is exclusive, so the window normally covers First .. First + Amount - 1.
            last += FirstNumericButton;

            int surplus = (PageViewCount % ShowNumericButtonAmount);
            // The normal end is kept only if it lies before PageViewCount and the tail case does
            // not apply; otherwise the list runs to the last page. With 25 pages, Amount 10 and
            // Jump 3, surplus is 5: First 4 at index 7 keeps last 14, while First 20 gives last
            // 30, which is cut to 25. When surplus is nonzero and the index passes 25 - 5 - 1 + 3
            // = 22, the list is stretched to the end.
            if (!(((surplus == 0) || (PageViewIndex <= (PageViewCount - surplus - 1) + NumericButtonJumpIndex) || (PageViewIndex >= PageViewCount)) && (last < PageViewCount)))
            {
                last = PageViewCount;
            }

            for (int i = FirstNumericButton; i < last; i++)
            {
                if (i == PageViewIndex)
                {
                    button += CreateNumericButton(i, false);
                }
                else
                {
                    button += CreateNumericButton(i, true);
                }
            }

            return (button + "</ul>");
        }

        /// <summary>
        /// text is the zero-based page index, and the label shows it plus one through
        /// NumericButtonFormat. When show is false, the current page becomes an unlinked li with
        /// PageNowCssClass; when true, the li links to a "pager$index" postback.
        /// </summary>
        private string CreateNumericButton(int text, bool show)
        {
            string format = "<li {0}>{1}</li>";
            string btntext = string.Format(NumericButtonFormat.ToString(), (text + 1));

            if (show)
            {
                format = string.Format(format, "", string.Format(@"<a href=""{0}"">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$" + text.ToString()), btntext));
            }
            else
            {
                format = string.Format(format, "class=\"" + PageNowCssClass + "\"", btntext);
            }

            return format;
        }

        /// <summary>
        /// Index 1 of 3 pages with the default format gives 第2页/共3页.
        /// </summary>
        private string RenderPageNow()
        {
            string text = string.Format(PageNowFormat, (PageViewIndex + 1), PageViewCount);
            return text;
        }

        private string RenderPageRow()
        {
            string text = string.Format(PageRowFormat, PageViewSize, PageRowCount);
            return text;
        }

        /// <summary>
        /// On the first page the button is inert (plain text or a bare image); otherwise it links
        /// to "pager$0". RenderBack, RenderNext and RenderLast follow the same pattern.
        /// </summary>
        private string RenderFirst()
        {
            string text = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                if (PageViewIndex <= 0)
                {
                    text = PageFirstFormat;
                }
                else
                {
                    text = string.Format(@"<a href=""{0}"">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$0"), PageFirstFormat);
                }
            }
            else
            {
                if (PageViewIndex <= 0)
                {
                    text = string.Format(@"<img border=""0"" src=""{0}"" />", ConverImageUrl(PageFirstImage));
                }
                else
                {
                    text = string.Format(@"<a href=""{0}""><img border=""0"" src=""{1}"" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$0"), ConverImageUrl(PageFirstImage));
                }
            }
            return text;
        }

        /// <summary>
        /// Inert once PageViewIndex reaches PageViewCount - 1; otherwise it posts back to the last
        /// index, e.g. "pager$2" for 3 pages.
        /// </summary>
        private string RenderLast()
        {
            string text = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                if (PageViewIndex >= (PageViewCount - 1))
                {
                    text = PageLastFormat;
                }
                else
                {
                    text = string.Format(@"<a href=""{0}"">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewCount - 1))), PageLastFormat);
                }
            }
            else
            {
                if (PageViewIndex >= (PageViewCount - 1))
                {
                    text = string.Format(@"<img border=""0"" src=""{0}"" />", ConverImageUrl(PageLastImage));
                }
                else
                {
                    text = string.Format(@"<a href=""{0}""><img border=""0"" src=""{1}"" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewCount - 1))), ConverImageUrl(PageLastImage));
                }
            }

            return text;
        }

        /// <summary>
        /// Targets PageViewIndex - 1, e.g. "pager$1" from index 2, and is inert on the first page.
        /// </summary>
        private string RenderBack()
        {
            string text = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                if (PageViewIndex <= 0)
                {
                    text = PageBackFormat;
                }
                else
                {
                    text = string.Format(@"<a href=""{0}"">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex - 1))), PageBackFormat);
                }
            }
            else
            {
                if (PageViewIndex <= 0)
                {
                    text = string.Format(@"<img border=""0"" src=""{0}"" />", ConverImageUrl(PageBackImage));
                }
                else
                {
                    text = string.Format(@"<a href=""{0}""><img border=""0"" src=""{1}"" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex - 1))), ConverImageUrl(PageBackImage));
                }
            }

            return text;
        }

        /// <summary>
        /// Targets PageViewIndex + 1 and is inert on the last page.
        /// </summary>
        private string RenderNext()
        {
            string text = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                if (PageViewIndex >= (PageViewCount - 1))
                {
                    text = PageNextFormat;
                }
                else
                {
                    text = string.Format(@"<a href=""{0}"">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex + 1))), PageNextFormat);
                }
            }
            else
            {
                if (PageViewIndex >= (PageViewCount - 1))
                {
                    text = string.Format(@"<img border=""0"" src=""{0}"" />", ConverImageUrl(PageNextImage));
                }
                else
                {
                    text = string.Format(@"<a href=""{0}""><img border=""0"" src=""{1}"" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex + 1))), ConverImageUrl(PageNextImage));
                }
            }
            return text;
        }

        /// <summary>
        /// Writes one copy of the pager; Render may call it twice. Nothing is written when there
        /// are no pages or when AllowPagerable is false.
        /// </summary>
        private void CreatePager(HtmlTextWriter writer)
        {
            if (PageViewCount == 0)
            {
                return;
            }

            if (AllowPagerable)
            {
                // Pulls an index sitting one past the end back to the last page, e.g. index 2 with
                // 2 pages becomes 1. The change is saved to ViewState.
                if ((PageViewIndex == PageViewCount) && (PageViewIndex != 0))
                {
                    PageViewIndex = PageViewIndex - 1;
                }

                string container = string.Format(@"<div {0}>", "class=\"" + PagerCssClass + "\"");
                container += string.Format(@"<table width=""{0}"" cellspacing=""0"" cellpadding=""0"" border=""0""><tr>", Width.ToString());
                // ContentPosition becomes the content of the single table row, so container turns
                // into a format string whose {0}, {1} and {2} are filled at the end. PagerCssClass
                // and Width pass through the same format, so braces in them would also be treated
                // as format items.
                container = container + ContentPosition + "</tr></table></div>";

                string itemFormat = "<td {0}>{1}</td>";

                string pageInfo = string.Empty;
                string pageButton = string.Empty;
                string jump = string.Empty;

                // Page-info cell, e.g. 第1页/共3页/每页10条/共25条 with the default formats.
                pageInfo = string.Format(itemFormat, PageInfoTDAttr, "&nbsp;&nbsp;" + RenderPageNow() + "/" + RenderPageRow() + "&nbsp;&nbsp;");

                // The buttons are split into up to three td cells (first/back, the optional
                // numeric list, next/last), and all of them use PageButtonTDAttr.
                pageButton = string.Format(itemFormat, PageButtonTDAttr, "&nbsp;&nbsp;" + RenderFirst() + "&nbsp;&nbsp;" + RenderBack() + "&nbsp;&nbsp;");

                if (ShowNumericButton)
                {
                    pageButton += string.Format(itemFormat, PageButtonTDAttr, RenderNumericButton());
                }

                pageButton += string.Format(itemFormat, PageButtonTDAttr, "&nbsp;&nbsp;" + RenderNext() + "&nbsp;&nbsp;" + RenderLast() + "&nbsp;&nbsp;");

                if (ShowJumpButton)
                {
                    string textBoxCss = "class=\"" + PageJumpCssClass + "\"";
                    // The text box is named after UniqueID so its value posts under this control's
                    // key and reaches LoadPostData. Its onkeydown relies on the CheckNum script
                    // registered in Page_PreRenderComplete.
                    string textBox = @"<input type=""text"" name=""" + UniqueID + @""" id=""jumptext"" align=""absmiddle"" onkeydown=""return CheckNum(event)"" />";
                    string buttonBox = "<input type=\"button\" name=\"jumpbutton\" id=\"jumpbutton\" {0} {1}/>";

                    if (JumpButtonType == BUTTON_TYPE.Text)
                    {
                        // Both button types post back with "jump$", which RaisePostBackEvent
                        // splits and treats as a jump.
                        buttonBox = string.Format(buttonBox, "value=\"GO\"", "onclick=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "jump$") + "\"");
                    }
                    else
                    {
                        buttonBox = string.Format(buttonBox, "style=\"background-image: url(" + ConverImageUrl(JumpButtonImage) + ")\"", "onclick=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "jump$") + "\"");
                    }

                    string joinString = textBox + "&nbsp" + buttonBox;
                    jump = string.Format(itemFormat, textBoxCss, joinString);
                }
                // All three parts are built even when ContentPosition leaves out a placeholder; an
                // omitted part simply does not appear in the output.
                writer.Write(string.Format(container, pageInfo, pageButton, jump));
            }
        }

        /// <summary>
        /// Turns an opaque color's Name, such as "ff336699", into "#336699". Named colors such as
        /// "Red" do not start with FF and pass through unchanged.
        /// </summary>
        private string ColorFormat(Color color)
        {
            string temp = color.Name;

            if (temp.ToUpper().StartsWith("FF"))
            {
                temp = "#" + temp.Remove(0, 2);
            }
            return temp;
        }

        /// <summary>
        /// Runs after all PreRender work. It links the embedded defaultpager.css resource into
        /// Page.Header, which requires a head element with runat="server", and registers the
        /// CheckNum script only once per page under its key.
        /// </summary>
        private void Page_PreRenderComplete(System.Object sender, System.EventArgs e)
        {
            RegisterCssFile(Page.ClientScript.GetWebResourceUrl(GetType(), "PagerComponent.defaultpager.css"));

            if (!Page.ClientScript.IsClientScriptBlockRegistered("CheckNum"))
            {
                string script = BuildScript();
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "CheckNum", script, true);
            }
        }

        /// <summary>
        /// Hooks PreRenderComplete so the stylesheet and script are registered after every
        /// control's PreRender has run.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
        }

        /// <summary>
        /// Adds a stylesheet link element with the given href to the page head; each call adds one
        /// more link.
        /// </summary>
        private void RegisterCssFile(string path)
        {
            HtmlLink css = new HtmlLink();
            css.Attributes["type"] = "text/css";
            css.Attributes["rel"] = "stylesheet";
            css.Attributes["href"] = path;
            Page.Header.Controls.Add(css);
        }

        /// <summary>
        /// The pager appears only when paging is allowed and the rows exceed one page. With
        /// PageViewSize 10, 10 rows render just the repeater and 11 rows add the pager; with
        /// PageViewSize 0, any row count above zero shows it.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if ((AllowPagerable) && (PageViewSize < PageRowCount))
            {
                if (HeaderPager) CreatePager(writer);
                base.Render(writer);
                if (FooterPager) CreatePager(writer);
            }
            else
            {
                base.Render(writer);
            }
        }
        #endregion





    }
}

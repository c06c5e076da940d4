/*
 * Extends DataList with an HTML paging bar drawn around the list, plus postback handling that
 * moves between pages. Paging state (current index, total rows, jump text, first numeric button)
 * is kept in ViewState, while the styling settings are plain fields set from markup on each
 * request. In ADONET mode the DataSource setter wraps the data in a PagedDataSource sliced at
 * PageViewIndex; in the other mode the value is bound unchanged and this class does not set
 * PageRowCount. Pager links post back "pager$n" or "jump$". RaisePostBackEvent updates
 * PageViewIndex, OnChangePageIndex shifts the numeric window and raises ChangePageIndex, and
 * Render draws the bar above and/or below the list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Drawing;

namespace PagerComponent
{ 
    [ToolboxData("<{0}:DataListPager runat=\"server\"></{0}:DataListPager>")]
    [Description("DataListPager分页控件")]
    public class DataListPager : DataList,INamingContainer, IPostBackEventHandler, IPostBackDataHandler
    {
        /// <summary>
        /// Read by the DataSource setter, so it must be set before DataSource is assigned; only
        /// ADONET makes the control slice the data itself.
        /// </summary>
        private PAGING_TYPE _PagingType = PAGING_TYPE.StorageProcess;
        #region 总体样式控制
        /// <summary>
        /// Class of the outer div that CreatePager wraps around the bar's table.
        /// </summary>
        private string _PagerCssClass = "pager";
        private string _PageInfoTDAttr=string.Empty;
        /// <summary>
        /// Filled by RenderPageNow: {0} is the one-based current page and {1} the page count, so
        /// index 1 of 3 pages fills in 2 and 3.
        /// </summary>
        private string _PageNowFormat = "第{0}页/共{1}页";
        /// <summary>
        /// Filled by RenderPageRow: {0} receives PageViewSize and {1} receives PageRowCount.
        /// </summary>
        private string _PageRowFormat = "每页{0}条/共{1}条";
        private string _PageButtonTDAttr=string.Empty;
        /// <summary>
        /// Chooses text links or image links for the first, back, next and last buttons; with
        /// Image, the matching Page*Image URL is drawn instead of the *Format text.
        /// </summary>
        private BUTTON_TYPE _PageButtonType = BUTTON_TYPE.Text;//分页条上、下一页、首页、末页按钮类型
        private string _PageFirstImage=string.Empty;
        private string _PageBackImage = string.Empty;
        private string _PageNextImage = string.Empty;
        private string _PageLastImage = string.Empty;
        private string _PageFirstFormat = "首页";
        private string _PageBackFormat = "上一页";
        private string _PageNextFormat = "下一页";
        private string _PageLastFormat = "末页";
        /// <summary>
        /// Class set on the li of the current page, which is drawn without a link.
        /// </summary>
        private string _PageNowCssClass = "pagernumnow";
        /// <summary>
        /// Format for numeric labels; it receives the one-based page number, so "[{0}]" turns index
        /// 4 into [5].
        /// </summary>
        private string _NumericButtonFormat = "{0}";
        /// <summary>
        /// Turns on the middle button cell that RenderNumericButton fills, and also turns on window
        /// shifting in OnChangePageIndex.
        /// </summary>
        private bool _ShowNumericButton = false;
        /// <summary>
        /// Width of the numeric button window; it is also the divisor for the block arithmetic in
        /// RenderNumericButton and OnChangePageIndex.
        /// </summary>
        private int _ShowNumericButtonAmount = 10;
        private string _PageJumpCssClass = "jumptd";
        /// <summary>
        /// Text gives a GO caption; Image paints JumpButtonImage as the button's CSS background.
        /// </summary>
        private BUTTON_TYPE _JumpButtonType = BUTTON_TYPE.Text;
        private string _JumpButtonImage=string.Empty;
        /// <summary>
        /// When true, CreatePager adds a text box named with UniqueID and a GO button; LoadPostData
        /// reads that text box back.
        /// </summary>
        private bool _ShowJumpButton = false;//是否显示跳转栏
        /// <summary>
        /// 分页栏总样式
        /// </summary>
        [Description("分页栏总样式"), Category("总样式"), DefaultValue("")]
        public string PagerCssClass
        {
            get { return _PagerCssClass; }
            set { _PagerCssClass = value; }
        }
        /// <summary>
        /// 分页信息列属性
        /// </summary>
        [Description("分页信息(页码、总页数)列属性"), Category("分页信息栏样式"), DefaultValue("")]
        public string PageInfoTDAttr
        {
            get { return _PageInfoTDAttr; }
            set { _PageInfoTDAttr = value; }
        }
        /// <summary>
        /// 当前页码的格式化样式
        /// </summary>
        [Description("当前页,总页数文本显示样式"), Category("分页信息栏样式"), DefaultValue("")]
        public string PageNowFormat
        {
            get { return _PageNowFormat; }
            set { _PageNowFormat = value; }
        }
        /// <summary>
        /// 每页行数与总行数的格式化样式
        /// </summary>
        [Description("每页行数,总行数文本显示样式"), Category("分页信息栏样式"), DefaultValue("")]
        public string PageRowFormat
        {
            get { return _PageRowFormat; }
            set { _PageRowFormat = value; }
        }

        /// <summary>
        /// 按钮TD样式
        /// </summary>
        [Description("跳页按钮列属性"), Category("分页按钮栏样式"), DefaultValue("")]
        public string PageButtonTDAttr
        {
            get { return _PageButtonTDAttr; }
            set { _PageButtonTDAttr = value; }
        }/// <summary>
         /// 按钮类型 (Text文本,Image图片)
         /// </summary>
        [Description("分页按钮类型(Text文本,Image图片)"), Category("分页按钮栏样式-翻页按钮"), DefaultValue(BUTTON_TYPE.Text)]
        public BUTTON_TYPE PageButtonType
        {
            get { return _PageButtonType; }
            set { _PageButtonType = value; }
        }
        /// <summary>
        /// 首页图片
        /// </summary>
        [Description("首页按钮图片"), Category("分页按钮栏样式-翻页按钮"), DefaultValue(""),
        System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PageFirstImage
        {
            get { return _PageFirstImage; }
            set { _PageFirstImage = value; }
        }
        /// <summary>
        /// 后退图片
        /// </summary>
        [Description("上一页按钮图片"), Category("分页按钮栏样式-翻页按钮"), DefaultValue(""),
        System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PageBackImage
        {
            get { return _PageBackImage; }
            set { _PageBackImage = value; }
        }
        /// <summary>
        /// 前进图片
        /// </summary>
        [Description("下一页按钮图片"), Category("分页按钮栏样式-翻页按钮"), DefaultValue(""),
        System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PageNextImage
        {
            get { return _PageNextImage; }
            set { _PageNextImage = value; }
        }
        /// <summary>
        /// 末页图片路径
        /// </summary>
        [Description("末页按钮图片"), Category("分页按钮栏样式-翻页按钮"), DefaultValue(""),
        System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string PageLastImage
        {
            get { return _PageLastImage; }
            set { _PageLastImage = value; }
        }
        /// <summary>
        /// 首页按钮文本显示样式
        /// </summary>
        [Description("首页按钮文本显示样式"), Category("分页按钮栏样式-翻页按钮"), DefaultValue("")]
        public string PageFirstFormat
        {
            get { return _PageFirstFormat; }
            set { _PageFirstFormat = value; }
        }
        /// <summary>
        /// 上一页按钮文本显示样式
        /// </summary>
        [Description("上一页按钮文本显示样式"), Category("分页按钮栏样式-翻页按钮"), DefaultValue("")]
        public string PageBackFormat
        {
            get { return _PageBackFormat; }
            set { _PageBackFormat = value; }
        }
        /// <summary>
        /// 下一页按钮文本显示样式
        /// </summary>
        [Description("下一页按钮文本显示样式"), Category("分页按钮栏样式-翻页按钮"), DefaultValue("")]
        public string PageNextFormat
        {
            get { return _PageNextFormat; }
            set { _PageNextFormat = value; }
        }
        /// <summary>
        /// 末页按钮文本显示样式
        /// </summary>
        [Description("末页按钮文本显示样式"), Category("分页按钮栏样式-翻页按钮"), DefaultValue("")]
        public string PageLastFormat
        {
            get { return _PageLastFormat; }
            set { _PageLastFormat = value; }
        }
        /// <summary>
        /// 当前页码的样式
        /// </summary>
        [Description("当前页码的样式"), Category("分页按钮栏样式-数字按钮"), DefaultValue("")]
        public string PageNowCssClass
        {
            get { return _PageNowCssClass; }
            set { _PageNowCssClass = value; }
        }
        /// <summary>
        /// 数值型按钮格式化显示样式
        /// </summary>
        [Description("数值型按钮显示样式"), Category("分页按钮栏样式-数字按钮"), DefaultValue("")]
        public string NumericButtonFormat
        {
            get { return _NumericButtonFormat; }
            set { _NumericButtonFormat = value; }
        }
        /// <summary>
        /// 是否显示数值型按钮
        /// </summary>
        [Description("是否显示数值型按钮"), Category("分页按钮栏样式-数字按钮"), DefaultValue(false)]
        public bool ShowNumericButton
        {
            get { return _ShowNumericButton; }
            set { _ShowNumericButton = value; }
        }
        /// <summary>
        /// 要显示的数值型按钮的数量
        /// </summary>
        [Description("显示多长（多少个）数值型按钮"), Category("分页按钮栏样式-数字按钮"), DefaultValue(10)]
        public int ShowNumericButtonAmount
        {
            get { return _ShowNumericButtonAmount; }
            set { _ShowNumericButtonAmount = value; }
        }

        /// <summary>
        /// 跳转栏样式类名
        /// </summary>
        [Description("跳转栏的样式类名(用id控制，跳转文本框默认id为jumptext，跳转按钮默认id为jumpbutton。)"), Category("自定跳转栏样式"), DefaultValue("")]
        public string PageJumpCssClass
        {
            get { return _PageJumpCssClass; }
            set { _PageJumpCssClass = value; }
        }

        /// <summary>
        /// 跳转按钮类型 (Text文本,Image图片)
        /// </summary>
        [Description("跳转按钮类型(Text文本,Image图片)"), Category("自定跳转栏样式"), DefaultValue(BUTTON_TYPE.Text)]
        public BUTTON_TYPE JumpButtonType
        {
            get { return _JumpButtonType; }
            set { _JumpButtonType = value; }
        }
        /// <summary>
        /// 跳转按钮图片路径
        /// </summary>
        [Description("跳转按钮图片路径"), Category("自定跳转栏样式"), DefaultValue(""),
        System.ComponentModel.Editor(typeof(System.Web.UI.Design.ImageUrlEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string JumpButtonImage
        {
            get { return _JumpButtonImage; }
            set { _JumpButtonImage = value; }
        }
        /// <summary>
        /// 是否显示自定义跳页栏
        /// </summary>
        [Description("是否显示跳转按钮"), Category("自定分页"), DefaultValue(false)]
        public bool ShowJumpButton
        {
            get { return _ShowJumpButton; }
            set { _ShowJumpButton = value; }
        }
        #endregion
        #region 分页控制
        /// <summary>
        /// 从前端跳转文本框得到页码
        /// </summary>
        [Browsable(false), DefaultValue("")]
        public string Text
        {
            get
            {
                // Written by LoadPostData and read by the jump branch of RaisePostBackEvent;
                // stored in ViewState so a newly posted value can be compared with the previous
                // one.
                object obj = this.ViewState["Text"];
                if (obj != null)
                {
                    return (string)obj;
                }
                return string.Empty;
            }
            set
            {
                this.ViewState["Text"] = value;
            }
        }
        /// <summary>
        /// 第一个数值按钮索引
        /// 如果它不为0，则分页条第一个移动数值按钮为该索引加1的数字按钮
        /// </summary>
        [Browsable(false), DefaultValue(0)]
        private int FirstNumericButton
        {
            get
            {
                // Zero-based index of the leftmost numeric button; kept in ViewState because
                // OnChangePageIndex shifts it relative to its value from the previous request.
                object obj = this.ViewState["FirstNumericButton"];
                if (obj != null)
                {
                    return (int)obj;
                }
                return 0;
            }
            set
            {
                this.ViewState["FirstNumericButton"] = value;
            }
        }
        /// <summary>
        /// Used as a composite format template by CreatePager: {0} is the info cell, {1} the button
        /// cells and {2} the jump cell. Leaving out a placeholder hides that part, and literal
        /// markup between placeholders is kept, as the ThemeTwo preset does.
        /// </summary>
        string _ContentPosition = "{0}{1}{2}";
        /// <summary>
        /// 分页栏各部分显示顺序
        /// {0}显示分页信息、{1}显示分页按钮、{2}显示跳转框
        /// </summary>
        [Description("分页栏显示顺序"), Category("分页控制"), DefaultValue("{0}{1}{2}")]
        public string ContentPosition
        {
            get { return _ContentPosition; }
            set { _ContentPosition = value; }
        }
        /// <summary>
        /// Checked by Render, CreatePager and RaisePostBackEvent; when false the list renders alone
        /// and pager postbacks are ignored.
        /// </summary>
        private bool _AllowPagerable = true;
        /// <summary>
        /// 是否允许分页
        /// </summary>
        [Description("是否开启分页栏"), Category("分页控制"), DefaultValue(true)]
        public bool AllowPagerable
        {
            get { return _AllowPagerable; }
            set { _AllowPagerable = value; }
        }
        private bool _HeaderPager = false;
        /// <summary>
        /// 是否在Header显示分页
        /// </summary>
        [Description("是否头部有分页栏"), Category("分页控制"), DefaultValue(false)]
        public bool HeaderPager
        {
            get { return _HeaderPager; }
            set { _HeaderPager = value; }
        }

        private bool _FooterPager = true;
        /// <summary>
        /// 是否在Footer显示分页
        /// </summary>
        [Description("是否底部有分页栏"), Category("分页控制"), DefaultValue(true)]
        public bool FooterPager
        {
            get { return _FooterPager; }
            set { _FooterPager = value; }
        }

        /// <summary>
        /// 当前查看页索引
        /// </summary>
        [Description("当前页的索引"), Category("分页控制"), DefaultValue(0)]
        public int PageViewIndex
        {
            get
            {
                // Zero-based current page, kept across postbacks. The DataSource setter,
                // CreatePager and RaisePostBackEvent may each rewrite it to keep it in range.
                object obj = this.ViewState["PageViewIndex"];
                if (obj != null)
                {
                    return (int)obj;
                }
                return 0;
            }
            set
            {
                this.ViewState["PageViewIndex"] = value;
            }
        }

        /// <summary>
        /// Rows per page. A value of 0 makes PageViewCount put all rows on one page; in ADONET mode
        /// the value is also passed to PagedDataSource.PageSize.
        /// </summary>
        private int _PageViewSize = 0;
        /// <summary>
        /// 每页大小
        /// </summary>
        [Description("每页要显示的行的数目"), Category("分页控制"), DefaultValue(0)]
        public int PageViewSize
        {
            get { return _PageViewSize; }
            set { _PageViewSize = value; }
        }

        /// <summary>
        /// 查看页数量
        /// </summary>
        [Browsable(false), DefaultValue(1)]
        public int PageViewCount
        {
            get
            {
                // With no page size every row sits on one page, and an empty source has zero
                // pages, so CreatePager and RenderNumericButton draw nothing.
                if (PageViewSize == 0)//每页大小未设置时全部数据在一页
                    return PageRowCount > 0 ? 1 : 0;
                // Ceiling division: 25 rows at 10 per page gives 25 % 10 = 5, so 25 / 10 + 1 = 3
                // pages; 30 rows divide evenly into 3.
                int viewCount = PageRowCount % PageViewSize != 0 ? PageRowCount / PageViewSize + 1 : PageRowCount / PageViewSize;
                return viewCount;
            }
        }

        /// <summary>
        /// 数据总数
        /// </summary>
        [Browsable(false)]
        public int PageRowCount
        {
            get
            {
                // Total row count, set by the ADONET branch of the DataSource setter; kept in
                // ViewState so the page count stays known on postbacks where no data is bound.
                object obj = this.ViewState["PageRowCount"];
                if (obj != null)
                {
                    return (int)obj;
                }
                return 0;
            }
            set
            {
                this.ViewState["PageRowCount"] = value;
            }
        }

        /// <summary>
        /// Used by SetPagedDataSource when the stored index is past the last page: GoLast moves to
        /// the last page, and any other value moves to the first.
        /// </summary>
        IndexOverFlow_TYPE _IndexOverFlow = IndexOverFlow_TYPE.GoLast;
        /// <summary>
        /// 当前页索引溢出时的处理(转到首页还是转到尾页)
        /// </summary>
        [Description("当前页索引溢出处理方法"), Category("分页控制"), DefaultValue(0)]
        public IndexOverFlow_TYPE IndexOverFlow
        {
            get { return _IndexOverFlow; }
            set { _IndexOverFlow = value; }
        }
        /// <summary>
        /// Margin for shifting the numeric window: once the current index is within this many
        /// buttons of either edge, OnChangePageIndex moves the window.
        /// </summary>
        int _NumericButtonJumpIndex = 3;
        /// <summary>
        /// 数值型按钮跳跃索引
        /// 指定数值型按钮当前索引提前几个按钮就跳至显示下一段数值型按钮
        /// </summary>
        [Description("数字按钮跳跃提前数"), Category("分页控制"), DefaultValue(3)]
        public int NumericButtonJumpIndex
        {
            get { return _NumericButtonJumpIndex; }
            set { _NumericButtonJumpIndex = value; }
        }

        #endregion
        #region  绘制分页栏所属方法

        /// <summary>
        /// 转换url
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string ResolvePhysicalLocation(string path)
        {
            // Maps an app-relative URL to a file path for the designer; when no ISite is found on
            // this control or any parent, the URL comes back unchanged.
            ISite site = GetSite();
            if (site == null)
            {
                return path;
            }

            System.Web.UI.Design.IWebApplication service = (System.Web.UI.Design.IWebApplication)site.GetService(typeof(System.Web.UI.Design.IWebApplication));
            // Uses the project item's own physical path first; if the URL matches no item, the
            // "~/" prefix is replaced with the project root's physical path.
            System.Web.UI.Design.IProjectItem item = service.GetProjectItemFromUrl(path);
            if (item != null)
            {
                return item.PhysicalPath;
            }

            return path.Replace("~/", service.RootProjectItem.PhysicalPath);
        }

        /// <summary>
        /// 获取站点
        /// </summary>
        /// <returns></returns>
        private ISite GetSite()
        {
            // Checks this control's site first and then walks up the parent chain, returning the
            // nearest site or null.
            if (this.Site != null)
            {
                return this.Site;
            }
            Control parent = this.Parent;
            while (parent != null)
            {
                if (parent.Site != null)
                {
                    return parent.Site;
                }
                parent = parent.Parent;
            }
            return null;
        }

        /// <summary>
        /// 转换图片url
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="imageurl"></param>
        private void RenderImage(HtmlTextWriter writer, string imageurl)
        {
            // Without a Page the img tag is still written, only without a src; in design mode the
            // resolved URL is turned into a physical path.
            if (this.Page != null)
            {
                string url = this.Page.ResolveUrl(imageurl);
                if (this.DesignMode)
                {
                    url = ResolvePhysicalLocation(url);
                }
                writer.AddAttribute(HtmlTextWriterAttribute.Src, url);
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
        }

        /// <summary>
        /// 转换图片url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private string ConverImageUrl(string url)
        {
            // Resolves "~/" against the application, then passes the result through
            // ResolvePhysicalLocation; Page must not be null here.
            string webpath = this.Page.ResolveUrl(url);
            return ResolvePhysicalLocation(webpath);
        }

        /// <summary>
        /// 创建跳转栏默认验证脚本
        /// </summary>
        /// <returns></returns>
        private string BuildScript()
        {
            // Builds the CheckNum keydown filter used by the jump box: the listed key codes return
            // true, any other key returns false so the keystroke is cancelled, and key code 13
            // also posts back with argument "jump", which reaches the same branch as the GO
            // button.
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
            // GetPostBackEventReference returns client script that posts back to this control, so
            // RaisePostBackEvent receives "jump" and reads the box through Text.
            sb.AppendFormat("{0};", this.Page.ClientScript.GetPostBackEventReference(this, "jump"));
            sb.AppendLine("}");
            sb.AppendLine("return true;");
            sb.AppendLine("}");
            sb.AppendLine("else{ return false; } }");
            return sb.ToString();
        }

        /// <summary>
        /// 创建数值型按钮
        /// </summary>
        /// <returns></returns>
        private string RenderNumericButton()
        {
            // Draws the visible slice of numeric buttons as a ul, from FirstNumericButton up to
            // the window end, with the current page as plain text.
            string sbutton = "<ul class=\"pagernum\">";
            int count = ShowNumericButtonAmount;
            if (PageViewCount == 0)
            {
                return string.Empty;
            }
            // For example, FirstNumericButton 10 with an amount of 10 ends at 20 before the clamp
            // below.
            int endButton = FirstNumericButton + count;
            int remainderIndex = PageViewCount % ShowNumericButtonAmount;

            // The window is cut at the last page when it would run past the end, or when the index
            // is already inside the final partial block beyond the margin. With 23 pages, amount
            // 10 and margin 3, the remainder is 3 and the threshold is 23 - 3 - 1 + 3 = 22, so
            // index 22 forces the end to 23; FirstNumericButton 13 gives 13 + 10 = 23, which also
            // yields 23.
            if ((remainderIndex != 0 && PageViewIndex > PageViewCount - remainderIndex - 1 + NumericButtonJumpIndex && PageViewIndex < PageViewCount) || endButton >= PageViewCount)
            {
                endButton = PageViewCount;
            }

            for (int i = FirstNumericButton; i < endButton; i++)
            {
                if (i == PageViewIndex)
                {
                    sbutton += CreateNumericButton(i, false);
                }
                else
                {
                    sbutton += CreateNumericButton(i, true);
                }
            }
            return sbutton + "</ul>";
        }

        /// <summary>
        /// 获取生成的的数值型按钮
        /// </summary>
        /// <param name="text"></param>
        /// <param name="show"></param>
        /// <returns></returns>
        private string CreateNumericButton(int text, bool show)
        {
            // Indexes are zero-based in postback arguments and one-based in labels: index 4 posts
            // "pager$4" and shows 5 under the default format. With show false, the page is drawn
            // as an unlinked li with PageNowCssClass.
            string mybutton = "<li {0}>{1}</li>";
            string btntext = string.Format(this.NumericButtonFormat.ToString(),(text + 1));
            if (show)
            {
                mybutton = string.Format(mybutton, "", string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$" + text.ToString()), btntext));
            }
            else
            {
                mybutton = string.Format(mybutton, "class=\"" + PageNowCssClass + "\"", btntext);
            }
            return mybutton;
        }

        /// <summary>
        /// 创建当前页码格式
        /// </summary>
        /// <returns></returns>
        private string RenderPageNow()
        {
            // PageViewIndex is shifted to one-based for display.
            string str = string.Format(PageNowFormat,(PageViewIndex + 1), PageViewCount);
            return str;
        }
        /// <summary>
        /// 创建每页行数总行数格式
        /// </summary>
        /// <returns></returns>
        private string RenderPageRow()
        {
            // PageViewSize is printed as set, so with no page size this shows 0 rows per page.
            string str = string.Format(PageRowFormat,PageViewSize, PageRowCount);
            return str;
        }
        /// <summary>
        /// 创建首页
        /// </summary>
        /// <returns></returns>
        private string RenderFirst()
        {
            // Already on page zero, the button is a plain label or bare image; otherwise it is a
            // link posting back "pager$0". Back, next and last follow the same text/image and
            // inert/link pattern.
            string str = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                if (this.PageViewIndex <= 0)
                {
                    str = PageFirstFormat;
                }
                else
                {
                    str = string.Format("<a href=\"{0}\">{1}</a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, "pager$0"), PageFirstFormat);
                }
            }
            else
            {
                if (this.PageViewIndex <= 0)
                {
                    str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageFirstImage));
                }
                else
                {
                    str = string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, "pager$0"), ConverImageUrl(PageFirstImage));
                }
            }
            return str;
        }

        /// <summary>
        /// 创建末页
        /// </summary>
        /// <returns></returns>
        private string RenderLast()
        {
            string str = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                // On or past the last index the button is inert; otherwise it posts PageViewCount
                // - 1, for example "pager$2" for 3 pages.
                if (this.PageViewIndex >= PageViewCount - 1)
                {
                    str = PageLastFormat;
                }
                else
                {
                    str = string.Format("<a href=\"{0}\">{1}</a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewCount - 1))), PageLastFormat);
                }
            }
            else
            {
                if (this.PageViewIndex >= PageViewCount - 1)
                {
                    str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageLastImage));
                }
                else
                {
                    str = string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewCount - 1))), ConverImageUrl(PageLastImage));
                }
            }
            return str;
        }

        /// <summary>
        /// 创建上一页
        /// </summary>
        /// <returns></returns>
        private string RenderBack()
        {
            string str = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                // Back posts PageViewIndex - 1; at index 0 it is an inert label, so this button
                // never posts a negative index.
                if (this.PageViewIndex <= 0)
                {
                    str = PageBackFormat;
                }
                else
                {
                    str = string.Format("<a href=\"{0}\">{1}</a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex - 1))), PageBackFormat);
                }
            }
            else
            {
                if (this.PageViewIndex <= 0)
                {
                    str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageBackImage));
                }
                else
                {
                    str = string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex - 1))), ConverImageUrl(PageBackImage));
                }
            }
            return str;
        }
        /// <summary>
        /// 创建下一页
        /// </summary>
        /// <returns></returns>
        private string RenderNext()
        {
            string str = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                // Next posts PageViewIndex + 1 only while a later page exists.
                if (this.PageViewIndex >= PageViewCount - 1)
                {
                    str = PageNextFormat;
                }
                else
                {
                    str = string.Format("<a href=\"{0}\">{1}</a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex + 1))), PageNextFormat);
                }
            }
            else
            {
                if (this.PageViewIndex >= PageViewCount - 1)
                {
                    str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageNextImage));
                }
                else
                {
                    str = string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", this.Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex + 1))), ConverImageUrl(PageNextImage));
                }
            }
            return str;
        }

        /// <summary>
        /// 创建分页条
        /// </summary>
        /// <param name="writer"></param>
        private void CreatePager(HtmlTextWriter writer)
        {
            // With zero pages no bar is written at all, even when AllowPagerable is true.
            if (PageViewCount == 0)
            {
                return;
            }
            if (AllowPagerable)//开启了分页
            {
                // An index equal to the page count, one past the end, is pulled back by one so the
                // info text and buttons show an existing page.
                if (PageViewIndex == PageViewCount && PageViewIndex != 0)
                {
                    PageViewIndex -= 1;
                }
                // pagertable becomes a format string with ContentPosition inside; it is filled at
                // the end with the info, button and jump cells.
                string pagertable = string.Format("<div {0}>", "class=\"" + PagerCssClass + "\"");
                pagertable += string.Format("<table width=\"{0}\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr>", this.Width.ToString());
                pagertable += this.ContentPosition + "</tr></table></div>";

                string mytd = "<td {0}>{1}</td>";

                string pageinfo=string.Empty;
                string pagebutton=string.Empty;
                string jump=string.Empty;
                pageinfo = string.Format(mytd, this.PageInfoTDAttr, "&nbsp;&nbsp;" + RenderPageNow() + "/" + RenderPageRow() + "&nbsp;&nbsp;"); ;
                // The buttons take up to three cells: first/back, the optional numeric ul, then
                // next/last, all using PageButtonTDAttr.
                pagebutton= string.Format(mytd,PageButtonTDAttr, "&nbsp;&nbsp;" + RenderFirst() + "&nbsp;&nbsp;" + RenderBack() + "&nbsp;&nbsp;");
                if (ShowNumericButton)
                {
                    pagebutton+= string.Format(mytd, this.PageButtonTDAttr , this.RenderNumericButton());
                }
                pagebutton+=string.Format(mytd, PageButtonTDAttr, "&nbsp;&nbsp;" + RenderNext() + "&nbsp;&nbsp;" + RenderLast() + "&nbsp;&nbsp;");

                if (ShowJumpButton)
                {
                    string jumpclass = "class=\"" + PageJumpCssClass + "\"";
                    // The text box is named with UniqueID so ASP.NET routes its posted value to
                    // LoadPostData; its id is fixed, so header and footer bars share it.
                    string jumptext = "<input type=\"text\" name=\"" + this.UniqueID + "\" id=\"jumptext\" align=\"absmiddle\" onkeydown=\"return CheckNum(event)\" />";
                    string jumpbutton = "<input type=\"button\" name=\"jumpbutton\" id=\"jumpbutton\" {0} {1}/>";
                    if (JumpButtonType == BUTTON_TYPE.Text)
                    {
                        // The GO button posts "jump$", whose first segment selects the jump branch
                        // in RaisePostBackEvent.
                        jumpbutton = string.Format(jumpbutton, "value=\"GO\"", "onclick=\"" + this.Page.ClientScript.GetPostBackClientHyperlink(this, "jump$") + "\"");
                    }
                    else
                    {
                        // In image mode the button has no caption; the image is drawn as a CSS
                        // background through ConverImageUrl.
                        jumpbutton = string.Format(jumpbutton, "style=\"background-image: url(" + ConverImageUrl(JumpButtonImage) + ")\"", "onclick=\"" + this.Page.ClientScript.GetPostBackClientHyperlink(this, "jump$") + "\"");
                    }
                    string jumpbar = jumptext + "&nbsp" + jumpbutton;
                    jump = string.Format(mytd, jumpclass, jumpbar);

                }
                // The {0}, {1} and {2} slots from ContentPosition receive the info, button and
                // jump cells; an empty jump string leaves its slot blank.
                writer.Write(string.Format(pagertable,pageinfo, pagebutton,jump));
            }
        }
        #endregion
        /// <summary>
        /// 颜色样式格式化
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private string ColorFormat(Color color)
        {
            // Color.Name is a hex ARGB string for unnamed colours, so an opaque one such as
            // ff336699 becomes #336699, while a named colour such as Red passes through unchanged.
            string name = color.Name;
            if (name.ToUpper().StartsWith("FF"))
            {
                name = "#" + name.Remove(0, 2);
            }
            return name;
        }
        /// <summary>
        /// 页面预呈现完成后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // Adds a link to the stylesheet embedded as a web resource to the page head;
            // Page.Header is null unless the head element has runat="server".
            RegisterCssFile(this.Page.ClientScript.GetWebResourceUrl(GetType(), "PagerComponent.defaultpager.css"));
            // The script is built and registered only when this check finds no block under the
            // CheckNum key.
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("CheckNum"))
            {
                String jsString = BuildScript();
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CheckNum", jsString, true);
            }
        }

        /// <summary>
        /// 呈现前
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            // Subscribing here makes the stylesheet and script registration run at
            // PreRenderComplete, after every control's PreRender and before the page renders.
            base.OnPreRender(e);
            Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
        }

        /// <summary>
        /// 引用样式表
        /// </summary>
        /// <param name="path"></param>
        private void RegisterCssFile(string path)
        {
            HtmlLink cs = new HtmlLink();
            cs.Attributes["type"] = "text/css";
            cs.Attributes["rel"] = "stylesheet";
            cs.Attributes["href"] = path;
            this.Page.Header.Controls.Add(cs);
        }

        /// <summary>
        /// 渲染
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The bar is drawn only when paging is on and the rows exceed the page size: size 10
            // with 8 rows renders the list alone. With size 0, any non-empty source passes this
            // test and gets a one-page bar.
            if (AllowPagerable && PageViewSize < PageRowCount)
            {
                // CreatePager runs once for each enabled position, so with both flags set the jump
                // box appears twice under the same name, which LoadPostData handles.
                if (HeaderPager)
                    CreatePager(writer);
                base.Render(writer);
                if (FooterPager)
                    CreatePager(writer);           
            }
            else
            {
                base.Render(writer);
            }
        }
        #region 快捷样式
        /// <summary>
        /// 样式组合类型
        /// </summary>
        [Description("分页栏样式组合类型"), Category("自定分页栏样式")]
        public CSS_TYPE CSSType
        {
            set
            {
                // Write-only preset: each case overwrites a group of styling properties, so values
                // assigned after CSSType win and values assigned before it are replaced. Any other
                // value changes nothing.
                switch (value)
                {
                    case CSS_TYPE.ThemeOne:      ShowJumpButton = true;
                        JumpButtonType = BUTTON_TYPE.Image;
                        PageInfoTDAttr = "align=\"left\"";
                        // This "~/" path is resolved by ConverImageUrl at render time.
                        JumpButtonImage = "~/template/images/systemAdmin/btn_jumppage.jpg";
                        NumericButtonFormat = "[{0}]";
                        ShowNumericButton = true;
                        break;
                    case CSS_TYPE.ThemeTwo:
                        PagerCssClass = "margin5 pagenav bg_cEBF5FA padding_t10";
                        PageInfoTDAttr = "class=\"blue\" align=\"right\"";
                        ContentPosition = "{1}<td>&nbsp;&nbsp;</td>{0}{2}";
                        PageNowCssClass = "select";
                        NumericButtonFormat = "{0}.";
                        PageNowFormat="共{1}页";
                        PageRowFormat="共{1}条";
                        ShowNumericButton=true;
                        break;
                    case CSS_TYPE.ThemeThree:
                        PagerCssClass = "fanye";
                        ContentPosition = "{1}";
                        PageNowCssClass = "thispage bold white";
                        NumericButtonFormat = "{0}";
                        ShowNumericButton = true;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region 分页实现方式
        /// <summary>
        /// 分页方式 (ADONET数据集,StorageProcess存储过程)
        /// </summary>
        [Description("分页方式 (ADONET数据集,StorageProcess存储过程)"), Category("自定分页方式"), DefaultValue(PAGING_TYPE.StorageProcess)]
        public PAGING_TYPE PagingType
        {
            get { return _PagingType; }
            set { _PagingType = value; }
        }

        /// <summary>
        /// 设置数据源
        /// </summary>
        public override object DataSource
        {

            set
            {
                try
                {
                    // Only ADONET slices the data in the control: the source is wrapped in a
                    // PagedDataSource at PageViewIndex, and PageRowCount records the full count so
                    // later requests know the page count. This reads PagingType, PageViewSize and
                    // IndexOverFlow, so those must be set before DataSource.
                    if (PagingType == PAGING_TYPE.ADONET)
                    {
                        PagedDataSource pds = new PagedDataSource();
                        pds.AllowPaging = true;
                        if (value is System.Data.DataTable)
                        {
                            System.Data.DataTable dt = (System.Data.DataTable)value;
                            // A DataTable is paged through its DefaultView.
                            pds.DataSource = dt.DefaultView;
                            SetPagedDataSource(ref pds);
                            this.PageRowCount = dt.Rows.Count;
                        }
                        else if (value is System.Data.DataView)
                        {
                            System.Data.DataView dv = (System.Data.DataView)value;
                            pds.DataSource = dv;
                            SetPagedDataSource(ref pds);
                            this.PageRowCount = dv.Count;
                        }
                        else
                        {
                            // Any other value is cast to IList; a value that is not a list throws
                            // here and lands in the catch.
                            System.Collections.IList collection = (System.Collections.IList)value;
                            pds.DataSource = collection;
                            SetPagedDataSource(ref pds);
                            this.PageRowCount = collection.Count;
                        }
                        base.DataSource = pds;
                    }
                    else
                    {
                        // In StorageProcess mode the value is bound as is, and PageRowCount is
                        // left unchanged.
                        base.DataSource = value;
                    }
                }
                catch
                {
                    // On any failure the base source is cleared; the exception is swallowed only
                    // when value was null.
                    base.DataSource = null;
                    if (value != null)
                        throw;
                }
            }
        }

        /// <summary>
        /// 设置分页数据源
        /// </summary>
        /// <param name="pds"></param>
        private void SetPagedDataSource(ref PagedDataSource pds)
        {
            // Once PageSize is set, PageCount reflects the data, and an index past it is corrected
            // according to IndexOverFlow: with 3 pages, a stored index of 5 becomes 2 under
            // GoLast, or 0 otherwise.
            pds.PageSize = PageViewSize;
            if (!(pds.PageCount >= PageViewIndex + 1))
            {
                if (IndexOverFlow == IndexOverFlow_TYPE.GoLast)
                    PageViewIndex = pds.PageCount - 1;
                else
                    PageViewIndex = 0;
            }
            pds.CurrentPageIndex = PageViewIndex;
        }
        #endregion

        #region 接口实现
        #region 跳页与翻页请求
        #region 接口继承
        /// <summary>
        /// 页索引改变事件
        /// </summary>
        public event System.EventHandler ChangePageIndex;
        /// <summary>
        /// 处理回发事件
        /// </summary>
        /// <param name="eventArgument"></param>
        public void RaisePostBackEvent(string eventArgument)
        {
            // Arguments have the form "pager$n", "jump" or "jump$", and splitting on '$' puts the
            // command in the first slot. When AllowPagerable is false, every postback is ignored.
            if (AllowPagerable)//分页时处理
            {
                string[] arrArguments = eventArgument.Split('$');
                if (arrArguments[0] == "jump")//跳页请求
                {
                    int jumpIndex;
                    try
                    {
                        // Text holds the one-based number typed in the jump box, already loaded by
                        // LoadPostData; it is made zero-based, and input that cannot be parsed
                        // keeps the current page.
                        jumpIndex = int.Parse(Text);
                        jumpIndex--;
                    }
                    catch { jumpIndex = PageViewIndex; }
                    // Numbers out of range go to the last page: with 5 pages, typing 9 gives index
                    // 8, which fails this test, so PageViewIndex becomes 4; typing 0 gives -1 and
                    // also lands on 4.
                    if (jumpIndex >= 0 && jumpIndex <= PageViewCount - 1)
                    {
                        PageViewIndex = jumpIndex;
                    }
                    else
                    {
                        PageViewIndex = PageViewCount - 1;
                    }
                    OnChangePageIndex(new EventArgs());
                }
                else if (arrArguments[0] == "pager")
                {

                    // The index comes straight from the link argument, so "pager$3" selects the
                    // fourth page.
                    PageViewIndex = int.Parse(arrArguments[1]);
                    OnChangePageIndex(new EventArgs());
                }
            }

        }
        #endregion
        /// <summary>
        /// Moves the numeric window before raising ChangePageIndex, so handlers see the final
        /// FirstNumericButton and PageViewIndex; without numeric buttons the event is raised
        /// directly.
        /// </summary>
        private void OnChangePageIndex(EventArgs e)
        {
            if (ShowNumericButton) //分页条显示数字按钮时
            {
                // The window shifts forward when the index reaches the last NumericButtonJumpIndex
                // buttons of the window: with amount 10, margin 3 and a window starting at 0,
                // index 7 qualifies.
                if (PageViewIndex >= FirstNumericButton + ShowNumericButtonAmount - NumericButtonJumpIndex)//逢上跳下时
                {
                    if (PageViewIndex == PageViewCount - 1)//到末页
                    {
                        // Landing on the last page pins the window to the final block. For 23
                        // pages, 23 % 10 = 3, so index 22 gives 22 - 3 + 1 = 20 and buttons 20 to
                        // 22; 20 pages divide evenly, so index 19 gives 19 - 10 + 1 = 10.
                        if (PageViewCount % ShowNumericButtonAmount == 0)//整除
                        {
                            FirstNumericButton = PageViewIndex - ShowNumericButtonAmount + 1;
                        }
                        else
                        {
                            FirstNumericButton = PageViewIndex - PageViewCount % ShowNumericButtonAmount + 1;
                        }
                    }
                    else
                    {
                        // Otherwise the window starts margin buttons before the index: index 7
                        // with margin 3 gives 4, which shows buttons 4 to 13.
                        FirstNumericButton = PageViewIndex - NumericButtonJumpIndex;
                    }
                }
                else if (PageViewIndex < FirstNumericButton + NumericButtonJumpIndex)//逢下跳上时
                {
                    // The window shifts backward when the index falls into the first margin
                    // buttons of the window; page 0 resets the window to the start.
                    if (PageViewIndex == 0)//从第二段第一个数字按钮跳上一段数按钮到结束
                    {
                        FirstNumericButton = 0;
                    }
                    else
                    {
                        // Otherwise the index ends up margin buttons from the window's right edge:
                        // with the window at 4, index 5 gives 5 - 10 + 1 + 3 = -1, which the check
                        // below clamps to 0.
                        FirstNumericButton = PageViewIndex - ShowNumericButtonAmount + 1 + NumericButtonJumpIndex;
                    }
                    if (FirstNumericButton < 0)
                    {
                        FirstNumericButton = 0;
                    }
                }

                if (ChangePageIndex != null)
                    ChangePageIndex(this, e);
            }
            else
            {
                if (ChangePageIndex != null)
                    ChangePageIndex(this, e);
            }
        }
        #endregion
        #region 跳页栏实现
        /// <summary>
        /// 输入框接受编辑接口
        /// </summary>
        /// <param name="postDataKey"></param>
        /// <param name="postCollection"></param>
        /// <returns></returns>
        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            // The indexer joins repeated keys with commas, so the loop below replaces that joined
            // value with the first non-empty entry; if every entry is empty, s keeps the indexer
            // result.
            string s = postCollection[postDataKey];
            //头部与底部分页栏的跳页框同名,取填了值的那个
            foreach (string value in postCollection.GetValues(postDataKey) ?? new string[0])
                if (value != "") { s = value; break; }
            string currentVal = this.Text;
            // Returns true when nothing was stored yet or the value differs; the return value only
            // decides whether RaisePostDataChangedEvent, which is empty, gets called.
            if (string.IsNullOrEmpty(currentVal) || s != currentVal)
            {
                this.Text = s;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 输入框接受编辑接口
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }
        #endregion
        #endregion

    }
}

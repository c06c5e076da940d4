/*
 * Extends GridView so that it draws its own pager bars in place of the built-in pager: a page-info
 * cell, first/back/numeric/next/last links and an optional jump box, above and/or below the grid.
 * The zero-based PageViewIndex, the total PageRowCount, the first numeric button and the posted
 * jump text are kept in ViewState across postbacks. Pager links post back "pager$N", while the
 * jump box and GO button post "jump". RaisePostBackEvent turns these into a new PageViewIndex,
 * OnChangePageIndex shifts the numeric window and then raises ChangePageIndex so the page can
 * rebind. When PagingType is ADONET, the DataSource setter cuts the data into the current page
 * itself. PreRenderComplete adds the embedded stylesheet and the CheckNum key filter script.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.Design;
using System.Collections.Specialized;
namespace PagerComponent
{   
    /// <summary>
    /// GridViewPager分页控件类
    /// </summary>
    [ToolboxData("<{0}:GridViewPager runat=\"server\"></{0}:GridViewPager>")]
    [Description("GridViewPager分页控件")]
    public class GridViewPager : GridView,INamingContainer, System.Web.UI.IPostBackDataHandler,IPostBackEventHandler
    {
        #region ChangePageIndex
        /// <summary>
        /// 页索引改变事件
        /// </summary>
        public event EventHandler ChangePageIndex;
        #endregion

        #region CssProperty
        /// <summary>
        /// Class put on the outer div that wraps each pager bar; ThemeTwo and ThemeThree replace
        /// it.
        /// </summary>
        private string _PagerCssClass = "pager";
        /// <summary>
        /// 当前样式类名
        /// </summary>
        [DefaultValue("")]
        [Category("总样式")]
        [Description("分页栏总样式")]
        public string PagerCssClass
        {
            get {   return _PagerCssClass; }
            set {_PagerCssClass = value;}
        }
        #endregion

        #region PageInfoProperty
        /// <summary>
        /// Raw attribute text written unescaped into the opening td tag of the page-info cell, so
        /// it must be valid attribute markup such as align="left".
        /// </summary>
        private string _PageInfoTDAttr = String.Empty;

        /// <summary>
        /// 分页信息列属性
        /// </summary>
        [DefaultValue("")]
        [Category("分页信息栏样式")]
        [Description("分页信息(页码、总页数)列属性")]
        public string PageInfoTDAttr
        {
            get { return _PageInfoTDAttr; }
            set { _PageInfoTDAttr = value; }
        }
        
        /// <summary>
        /// Composite format where {0} gets the one-based current page and {1} the total page count;
        /// at index 2 of 5 pages they become 3 and 5.
        /// </summary>
        private string _PageNowFormat = "第{0}页/共{1}页";
        /// <summary>
        /// 当前页码显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页信息栏样式")]
        [Description("当前页,总页数文本显示样式")]
        public string PageNowFormat
        {
            get { return _PageNowFormat; }
            set { _PageNowFormat = value; }
        }

        /// <summary>
        /// Composite format where {0} gets PageViewSize and {1} gets PageRowCount, for example 10
        /// and 23.
        /// </summary>
        private string _PageRowFormat = "每页{0}条/共{1}条";
        /// <summary>
        /// 每页行数,总行数显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页信息栏样式")]
        [Description("每页行数,总行数文本显示样式")]
        public string PageRowFormat
        {
            get { return _PageRowFormat; }
            set { _PageRowFormat = value; }
        }
        #endregion

        #region PageNavProperty
        /// <summary>
        /// Raw attribute text written into every nav td: the first/back cell, the optional numeric
        /// cell and the next/last cell.
        /// </summary>
        private string _PageButtonTDAttr = String.Empty;

        /// <summary>
        ///  分页控制列属性
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式")]
        [Description("跳页按钮列属性")]
        public string PageButtonTDAttr
        {
            get { return _PageButtonTDAttr; }
            set { _PageButtonTDAttr = value; }
        }
   
        /// <summary>
        /// Text mode draws the four nav buttons from the *Format strings, Image mode draws them
        /// from the *Image paths; only one set is used at a time.
        /// </summary>
        private BUTTON_TYPE _PageButtonType = BUTTON_TYPE.Text;
        /// <summary>
        /// 按钮类型
        /// </summary>
        [DefaultValue(BUTTON_TYPE.Text)]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("分页按钮类型(Text文本,Image图片)")]
        public BUTTON_TYPE PageButtonType
        {
            get { return _PageButtonType; }
            set { _PageButtonType = value; }
        }

        /// <summary>
        /// Image paths pass through ConverImageUrl, so application-relative "~/" paths are resolved
        /// before being written into src.
        /// </summary>
        private string _PageFirstImage = String.Empty;
        /// <summary>
        /// 首页按钮图片路径
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("首页按钮图片")]
        [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string PageFirstImage
        {
            get { return _PageFirstImage; }
            set { _PageFirstImage = value; }
        }

        private string _PageBackImage = String.Empty;
        /// <summary>
        /// 上一页按钮图片路径
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("上一页按钮图片")]
        [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string PageBackImage
        {
            get { return _PageBackImage; }
            set { _PageBackImage = value; }
        }

        private string _PageNextImage = String.Empty;
        /// <summary>
        /// 下一页按钮图片路径
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("下一页按钮图片")]
        [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string PageNextImage
        {
            get { return _PageNextImage; }
            set { _PageNextImage = value; }
        }

        private string _PageLastImage = String.Empty;
        /// <summary>
        /// 尾页按钮图片路径
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("末页按钮图片")]
        [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
        public string PageLastImage
        {
            get { return _PageLastImage; }
            set { _PageLastImage = value; }
        }
        

        /// <summary>
        /// The four button texts are written into the markup as they are, without string.Format, so
        /// they can hold plain text or inline HTML.
        /// </summary>
        private string _PageFirstFormat = "首页";
        /// <summary>
        /// 首页按钮显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("首页按钮文本显示样式")]
        public string PageFirstFormat
        {
            get { return _PageFirstFormat; }
            set { _PageFirstFormat = value; }
        }

        private string _PageBackFormat = "上一页";
        /// <summary>
        /// 上一页按钮显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("上一页按钮文本显示样式")]
        public string PageBackFormat
        {
            get { return _PageBackFormat; }
            set { _PageBackFormat = value; }
        }

        private string _PageNextFormat = "下一页";
        /// <summary>
        /// 下一页按钮显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("下一页按钮文本显示样式")]
        public string PageNextFormat
        {
            get { return _PageNextFormat; }
            set { _PageNextFormat = value; }
        }

        private string _PageLastFormat = "末页";
        /// <summary>
        /// 末页按钮显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-翻页按钮")]
        [Description("末页按钮文本显示样式")]
        public string PageLastFormat
        {
            get { return _PageLastFormat; }
            set { _PageLastFormat = value; }
        }

        /// <summary>
        /// Class put on the li of the current page number, which is drawn without a link.
        /// </summary>
        private string _PageNowCssClass = "pagernumnow";
        /// <summary>
        /// 当前页码样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-数字按钮")]
        [Description("当前页码的样式")]
        public string PageNowCssClass
        {
            get { return _PageNowCssClass;}
            set {_PageNowCssClass = value;}
        }

        /// <summary>
        /// Gets the one-based page number at {0}; with "[{0}]" the button for index 4 reads "[5]".
        /// </summary>
        private string _NumericButtonFormat = "{0}";
        /// <summary>
        /// 数值型按钮显示样式
        /// </summary>
        [DefaultValue("")]
        [Category("分页按钮栏样式-数字按钮")]
        [Description("数值型按钮显示样式")]
        public string NumericButtonFormat
        {
            get { return _NumericButtonFormat; }
            set { _NumericButtonFormat = value; }
        }

        /// <summary>
        /// Also decides whether OnChangePageIndex moves the numeric window; when false
        /// FirstNumericButton stays where it is.
        /// </summary>
        private bool _ShowNumericButton = false;
        /// <summary>
        /// 是否显示数值型按钮
        /// </summary>
        [DefaultValue(false)]
        [Category("分页按钮栏样式-数字按钮")]
        [Description("是否显示数值型按钮")]
        public bool ShowNumericButton
        {
            get { return _ShowNumericButton; }
            set { _ShowNumericButton = value; }
        }

        /// <summary>
        /// Width of the numeric window; RenderNumericButton and OnChangePageIndex also use it as a
        /// divisor and as an offset.
        /// </summary>
        private int _ShowNumericButtonAmount = 10;
        /// <summary>
        /// 显示数值型按钮的数量
        /// </summary>
        [DefaultValue(10)]
        [Category("分页按钮栏样式-数字按钮")]
        [Description("显示多长（多少个）数值型按钮")]
        public int ShowNumericButtonAmount
        {
            get { return _ShowNumericButtonAmount; }
            set { _ShowNumericButtonAmount = value; }
        }
        #endregion

        #region  JumpPageProperty
        /// <summary>
        /// Class of the td that holds the jump text box and button.
        /// </summary>
        private string _PageJumpCssClass = "jumptd";
        /// <summary>
        /// 跳转控件CSS样式
        /// </summary>
        [DefaultValue("")]
        [Category("自定跳转栏样式")]
        [Description("跳转栏的样式类名(用id控制，跳转文本框默认id为jumptext，跳转按钮默认id为jumpbutton。)")]
        public string PageJumpCssClass
        {           
            get { return _PageJumpCssClass; }
            set { _PageJumpCssClass = value; }
        }

         /// <summary>
         /// Text mode gives the jump button the value "GO"; Image mode gives it a CSS background
         /// image from JumpButtonImage and no text.
         /// </summary>
         private BUTTON_TYPE _JumpButtonType = BUTTON_TYPE.Text;
         /// <summary>
         /// 跳转按钮类型
         /// </summary>
         [DefaultValue(BUTTON_TYPE.Text)]
         [Category("自定跳转栏样式")]
         [Description("跳转按钮类型(Text文本,Image图片)")]
         public BUTTON_TYPE JumpButtonType
         {
             get { return _JumpButtonType; }
             set { _JumpButtonType = value; }
         }

         private string _JumpButtonImage = String.Empty;
         /// <summary>
         /// 跳转按钮需显示的图片路径
         /// </summary>
         [DefaultValue("")]
        [Category("自定跳转栏样式")]
         [Description("跳转按钮图片路径")]
         [Editor(typeof(ImageUrlEditor), typeof(UITypeEditor))]
         public string JumpButtonImage
         {
             get { return _JumpButtonImage; }
             set { _JumpButtonImage = value; }
         }

         /// <summary>
         /// When false no jump cell is written, and slot {2} of ContentPosition becomes empty.
         /// </summary>
         private bool _ShowJumpButton = false;
         /// <summary>
         /// 是否显示跳转按钮
         /// </summary>
         [DefaultValue(false)]
         [Category("自定分页")]
         [Description("是否显示跳转按钮")]
         public bool ShowJumpButton
         {
             get { return _ShowJumpButton; }
             set { _ShowJumpButton = value; }
         }
        #endregion

        #region ControlPropertys
         /// <summary>
         /// 跳转栏输入的页码文本
         /// </summary>
         [Browsable(false), DefaultValue("")]
         public string Text
         {
             get {
                 // Holds the jump box value written by LoadPostData; RaisePostBackEvent parses it
                 // as a one-based page number. Reads as empty when nothing has been stored.
                 object o = ViewState["Text"];
                 if (o != null)
                     return (string)o;
                 else
                     return  string.Empty;             
             }
             set {ViewState["Text"]=value;}
         }

         /// <summary>
         /// 数字按钮开始索引
         /// </summary>
         [Browsable(false), DefaultValue(0)]
         private int FirstNumericButton
         {
             get
             {
                 // Zero-based page index of the leftmost numeric button. It lives in ViewState so
                 // the window keeps its position across postbacks, and only OnChangePageIndex
                 // moves it.
                 object o = ViewState["FirstNumericButton"];
                 if (o != null)
                     return (int)o;
                 else
                     return 0;
             }
             set { ViewState["FirstNumericButton"] = value; }
         }

         /// <summary>
         /// Composite format put inside the pager's table row: {0} is the info cell, {1} the nav
         /// cells and {2} the jump cell. Leaving out a placeholder hides that section, for example
         /// ThemeThree uses "{1}" only. It is spliced into the container before string.Format runs,
         /// so any literal braces must be doubled.
         /// </summary>
         private string _ContentPosition = "{0}{1}{2}";
         /// <summary>
         /// 分页栏显示控制串
         /// </summary>
         [DefaultValue("{0}{1}{2}")]
         [Category("分页控制")]
         [Description("分页栏显示顺序")]
         public string ContentPosition
         {
             get { return _ContentPosition; }
             set { _ContentPosition = value; }
         }

         /// <summary>
         /// When false, Render draws only the grid, CreatePager writes nothing and
         /// RaisePostBackEvent ignores the pager and jump arguments.
         /// </summary>
         private bool _AllowPagerable = true;
         /// <summary>
         /// 是否开启分页栏
         /// </summary>
         [DefaultValue(true)]
         [Category("分页控制")]
         [Description("是否开启分页栏")]
         public bool AllowPagerable
         {
             get { return _AllowPagerable; }
             set { _AllowPagerable = value; }
         }

         private bool _HeaderPager = false;
         /// <summary>
         /// 是否开启头部分页栏
         /// </summary>
         [DefaultValue(false)]
         [Category("分页控制")]
         [Description("是否头部有分页栏")]
         public bool HeaderPager
         {
             // Draws a pager bar before the grid markup when the pager is shown at all.
             get { return _HeaderPager; }
             set { _HeaderPager = value; }
         }

         private bool _FooterPager = true;
         [DefaultValue(true)]
         [Category("分页控制")]
         [Description("是否底部有分页栏")]
         /// <summary>
         /// 是否开启分页栏
         /// </summary>
         public bool FooterPager
         {
             // Draws a pager bar after the grid markup when the pager is shown at all.
             get { return _FooterPager; }
             set { _FooterPager = value; }
         }
        
         /// <summary>
         /// 当前页索引
         /// </summary>
         [DefaultValue(0)]
         [Category("分页控制")]
         [Description("当前页的索引")]
         public int PageViewIndex
         {
             get
             {
                 // Zero-based current page kept in ViewState. Postbacks set it, SetPagedDataSource
                 // pulls it back into range on rebinding, and CreatePager steps it back when it
                 // equals the page count.
                 object o = ViewState["PageViewIndex"];
                 if (o != null)
                     return (int)o;
                 else
                     return 0;
             }
            set { ViewState["PageViewIndex"] = value; }            
         }

         /// <summary>
         /// Rows per page, kept in a plain field and not in ViewState, so this control does not
         /// carry a value set in code across postbacks.
         /// </summary>
         private int _PageViewSize = 0;
         /// <summary>
         /// 页面显示入口数
         /// </summary>
         [DefaultValue(0)]
         [Category("分页控制")]
         [Description("每页要显示的行的数目")]
         public int PageViewSize
         {
             get { return _PageViewSize; }
             set { _PageViewSize = value; }
         }

         /// <summary>
         /// 当前数据集总页数
         /// </summary>
         [Browsable(false)]
         [DefaultValue(1)]
         public int PageViewCount
         {
            get
            {
                // Ceiling division of rows by page size: 23 rows at 10 per page gives 23/10 + 1 =
                // 3 pages, 20 rows gives 2, and 0 rows gives 0.
                if (PageViewSize == 0)//每页行数未设置时全部行在一页
                    return PageRowCount > 0 ? 1 : 0;
                return (PageRowCount % PageViewSize == 0)  ? (PageRowCount/PageViewSize) : (PageRowCount/PageViewSize)+1;
            }
         }

         /// <summary>
         /// 当前数据集总行数
         /// </summary>
         [Browsable(false)]
         public int PageRowCount
         {
             get
             {
                 // Total rows over all pages. This class sets it only in ADONET mode, inside the
                 // DataSource setter; in other modes the binding code must assign it for page
                 // counts to be right.
                 object o = ViewState["PageRowCount"];
                 if (o != null)
                     return (int)o;
                 else
                     return 0;
             }
            set { ViewState["PageRowCount"] = value; }            
         }
        
         /// <summary>
         /// Read by SetPagedDataSource when the stored index lies past the last page: GoLast moves
         /// to the last page, any other value moves to the first.
         /// </summary>
         private IndexOverFlow_TYPE _IndexOverFlow = IndexOverFlow_TYPE.GoLast;
         /// <summary>
         /// 当没有数据或索引溢出时处理
         /// </summary>
         [DefaultValue(0)]
         [Category("分页控制")]
         [Description("当前页索引溢出处理方法")]
         public IndexOverFlow_TYPE IndexOverFlow
         {
             get { return _IndexOverFlow; }
             set { _IndexOverFlow = value; }
         }

         /// <summary>
         /// Distance from either edge of the numeric window at which the window starts to shift,
         /// and how far ahead of the current page it then starts; see OnChangePageIndex for traced
         /// numbers.
         /// </summary>
         private int _NumericButtonJumpIndex = 3;
         /// <summary>
         /// 数字按钮跳跃数
         /// </summary>
         [DefaultValue(3)]
         [Category("分页控制")]
         [Description("数字按钮跳跃提前数")]
         public int NumericButtonJumpIndex
         {
             get { return _NumericButtonJumpIndex; }
             set{ _NumericButtonJumpIndex = value; }
         }
        #endregion

        #region Method

        /// <summary>
        /// 自动创建java脚本
        /// </summary>
        /// <returns></returns>
         private string BuildScript()
         {
             // Builds the client function CheckNum that the jump box calls on keydown. It returns
             // false, blocking the key, for everything except the accepted keys, and on Enter it
             // posts back to this control with the argument "jump".
             StringBuilder sb = new StringBuilder();
             sb.AppendLine("function CheckNum(evt) {");
             // Accepts keypad and main-row digits, backspace, the four arrow keys and Enter, going
             // by standard DOM keyCode values.
             sb.AppendLine("if((evt.keyCode >= 96 && evt.keyCode <= 105) ||");
             sb.AppendLine("(evt.keyCode >= 48 && evt.keyCode <= 57)  ||");          
             sb.AppendLine("evt.keyCode == 8  || evt.keyCode == 37 ||");
             sb.AppendLine("evt.keyCode == 38 || evt.keyCode == 39 ||");
             sb.AppendLine("evt.keyCode == 40 || evt.keyCode == 13) ");
             sb.AppendLine("{");
             sb.AppendLine("if(evt.keyCode == 13)");
             sb.AppendLine("{");
             // Inserts a __doPostBack call for this control with argument "jump", which
             // RaisePostBackEvent treats like the GO button.
             sb.AppendFormat("{0};",Page.ClientScript.GetPostBackEventReference(this, "jump"));
             sb.AppendLine("}");
             sb.AppendLine("return true;");
             sb.AppendLine("}");
             sb.AppendLine("else{ return false; } }");
             return sb.ToString();
         }  

        /// <summary>
        /// 绘制数值按钮
        /// </summary>
        private string RenderNumericButton()
        {
            // Builds a ul with one li for each page index from FirstNumericButton up to, but not
            // including, LastNumericButton; an empty result is returned when there are no pages.
            string str = "<ul class=\"pagernum\">";
            int count = ShowNumericButtonAmount;
            if (PageViewCount == 0)
                return string.Empty;

            // The window is normally ShowNumericButtonAmount buttons wide, starting at the index
            // saved by OnChangePageIndex.
            int LastNumericButton = FirstNumericButton + count;
            int surplus = PageViewCount  %  ShowNumericButtonAmount;
            // Stops the window at the real last page. With 23 pages and FirstNumericButton 15, the
            // end would be 25 and is cut to 23, so pages 16 to 23 are shown. The first clause also
            // cuts it when the current page lies in the final partial block.
            if((surplus!=0 
                && PageViewIndex > (PageViewCount - surplus - 1+NumericButtonJumpIndex)
                &&    PageViewIndex < PageViewCount)
                || LastNumericButton >= PageViewCount)
            {
                LastNumericButton  = PageViewCount;
            }


            for (int i = FirstNumericButton; i < LastNumericButton; i++)
            {
                // The current page gets an unlinked li with PageNowCssClass; every other index
                // gets a link.
                if (i == PageViewIndex)
                {
                    str += CreateNumericButton(i, false);
                }
                else {
                    str +=  CreateNumericButton(i,true );
                }
            }

            return str+"</ul>";
        }
        /// <summary>
        /// 创建数字按钮
        /// </summary>
        /// <param name="text"></param>
        /// <param name="show"></param>
        /// <returns></returns>
         private string CreateNumericButton(int text,bool show) {
             // text is a zero-based index shown one-based. With show true the number is wrapped in
             // a link whose postback argument is "pager$" plus the index, so index 4 posts
             // "pager$4" and reads "5"; with show false no link is made.
             string str = "<li {0}>{1}</li>";
             string format = string.Format(NumericButtonFormat.ToString(),text+1);
             if (show)
             {          
                     str = string.Format(str,""
                         , string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$" + text.ToString()), format));
             }
             else
             {
                 str = string.Format(str,"class=\""+PageNowCssClass+"\"", format);
             }

             return str;
         }

        /// <summary>
        /// 绘制当数面索引
        /// </summary>
        /// <returns></returns>
         private string RenderPageNow()
         {
               // Adds 1 to the zero-based index for display next to the total page count.
               string text = string.Format(PageNowFormat,PageViewIndex+1,PageViewCount);

               return text;
         }

        /// <summary>
        /// 绘制数据行数信息
        /// </summary>
        /// <returns></returns>
         private string RenderPageRow()
         {
                 
                 // Fills the row format with the page size and the total row count, not with the
                 // rows on the current page.
                 string text=string.Format(PageRowFormat,PageViewSize,PageRowCount);

                 return text;
         }

        /// <summary>
        /// 绘制首页按钮
        /// </summary>
        /// <returns></returns>
         private string RenderFirst()
         {
            // On the first page, or at index 0 and below, the label or image is written without a
            // link; otherwise it links to "pager$0". Image mode wraps a resolved img in the same
            // link.
            string str = string.Empty;
            if (PageButtonType == BUTTON_TYPE.Text)
            {
                if (PageViewIndex <= 0)
                {
                    str = PageFirstFormat;
                }
                else
                {
                    str = string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$0"), PageFirstFormat);
                }
            }
            else {
                if (PageViewIndex <= 0)
                {
                    str =string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageFirstImage));
                }
                else {
                    str =string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, "pager$0"),ConverImageUrl(PageFirstImage));
                }
            } 

             return str;
         }

        /// <summary>
        /// 绘制尾页按钮
        /// </summary>
        /// <returns></returns>
         private string RenderLast()
         {
             // At or past the last index the button is written without a link; otherwise it posts
             // the last index, so 5 pages give "pager$4".
             string str = string.Empty;
             if (PageButtonType == BUTTON_TYPE.Text)
             {
                 if (PageViewIndex >= (PageViewCount - 1))
                 {
                     str = PageLastFormat;
                 }
                 else
                 {
                     str = string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewCount - 1))), PageLastFormat);
                 }
             }
             else {
                 if (PageViewIndex >= (PageViewCount - 1))
                 {
                     str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageLastImage));
                 }
                 else
                 {
                     str =  string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewCount - 1))), ConverImageUrl(PageLastImage));
                 }
             } 

             return str;
         }

        /// <summary>
        /// 绘制上一页按钮
        /// </summary>
        /// <returns></returns>
         private string RenderBack()
         {
             // Posts the previous index, so index 3 gives "pager$2"; no link is made on the first
             // page.
             string str = string.Empty;
             if (PageButtonType == BUTTON_TYPE.Text)
             {
                 if (PageViewIndex <= 0)
                 {
                     str =PageBackFormat;
                 }
                 else
                 {
                     str = string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex - 1))), PageBackFormat);
                 }
             }
             else {
                 if (PageViewIndex <= 0)
                 {
                     str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageBackImage));
                 }
                 else
                 {
                     str = string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex - 1))),  ConverImageUrl(PageBackImage));
                 }
             } 

             return str;
         }

        /// <summary>
        /// 绘制下一页按钮
        /// </summary>
        /// <returns></returns>
         private string RenderNext()
         {
             // Posts the next index, so index 2 gives "pager$3"; no link is made on the last page.
             string str = string.Empty;
             if (PageButtonType == BUTTON_TYPE.Text)
             {
                 if (PageViewIndex >= (PageViewCount - 1))
                 {
                     str =  PageNextFormat;
                 }
                 else
                 {
                     str = string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex + 1))), PageNextFormat);
                 }
             }
             else {
                 if (PageViewIndex >= (PageViewCount - 1))
                 {
                     str = string.Format("<img border=\"0\" src=\"{0}\" />", ConverImageUrl(PageNextImage));
                 }
                 else
                 {
                     str =string.Format("<a href=\"{0}\"><img border=\"0\" src=\"{1}\" /></a>", Page.ClientScript.GetPostBackClientHyperlink(this, string.Format("pager${0}", (PageViewIndex + 1))), ConverImageUrl(PageNextImage));
                 }
             } 

             return str;
         }

        /// <summary>
        /// 转换绝对URL路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
         private string ResolvePhysicalLocation(string path)
         {
             // When a designer Site is found, maps a URL to a file path through IWebApplication so
             // images can be shown at design time. With no Site on this control or any parent, the
             // path comes back unchanged.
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
            // If no project item matches the URL, the "~/" prefix is replaced with the physical
            // root of the web project.
            return path.Replace("~/", webApp.RootProjectItem.PhysicalPath);
         }

        /// <summary>
        /// 获取当前站点
        /// </summary>
        /// <returns></returns>
         private ISite GetSite()
         {
             // Uses this control's own Site first, then walks up the Parent chain; the first
             // non-null Site found is returned.
             if (this.Site != null)
             {
                 return this.Site;
             }
             for (Control control = this.Parent; control != null; control = control.Parent)
             {
                 if (control.Site != null)
                 {
                     return control.Site;
                 }
             }
             return null;
         }

        /// <summary>
        /// 绘制图片
        /// </summary>
        /// <param name="writer">HTML渲染编写器</param>
        /// <param name="imageurl">图片的URL路径</param>
         private void RenderImage(HtmlTextWriter writer, string imageurl)
         {
             // Without a Page the img is written with no src; in design mode the resolved URL is
             // mapped on to a physical path.
             if (Page != null)
             {
                 string str = Page.ResolveUrl(imageurl);
                 if (DesignMode)
                 {
                     str = ResolvePhysicalLocation(str);
                 }
                 writer.AddAttribute(HtmlTextWriterAttribute.Src, str);
             }
             writer.RenderBeginTag(HtmlTextWriterTag.Img);
             writer.RenderEndTag();
         }

         /// <summary>
         /// 转换绝对URL路径
         /// </summary>
         /// <param name="url">当前控件相对URL路径</param>
         /// <returns></returns>
         private string ConverImageUrl(string url)
         {
            // Page.ResolveUrl turns "~/..." into an application-rooted URL, and
            // ResolvePhysicalLocation changes it only when a designer Site is present. Needs Page
            // to be non-null.
            string wwwRoot = Page.ResolveUrl(url);
            return ResolvePhysicalLocation(wwwRoot);   
         }
        #endregion 事件方法

        #region IPostBackDataHandler 成员
        /// <summary>
        /// 跳转栏首次加载时初始值
        /// </summary>
        /// <param name="postDataKey"></param>
        /// <param name="postCollection"></param>
        /// <returns></returns>
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // postDataKey is this control's UniqueID, which CreatePager uses as the name of the
            // jump text box. The page loads post data before it raises postback events, so Text is
            // current by the time RaisePostBackEvent parses it.
            string text = postCollection[postDataKey];
            //头部与底部分页栏的跳页框同名,取填了值的那个
            foreach (string value in postCollection.GetValues(postDataKey) ?? new string[0])
                if (value != "") { text = value; break; }
            // Text is replaced, and true returned, only when the posted value differs from the
            // stored one; a missing field yields a null value, which Text then reads as empty.
            string b = this.Text;
            if ((b == null) || (text != b))
            {
                this.Text = text;
                return true;
            }
            return false;

        }

        /// <summary>
        /// 更改输入内容事件
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
 
        }
        #endregion

        #region IPostBackEventHandler 成员
        /// <summary>
        /// PostBgakEvent事件
        /// </summary>
        /// <param name="eventArgument"></param>
        protected override void RaisePostBackEvent(string eventArgument)
        {
            // The base GridView handles the argument first, then it is split on '$'. "jump$" from
            // the GO button and "jump" from the Enter key both give "jump" as the first part.
            base.RaisePostBackEvent(eventArgument);
            if (AllowPagerable)
            {
                string[] arg = eventArgument.Split('$');
                if (arg[0] == "jump")
                {
                    int index;
                    // The typed value is one-based, so "3" becomes index 2; text that is not a
                    // number leaves the current index in place.
                    try
                    {
                        index = int.Parse(Text);
                        index--;
                    }
                    catch
                    {
                        index = PageViewIndex;
                    }

                    // Any index outside 0 to count minus 1 goes to the last page: with 5 pages,
                    // typing "9" gives 8 and typing "0" gives -1, and both set index 4.
                    if (index < 0 || index > PageViewCount - 1)
                    {
                        PageViewIndex = PageViewCount - 1;
                    }
                    else
                    {
                        PageViewIndex = index;
                    }
                    // Raising the event only records the new index; the ChangePageIndex handler
                    // has to rebind the data for the new page to appear.
                    OnChangePageIndex(new EventArgs());
                }
                else if (arg[0] == "pager")
                {
                    // The second part of the argument is the zero-based index written into the
                    // link by the Render* methods.
                    PageViewIndex = int.Parse(arg[1]);
                    OnChangePageIndex(new EventArgs());
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Moves the numeric window around the new index, then raises ChangePageIndex. With amount
        /// 10, jump 3, 25 pages and first button 0: clicking index 7 reaches 0+10-3, so the first
        /// button becomes 4 and pages 5 to 14 show. Clicking index 6 from there is below 4+3, so
        /// the first button becomes 6-10+1+3 = 0.
        /// </summary>
        private void OnChangePageIndex(EventArgs e)
        {
            if (ShowNumericButton)
            {
                if (PageViewIndex >= FirstNumericButton + ShowNumericButtonAmount - NumericButtonJumpIndex)
                {
                    // On the last page the window is aligned to the final block. With 25 pages, 25
                    // % 10 = 5, so index 24 gives first button 20. With 20 pages the remainder is
                    // 0, so index 19 gives 19-10+1 = 10.
                    if (PageViewIndex == PageViewCount - 1)//点击最后一页
                    {
                        if (PageViewCount % ShowNumericButtonAmount == 0)
                        {
                            FirstNumericButton = PageViewIndex - ShowNumericButtonAmount + 1;
                        }
                        else
                        {
                            FirstNumericButton = PageViewIndex - (PageViewCount) % ShowNumericButtonAmount + 1;
                        }
                    }
                    else
                    {
                        FirstNumericButton = PageViewIndex - NumericButtonJumpIndex;
                    }
                }
                else if (PageViewIndex < FirstNumericButton + NumericButtonJumpIndex)
                {
                    if (PageViewIndex == 0)//点击首页
                    {
                        // Moving back to the first page always resets the window to start at 0.
                        FirstNumericButton = 0;
                    }
                    else
                    {
                        FirstNumericButton = PageViewIndex - ShowNumericButtonAmount + 1 + NumericButtonJumpIndex;
                    }

                    // Moving back near the start can give a negative first button, for example
                    // index 1 with first button 2 gives -5, so it is clamped to 0.
                    if (FirstNumericButton < 0)
                    {
                        FirstNumericButton = 0;
                    }
                }            

                // Raised after FirstNumericButton is updated, so the handler and the following
                // render see the new window.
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

        #region Render
        /// <summary>
        /// 自定义复写控件画图函数
        /// </summary>
        /// <param name="writer"></param>
        public override void RenderControl(HtmlTextWriter writer)
        {
            //去掉GridView 底部数据栏的显示
            if (BottomPagerRow != null)
            {
                // Empties the built-in bottom pager row so its page links are not shown next to
                // the custom bar.
                BottomPagerRow.Cells.Clear();
            }
            base.RenderControl(writer);
        }

        /// <summary>
        /// 控制绘制分页栏
        /// </summary>
        /// <param name="writer"></param>
        private void CreatePager(HtmlTextWriter writer)
        {
            // Writes nothing when there are no pages.
            if (PageViewCount == 0)
                return;
            if (AllowPagerable)
            {
                // Handles only the case where the index is exactly one past the end: with 3 pages
                // an index of 3 becomes 2.
                if(PageViewIndex == PageViewCount && PageViewIndex != 0)
                {
                    PageViewIndex -= 1;
                }
                // ContentPosition is joined into the container template here, so its {0}{1}{2}
                // become the slots that the string.Format below fills with the three sections.
                string container = string.Format("<div {0}>", "class=\"" + PagerCssClass + "\"");
                container += string.Format("<table width=\"{0}\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\"><tr>",
                    Width.ToString());
                container = container + ContentPosition + "</tr></table></div>";

                string temploate = "<td {0}>{1}</td>";
                string pageRow= string.Empty;
                string PageNav = string.Empty;
                string jump = string.Empty;
                // The info cell joins the page text and the row text with "/", padded with
                // non-breaking spaces.
                pageRow = string.Format(temploate, PageInfoTDAttr, "&nbsp;&nbsp;" +
                    RenderPageNow() + "/" + RenderPageRow() + "&nbsp;&nbsp;");
                // Nav is the first/back cell, then an optional numeric cell, then the next/last
                // cell, all sharing PageButtonTDAttr.
                PageNav = string.Format(temploate, PageButtonTDAttr, "&nbsp;&nbsp;" + RenderFirst() +
                    "&nbsp;&nbsp;" + RenderBack() + "&nbsp;&nbsp;");

                if (ShowNumericButton)
                {
                    PageNav += string.Format(temploate, PageButtonTDAttr, RenderNumericButton());
                }

                PageNav += string.Format(temploate, PageButtonTDAttr, "&nbsp;&nbsp;" + RenderNext() +
                    "&nbsp;&nbsp;" + RenderLast() + "&nbsp;&nbsp;"); 

                if (ShowJumpButton)
                {
                    string  classname = "class=\""+PageJumpCssClass+"\"";
                    // The input is named with UniqueID so its value comes back to LoadPostData.
                    // When both header and footer bars are drawn, two inputs share this name and
                    // the id "jumptext".
                    string txt = "<input type=\"text\" name=\"" + this.UniqueID + "\" id=\"jumptext\" align=\"absmiddle\" onkeydown=\"return CheckNum(event)\" />";
                    string btn = "<input type=\"button\" name=\"jumpbutton\" id=\"jumpbutton\" {0} {1}/>";
                    if (JumpButtonType == BUTTON_TYPE.Text)
                    {
                        // GetPostBackClientHyperlink returns a javascript: postback URL with the
                        // argument "jump$", which is placed in onclick.
                        btn = string.Format(btn, "value=\"GO\""
                                ,"onclick=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "jump$") + "\"");
                    }
                    else
                    {
                        // In image mode the button is styled with the resolved image as its
                        // background and has no visible text.
                        btn = string.Format(btn, "style=\"background-image: url(" + ConverImageUrl(JumpButtonImage) + ")\""
                            ,"onclick=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "jump$") + "\"");
                    }           
                   string s =  txt + "&nbsp" + btn;
                    jump = string.Format(temploate, classname,s);
                }
                // Fills the container slots with the info, nav and jump markup; any slot missing
                // from ContentPosition is left out.
                writer.Write(string.Format(container, pageRow, PageNav, jump));
            }
        }

        /// <summary>
        /// Color.Name gives a known name such as "Red", or eight hex ARGB digits for other colors.
        /// When the alpha byte is FF that byte is dropped and "#" is added, so "ff123456" becomes
        /// "#123456"; other names are returned as they are.
        /// </summary>
        private string ColorFormat(Color color)
        {
            string s = color.Name;

            if (s.ToUpper().StartsWith("FF"))
            {
                s = "#" + s.Remove(0, 2);
            }
            return s;
        }

        /// <summary>
        /// 绘制控件
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The pager is drawn only when rows exceed the page size; with 10 rows and 10 per page
            // only the grid is drawn. The header bar goes before the grid markup and the footer
            // bar after it.
            if(AllowPagerable && PageViewSize < PageRowCount)
            {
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

        /// <summary>
        /// 载入控件前加载样式报和脚本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // Adds a link to the embedded resource PagerComponent.defaultpager.css into
            // Page.Header, so the page needs a server-side head. The CheckNum script is added only
            // when the block is not yet registered.
            RegisterCssFile(Page.ClientScript.GetWebResourceUrl(this.GetType(), "PagerComponent.defaultpager.css"));
            if (!Page.ClientScript.IsClientScriptBlockRegistered("CheckNum"))
            {
                string jscript = BuildScript();
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CheckNum", jscript, true);
            }     
        }

        protected override void OnPreRender(EventArgs e)
        {

            base.OnPreRender(e);
            // PreRenderComplete fires after every control's PreRender, so the CSS link and script
            // are added once the page has finished its pre-render work.
            Page.PreRenderComplete += new EventHandler(Page_PreRenderComplete);
 

        }

        /// <summary>
        /// 注册CSS文件
        /// </summary>
        /// <param name="path"></param>
        private void RegisterCssFile(string path)
        {
            // Builds a stylesheet link element and appends it to the server-side page header.
            HtmlLink linkObj = new HtmlLink();

            linkObj.Attributes["type"] = "text/css";

            linkObj.Attributes["rel"] = "stylesheet";

            linkObj.Attributes["href"] = path;

            Page.Header.Controls.Add(linkObj);
        }
        #endregion

        #region Render Row Style
        /// <summary>
        /// Color.Empty leaves the hover highlight switched off.
        /// </summary>
        private Color _MouseOverRowColor = Color.Empty;

        
        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            // Only data rows get the highlight. onmouseover saves the current background in a
            // script variable e and onmouseout restores it. The base method runs after the
            // attributes are added, so RowDataBound handlers see them.
            if (e.Row.RowType == DataControlRowType.DataRow && MouseOverRowColor != System.Drawing.Color.Empty)
            {
                e.Row.Attributes.Add("onmouseover",
                    "e=this.style.backgroundColor; this.style.backgroundColor='" + ColorFormat(MouseOverRowColor) + "'");
                e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=e");
            }
            base.OnRowDataBound(e);
        }


        [DefaultValue(typeof(Color), "")]
        [Category("行样式")]
        [Description("鼠标移到行时整行的颜色")]
       public Color MouseOverRowColor
        {
            get { return _MouseOverRowColor; }
            set { _MouseOverRowColor = value; }
        }
       #endregion


       #region PreDefinedStyle
       /// <summary>
       /// 预定义分页控件样式
       /// </summary>
       [Category("预设分页栏样式")]
       [Description("分页栏样式组合类型(官网1，行业网。)")]
       public CSS_TYPE CSSType
       {
           // Write-only preset that sets a group of properties at once. It overwrites values
           // assigned before it, and values assigned after it overwrite the preset.
           set
           {
               switch (value)
               {
                   case CSS_TYPE.ThemeOne:
                       {
                           ShowJumpButton = true;
                           JumpButtonType = BUTTON_TYPE.Image;
                           PageInfoTDAttr = "align=\"left\"";
                           JumpButtonImage = "~/template/images/systemAdmin/btn_jumppage.jpg";
                           NumericButtonFormat = "[{0}]";
                           ShowNumericButton = true;
                       }
                       break;
                   case CSS_TYPE.ThemeTwo:
                       {
                           PagerCssClass = "margin5 pagenav bg_cEBF5FA padding_t10";
                           PageInfoTDAttr = "class=\"blue\" align=\"right\"";
                           // Puts the nav cells first, then a spacer cell, then the info cell and
                           // the jump cell.
                           ContentPosition = "{1}<td>&nbsp;&nbsp;</td>{0}{2}";
                           PageNowCssClass = "select";
                           NumericButtonFormat = "{0}.";
                           PageNowFormat = "共{1}页";
                           PageRowFormat = "共{1}条";
                           ShowNumericButton = true;
                       }
                       break;
                   case CSS_TYPE.ThemeThree:
                       {
                           PagerCssClass = "fanye";
                           // Shows only the nav cells, with no info or jump section.
                           ContentPosition = "{1}";
                           PageNowCssClass = "thispage bold white";
                           NumericButtonFormat = "{0}";
                           ShowNumericButton = true;
                       }
                       break;
               }
           }
       }
       #endregion

       #region PagingCutPagesMode
       /// <summary>
       /// Only ADONET makes the DataSource setter page the data in memory. Any other value passes
       /// the data through unchanged, so the bound data should already be the current page and
       /// PageRowCount must be set by the caller.
       /// </summary>
       private PAGING_TYPE _PagingType = PAGING_TYPE.StorageProcess;
       /// <summary>
       /// 获取或设置分页方式
       /// </summary>
       [DefaultValue(PAGING_TYPE.StorageProcess)]
       [Category("自定分页方式")]
       [Description("分页方式 (ADONET数据集,StorageProcess存储过程)")]
       public PAGING_TYPE PagingType
       {
           get { return _PagingType; }
           set { _PagingType = value; }
       }
       #endregion

       /// <summary>
       /// 设置数据源
       /// </summary>
       public override object DataSource
       {
           set
           {
               //切割数据集,分页方式
               try
               {
                   // Wraps a DataTable, through its DefaultView, a DataView or any IList in a
                   // PagedDataSource for the current page, and records the full count in
                   // PageRowCount. A value of another type fails the IList cast and is rethrown
                   // after the data source is cleared.
                   if (PagingType == PAGING_TYPE.ADONET)
                   {
                       PagedDataSource pds = new PagedDataSource();
                       pds.AllowPaging = true;
                       if (value is DataTable)
                       {
                           DataTable table = (DataTable)value;
                           pds.DataSource = table.DefaultView;
                           SetPagedDataSource(ref pds);
                           PageRowCount = table.Rows.Count;
                       }
                       else if (value is DataView)
                       {
                           DataView view = (DataView)value;
                           pds.DataSource = view;
                           SetPagedDataSource(ref pds);
                           PageRowCount = view.Count;
                       }
                       else
                       {
                           IList col = (IList)value;
                           pds.DataSource = col;
                           SetPagedDataSource(ref pds);
                           PageRowCount = col.Count;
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
                   // A null value in ADONET mode fails on col.Count and ends here; because value
                   // is null the exception is not rethrown, so null just clears the data source.
                   base.DataSource = null;
                   if (value != null)
                       throw;
               }
           }
       }


       /// <summary>
       /// 对数据集溢出组理
       /// </summary>
       /// <param name="pds"></param>
       private void SetPagedDataSource(ref PagedDataSource pds)
       {
 
           // Uses PageViewSize as the page size and reads pds.PageCount from the wrapped data,
           // before PageRowCount is updated. With 3 pages and a stored index of 5, GoLast moves
           // the index to 2 and the other setting moves it to 0.
           pds.PageSize = PageViewSize;
           if (pds.PageCount < ( PageViewIndex + 1))
           {
               if(IndexOverFlow == IndexOverFlow_TYPE.GoLast)
               PageViewIndex = pds.PageCount - 1;
               else
                   PageViewIndex = 0;
           }

           // Chooses which slice of rows the grid enumerates when it binds.
           pds.CurrentPageIndex = PageViewIndex;

       }


    }
}

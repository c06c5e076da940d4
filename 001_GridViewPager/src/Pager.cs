/*
 * Declares four int-backed option enums for paging, and every type and member carries a
 * Description attribute as its label.
 */
using System.ComponentModel;  //Description
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;

namespace PagerComponent
{
	#region BUTTON_TYPE 按鈕種類
	[Description("按鈕種類")]
	public enum BUTTON_TYPE:int
	{		
		[Description("文字方式")]
		Text = 0,
		[Description("圖片方式")]
		Image = 1
	}
	#endregion
	#region CSS_TYPE 分頁外觀
	[Description("分頁外觀")]
	public enum CSS_TYPE:int
	{		
		[Description("第一種佈景主題")]
		ThemeOne = 0,
		[Description("第二種佈景主題")]
		ThemeTwo = 1,
		[Description("第三種佈景主題")]
		ThemeThree = 2
	}
	#endregion	
	#region IndexOverFlow_TYPE 當要求的頁面索引值超過範圍時
	/// <summary>
	/// Chooses what happens when a requested page index is out of range: ReSet starts again from
	/// record zero, and GoLast shows the last page.
	/// </summary>
	[Description("當要求的頁面索引值超過範圍時")]
	public enum IndexOverFlow_TYPE:int
	{		
		[Description("重新從第0筆開販")]
		ReSet = 0,
		[Description("則直接顯示最後一頁")]
		GoLast = 1		
	}
	#endregion
	#region PAGING_TYPE 分頁方式
	[Description("分頁方式")]
	public enum PAGING_TYPE:int
	{		
		[Description("利用預存程序")]
		StorageProcess = 0,
		[Description("使用C#語法")]
		ADONET = 1,
	}	
	#endregion
}

/*
 * Shared string constants: field names used as Hashtable keys in requests and replies, function
 * codes mapped to URL paths, application names, request method tags and a success code. The fields
 * are public, static and writable, so they are read where they are used. UrlFactory copies
 * UMPAYSTIE_URLS only once, in its static constructor, so later changes to that string do not
 * reach the URLs.
 */
using System;

namespace com.brireto.api.common
{
    /// <summary>
    /// 常量类
    /// </summary>
    public class Const
    {
        /// <summary>
        /// Every member is static, so instances carry no state.
        /// </summary>
        public Const()
        {

        }
        #region 配置文件中对应项

       
        /// <summary>
        /// Equal to the payservice entry's path. UMPAYSTIE_URLS below is parsed by
        /// StringUtil.getCompartKeyAndVal: entries are split on ';' and each on '=' into a funcode
        /// and a path, and the empty piece after the trailing ';' is dropped.
        /// </summary>
        public static String UMPAYSTIE_UNION = "/pay/payservice.do";


        /// <summary>
        /// umpaysite的配置项
        /// </summary>
        public static String UMPAYSTIE_URLS = "webReqPay=/ms/reqPayWeb.ms;" +
            "directReqPay=/ms/directOrder.ms;" +
            "reqWY=/ms/directWebBank.ms;" +
            "queryUserTrans=/ms/queryOrderInfo.ms;" +
            "refund=/ms/transRefund.ms;" +
            "revoke=/ms/transCancel.ms;" +
            "settle=/ms/downLoadSettle.ms;" +
            "trans=/ms/downLoadBill.ms;" +
            "microPayReqPay=/micorpayReq.do;" +
              "microPayRevoke=/micorpayMerCancel.do;" +
            "payservice=/pay/payservice.do;";


        #endregion

        /**
         * 参数字段声明
         */
        public static  String SIGN_TYPE = "sign_type";
        public static  String SERVICE = "service";
        /// <summary>
        /// MERID and MER_ID are distinct keys; a Hashtable lookup by one does not find a value
        /// stored under the other.
        /// </summary>
        public static  String MERID = "merId";
        public static  String MER_ID = "mer_id";
        public static  String GOODSID = "goodsId";
        public static  String GOODSINF = "goodsInf";
        public static  String MOBILEID = "mobileId";
        public static  String ORDERID = "orderId";
        public static  String MERDATE = "merDate";
        public static  String PAYDATE = "payDate";
        public static  String SETTLEDATE = "settleDate";
        public static  String AMOUNT = "amount";
        public static  String AMTTYPE = "amtType";
        public static  String BANKTYPE = "bankType";
        public static  String GATEID = "gateId";
        public static  String REFUNDNO = "refundNo";
        public static  String PAYAMOUNT = "payAmount";
        public static  String RETURL = "retUrl";
        public static  String NOTIFYURL = "notifyUrl";
        public static  String MERPRIV = "merPriv";
        public static  String EXPAND = "expand";
        public static  String VERSION = "version";
        /// <summary>
        /// Key under which the signature sits in request tables, parsed replies and notifications;
        /// Mer2PlatUtils also appends it as &amp;sign= in GET URLs.
        /// </summary>
        public static  String SIGN = "sign";
        /// <summary>
        /// Key of the plain string in the tables returned by PlainUtil.makePlain and getResPlain.
        /// </summary>
        public static  String PLAIN = "plain";
        public static  String RETCODE = "retCode";
        public static  String RETMSG = "retMsg";


        public static  String TRANSTYPE = "transType";

        /// <summary>
        /// appname="payservice";
        /// </summary>
        public static String PAYSERVICE = "payservice";

        /// <summary>
        /// funcode="webReqPay" 
        /// </summary>
        public static String WEBREQPAY = "webReqPay";//网银支付
        /// <summary>
        /// funcode="directReqPay" 
        /// </summary>
        public static String DIRECTREQPAY = "directReqPay";
        
        /// <summary>
        /// funcode="reqWY" 
        /// </summary>
        public static String  REQWY  = "reqWY";//网银自动路由

        /// <summary>
        /// funcode="queryUserTrans"
        /// </summary>
        public static  String QUERYUSERTRANS = "queryUserTrans";//交易查询
        /// <summary>
        /// funcode="refund"
        /// </summary>
        public static  String REFUND = "refund";//退款
        /// <summary>
        /// funcode="revoke"
        /// </summary>
        public static  String REVOKE = "revoke";//撤销
        /// <summary>
        /// funcode="settle"
        /// </summary>
        public static  String SETTLE = "settle";//结算岔单文件
        /// <summary>
        /// funcode="trans"
        /// </summary>
        public static  String TRANS = "trans";//对账文件
        /// <summary>
        /// funcode="microPayReqPay"
        /// </summary>
        public static  String MICROPAYREQPAY = "microPayReqPay";//主扫支付
        /// <summary>
        /// funcode="microPayRevoke"
        /// </summary>
        public static  String MICROPAYREVOKE = "microPayRevoke" ;//主扫撤销
        
        /// <summary>
        /// funcode="billFileHf" 获取账单文件
        /// </summary>
        public static  String BILLFILE_HF = "billFileHf";

        /// <summary>
        /// /coopsptMer/{appname}/billFileHf
        /// </summary>
        public static  String PLAT_APP_NAME_PAY = "spay";
        /// <summary>
        /// /coopsptMer/{appname}/microPayRevoke
        /// </summary>
        public static  String PLAT_APP_NAME_MICROPAY = "micropay";


        #region "方式"

        /// <summary>
        /// Mer2PlatUtils compares its method argument with these using case-sensitive Equals, so
        /// "GET" matches neither and ends in ReqDataException.
        /// </summary>
        public static  String METHOD_GET = "get";
        public static  String METHOD_POST = "post";

        #endregion


        #region"配置key"


        /// <summary>
        /// Kept as the string "0000"; parsing it as a number would turn it into 0.
        /// </summary>
        public static String SUCCESS = "0000";
        #endregion
    }
}

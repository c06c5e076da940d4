/*
 * ServiceMapUtil fills a static map of field names, each flagged true, once in its static
 * constructor. PlatAppNameUtil resolves the pay product name from configuration and falls back to
 * a constant.
 */
using System;
using com.brireto.api.exception;
using com.brireto.api.extend;
using com.brireto.api.log;
namespace com.brireto.api.util
{
    class ServiceMapUtil
    {
        private static HashMap encryptId;

        static ServiceMapUtil()
        {
            encryptId = new HashMap();
            init();
        }

        /// <summary>
        /// Public and re-runnable; calling it again only puts the same keys again.
        /// </summary>
        public static void init()
        {
            encryptId.put("card_id", true);
            encryptId.put("cvv2", true);
            encryptId.put("valid_date", true);
            encryptId.put("card_holder", true);
            encryptId.put("identity_code", true);
            encryptId.put("pass_wd", true);
            encryptId.put("recv_account", true);
            encryptId.put("recv_user_name", true);
            encryptId.put("identity_holder", true);
            encryptId.put("mer_cust_name", true);
            encryptId.put("account_name", true);
        }

        public static HashMap getEncryptId()
        {
            // Returns the shared map itself, so a caller's changes are seen by every other caller.
            return encryptId;
        }
    }

    public class PlatAppNameUtil
    {
        private static ILogger log_ = LogManager.getLogger();
        private static string pay_appname_configname = "plat.pay.product.name";

        public static string getPayAppName()
        {
            string appName = SysConfig.getConfig(pay_appname_configname);
            // A null or empty configuration value falls back to the default in Const.
            if (appName == null || "".Equals(appName))
            {
                appName = com.brireto.api.common.Const.PLAT_APP_NAME_PAY;
            }
            return appName;
        }
    }
}

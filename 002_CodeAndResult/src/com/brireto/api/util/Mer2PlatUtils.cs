/*
 * Builds signed requests to the platform; makeReqData and getReqData follow the same path. Each
 * clones the caller's Hashtable and RSA-encrypts the fields named in the plat.pay.encrypt.keys
 * setting. It gets the plain string and signature from PlainUtil.makePlain and resolves the URL
 * through UrlFactory with funcode payservice. For GET the signature is URL-encoded and appended
 * after the plain string as a query; for POST it is added to the fields carried by ReqData.
 * makeReqData also trims the values it encrypts and the plain string, and brackets its log output
 * with START and END lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.log;
using com.brireto.api.extend;
using com.brireto.api.factory;

namespace com.brireto.api.util
{
    /// <summary>
    /// 平台操作工具集
    /// </summary>

    public class Mer2PlatUtils
    {
        private static ILogger log_ = LogManager.getLogger();

        /// <summary>
        /// 组织请求平台的请求数据
        /// </summary>
        /// <param name="appname">业务名</param>
        /// <param name="obj">数据集合,类型为Hashtable[Key值为对应字段名,Value值为其值]</param>
        /// <param name="method">请求数据的方式,值为Const.METHOD_GET/POST</param>
        /// <returns>返回组织好的请求数据</returns>
        ///
        public static ReqData makeReqData(String appname, Object obj, String method)
        {
            log_.info("--------------------START-------------------------------");

            // A null method passes this check, since only the empty string is caught here, and
            // later fails as an unknown method with ReqDataException.
            if (obj == null || "".Equals(method))
            {
                log_.info("后台直连请求参数错误,obj或method为空");
                throw new ApplicationException("请求参数异常,obj或method为空!");
            }
            // Throws for anything that is not a Hashtable.
            Hashtable data = DataUtil.getData(obj);
            //采用clone方式获得的Hashtable,在操作克隆出来的数据集时,不影响原始数据
            Hashtable reqData = (Hashtable)data.Clone();

            //加密_Start
            StringBuilder sbLog = new StringBuilder();
            // Keys are copied to an array first because entries are replaced inside the loop, and
            // changing a Hashtable while enumerating its Keys throws InvalidOperationException.
            Object[] objArray = new Object[reqData.Keys.Count];
            reqData.Keys.CopyTo(objArray, 0);
            String kit = null;
            String encryptStr = "";
            Object obVal = null;
           foreach (Object item in objArray)
           {
                kit = item.ToString();
                obVal = reqData[kit];
                //加密处理Start
                String dk = SysConfig.getConfig("plat.pay.encrypt.keys");
                log_.info("需要进行加密的字段为：" + dk);
                // Matching is substring containment on the raw setting, so with
                // plat.pay.encrypt.keys=cardId,mobileId a field named card or Id is encrypted too.
                // null and empty values are never encrypted.
                if (dk!=null&&!"".Equals(dk)&&obVal!=null&&!"".Equals(obVal)&&dk.Contains(kit))
                {
                    sbLog.Append("商户请求数据:").Append(kit).Append(",加密后为：");
                    // The value is trimmed before encryption in this method only; getReqData
                    // encrypts the value as it is.
                    encryptStr = SignUtil.RSAEncrypt(obVal.ToString().Trim());
                    sbLog.Append(kit).Append("=").Append(encryptStr);
                    reqData.Remove(kit);
                    reqData.Add(kit, encryptStr);
                    log_.info(sbLog.ToString());
                    sbLog.Remove(0, sbLog.Length);
                }
                //加密处理End
            }
            //加密_End

            //生成请求对象,以便于返回数据可以dump出来
            ReqData rd = new ReqData();

            // 获取商户请求平台的URL
            String url = getUrl(appname, Const.PAYSERVICE);

            // 组装明文及签名串

            // 明文
            Hashtable makeResult = PlainUtil.makePlain(reqData);
            // p is trimmed here; getReqData keeps makePlain's text untouched.
            String p = makeResult[Const.PLAIN].ToString().Trim();
            //签名
            String sn = makeResult[Const.SIGN].ToString();
            

            if (Const.METHOD_GET.Equals(method))
            {
                // HttpUtility.UrlEncode without an encoding uses UTF-8, so the result matches
                // getReqData's explicit Encoding.UTF8.
                log_.info("请求提交方式为："+method);                
                //签名编码
                sn = HttpUtility.UrlEncode(sn);
                //明文+签名
                String reqParams = p + "&sign=" + sn;
                // Only the signature is URL-encoded; the plain part enters the query exactly as
                // makePlain produced it.
                log_.debug("param=" + reqParams);
                //设置请求URL
                rd.Url = url + "?" + reqParams;
                log_.info("请求数据应访问的完整url为："+rd.Url);
                //设定明文
                rd.Plain=p;
                //设置签名
                rd.Sign=sn;

                log_.info(rd.ToString());
                log_.info("--------------------END-------------------------------");
                return rd;
            }
            else if (Const.METHOD_POST.Equals(method))
            {
                log_.info("请求提交方式为："+method);
                rd.Url = url;
                // Hashtable.Add throws ArgumentException if the caller's table already held a sign
                // key.
                reqData.Add(Const.SIGN, sn);
                // Unlike the GET branch, Sign holds the raw signature here, not the URL-encoded
                // one.
                rd.Sign = sn;
                rd.Plain = p;

                //构造请求的数据
                HashMap fd = new HashMap();
                // POST callers read the fields, sign included, back through rd.Field.
                fd.putAll(reqData);
                rd.PutAll(fd);
                
                log_.info(rd.ToString());
                log_.info("--------------------END-------------------------------");
                return rd;
            }
            else
            {
                throw new ReqDataException("未能获得数据请求的方式:" + method);
            }

            

            
        }

       
        /// <summary>
        /// 返回组织好的请求数据
        /// </summary>
        /// <param name="appname">业务名</param>
        /// <param name="obj">数据集合,类型为Hashtable[Key值为对应字段名,Value值为其值]</param>
        /// <param name="method">请求数据的方式,值为Const.METHOD_GET/POST</param>
        /// <returns></returns>
        public static ReqData getReqData(String appname, Object obj, String method)
        {
            if (obj == null || "".Equals(method))
            {
                log_.info("后台直连请求参数错误,obj或method为空");
                throw new ApplicationException("请求参数异常,obj或method为空!");
            }

            //克隆一份再加密、加签名,不改动调用方的数据
            Hashtable data = (Hashtable)DataUtil.getData(obj).Clone();

            //加密_Start
            StringBuilder sbLog = new StringBuilder();
            Object[] objArray = new Object[data.Keys.Count];
            data.Keys.CopyTo(objArray, 0);
            String kit = null;
            String encryptStr = "";
            Object obVal = null;
            foreach (Object item in objArray)
            {
                kit = item.ToString();
                obVal = data[kit];
                //加密处理Start
                String dk = SysConfig.getConfig("plat.pay.encrypt.keys");
                if (dk!=null&&!"".Equals(dk)&&obVal!=null&&!"".Equals(obVal)&&dk.Contains(kit))
                {
                    sbLog.Append("商户请求数据:").Append(kit).Append(",加密后为：");
                    encryptStr = SignUtil.RSAEncrypt(obVal.ToString());
                    sbLog.Append(kit).Append("=").Append(encryptStr);
                    data.Remove(kit);
                    data.Add(kit, encryptStr);
                    log_.info(sbLog.ToString());
                    sbLog.Remove(0, sbLog.Length);
                }
                //加密处理End
            }
            //加密_End

            //生成请求对象,以便于返回数据可以dump出来
            ReqData rd = new ReqData();

            // 获取商户请求平台的URL
            String url = getUrl(appname, Const.PAYSERVICE);
            log_.debug("url=" + url);

            // 组装明文及签名串
            Hashtable makeResult = PlainUtil.makePlain(data);
            // 明文
            String p = makeResult[Const.PLAIN].ToString();
            //签名
            String sn = makeResult[Const.SIGN].ToString();

            // Same GET/POST split as makeReqData; the differences are the untrimmed value and
            // plain string and the absence of START/END log lines.
            if (Const.METHOD_GET.Equals(method))
            {
                //签名编码
                sn = HttpUtility.UrlEncode(sn, Encoding.UTF8);
                //明文+签名
                String reqParams = p + "&sign=" + sn;
                log_.debug("param=" + reqParams);
                //设置请求URL
                rd.Url = url + "?" + reqParams;
                log_.info("请求数据应访问的完整url为：" + rd.Url);
                rd.Plain = p;
                rd.Sign = sn;
                log_.info(rd.ToString());
                return rd;
            }
            else if (Const.METHOD_POST.Equals(method))
            {
                rd.Url = url;
                // As in makeReqData, a sign key already in the cloned table makes Add throw.
                data.Add(Const.SIGN, sn);
                rd.Sign = sn;
                rd.Plain = p;
                //构造请求的数据
                HashMap fd = new HashMap();
                fd.putAll(data);
                rd.PutAll(fd);
                log_.info(rd.ToString());             
                return rd;
            }
            else
            {
                throw new ReqDataException("未能获得数据请求的方式:" + method);
            }

        }

        /// <summary>
        /// 从配置文件中根据业务名和功能代码获取对应的访问URL
        /// </summary>
        /// <param name="appname">业务名</param>
        /// <param name="funcode">功能代码</param>
        /// <returns>相应的访问URL</returns>
        /// 

        private static String getUrl(String appname, String funcode)
        {

            // Throws ApplicationException when the funcode has no path in Const.UMPAYSTIE_URLS.
            return UrlFactory.getUrl(appname, funcode);
        }
    }
}

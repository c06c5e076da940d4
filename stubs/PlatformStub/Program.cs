// 替身(stand-in): 支付平台无法获得, 这个小程序在 127.0.0.1 上扮演它:
//   GET /                          200 (ApiInit.init 检查 plat.url 是否可连接)
//   GET /<appname>/pay/payservice.do  用商户证书验商户签名, 以平台私钥签名的
//                                  <META NAME="MobilePayPlatform" CONTENT="..."> 页面应答
// 用法: PlatformStub.exe [端口, 默认 18090] [密钥目录, 默认 stubs/keys]
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace PlatformStub
{
    public class Program
    {
        private static string keys;

        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "18090";
            keys = args.Length > 1 ? args[1] : Path.Combine("stubs", "keys");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("支付平台替身: http://127.0.0.1:" + port);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string text;
            if (path == "/")
            {
                text = "payment platform stand-in";
            }
            else if (path.EndsWith("/pay/payservice.do"))
            {
                string raw = context.Request.RawUrl;
                text = payservice(HttpUtility.ParseQueryString(raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : "", Encoding.UTF8));
            }
            else
            {
                context.Response.StatusCode = 404;
                return;
            }
            byte[] body = Encoding.UTF8.GetBytes(text);
            byte[] bom = Encoding.UTF8.GetPreamble();
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.OutputStream.Write(bom, 0, bom.Length);
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// 除 sign 与 sign_type 外的字段按名称排序, 以 key=value 用 &amp; 连接
        /// </summary>
        private static string plain(NameValueCollection fields)
        {
            string[] names = fields.AllKeys;
            Array.Sort(names);
            StringBuilder text = new StringBuilder();
            foreach (string name in names)
            {
                if (name == "sign" || name == "sign_type") continue;
                if (text.Length > 0) text.Append('&');
                text.Append(name).Append('=').Append(fields[name]);
            }
            return text.ToString();
        }

        private static string payservice(NameValueCollection request)
        {
            X509Certificate2 merchant = new X509Certificate2(Path.Combine(keys, "mer9996.crt"));
            bool signed;
            try
            {
                signed = ((RSACryptoServiceProvider)merchant.PublicKey.Key).VerifyData(
                    Encoding.Default.GetBytes(plain(request)), "SHA1", Convert.FromBase64String(request["sign"] ?? ""));
            }
            catch (FormatException)
            {
                signed = false;
            }
            NameValueCollection fields = new NameValueCollection(request);
            fields.Remove("sign");
            fields.Remove("sign_type");
            fields["retCode"] = signed ? "0000" : "1001";
            fields["retMsg"] = Convert.ToBase64String(Encoding.GetEncoding(936).GetBytes(signed ? "交易成功" : "商户签名验证失败"));
            string content = plain(fields);
            string sign = SignatureAPI.signature(content, Path.Combine(keys, "plat.key.der"));
            return "<html><head><META NAME=\"MobilePayPlatform\" CONTENT=\"" + content + "&sign=" + sign
                + "\"><title>payservice</title></head><body></body></html>";
        }
    }
}

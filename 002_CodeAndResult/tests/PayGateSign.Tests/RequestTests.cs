/*
 * Builds a sample order and asks Mer2Plat_v40 for a GET URL or POST fields. check verifies the
 * merchant signature over every other field, sorted, then confirms goodsInf came through intact
 * and decrypts card_id with the platform key. The caller's Hashtable must come back unchanged
 * after repeated calls, and a method other than GET or POST is refused with ReqDataException.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.paygate.v40;
using com.brireto.api.util;
using Xunit;

namespace PayGateSign.Tests
{
    /// <summary>
    /// 商户请求 (GET 与 POST), 以商户私钥签名, 加密字段以平台证书加密
    /// </summary>
    public class RequestTests
    {
        public RequestTests()
        {
            TestConfig.init();
        }

        private static Hashtable order()
        {
            Hashtable order = new Hashtable();
            order["mer_id"] = "9996";
            order["orderId"] = "1001";
            // The space and & in goodsInf check that URL encoding round-trips, and card_id is the
            // field that comes back encrypted.
            order["goodsInf"] = "测试 商品&1";
            order["card_id"] = "6222000011112222";
            return order;
        }

        /// <summary>
        /// 验商户签名, 返回解密后的 card_id
        /// </summary>
        private static string check(IDictionary fields)
        {
            // The signed text is every field except sign, as name=value pairs put in order by
            // TestConfig.sorted; the sign value is Base64 of the raw signature.
            string[] pairs = fields.Keys.Cast<string>().Where(name => name != "sign")
                .Select(name => name + "=" + fields[name]).ToArray();
            Assert.True(TestConfig.verify("mer9996.crt", TestConfig.sorted(pairs), Convert.FromBase64String((string)fields["sign"])));
            Assert.Equal("测试 商品&1", fields["goodsInf"]);
            return TestConfig.platDecrypt((string)fields["card_id"]);
        }

        private static Hashtable query(string url)
        {
            // The GET URL must be the configured plat.url followed by the pay service path and a
            // query string.
            Assert.StartsWith(SysConfig.getConfig("plat.url") + "/spay/pay/payservice.do?", url);
            // The query is decoded as UTF-8 so that the text in goodsInf compares equal.
            NameValueCollection fields = HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?') + 1), Encoding.UTF8);
            Hashtable table = new Hashtable();
            foreach (string name in fields) table[name] = fields[name];
            return table;
        }

        [Fact]
        public void getAndPostRequestsAreSignedByTheMerchantWithEncryptedFields()
        {
            Assert.Equal("6222000011112222", check(query(Mer2Plat_v40.makeReqDataByGet(order()).Url)));
            Assert.Equal("6222000011112222", check(query(Mer2Plat_v40.ReqDataByGet(order()).Url)));

            ReqData post = Mer2Plat_v40.makeReqDataByPost(order());
            Assert.Equal(SysConfig.getConfig("plat.url") + "/spay/pay/payservice.do", post.Url);
            Assert.Equal("6222000011112222", check(post.Field));
            Assert.Equal("6222000011112222", check(Mer2Plat_v40.ReqDataByPost(order()).Field));

            // 调用方的数据不被改动, 可再次使用
            Hashtable mine = order();
            Mer2Plat_v40.ReqDataByPost(mine);
            Mer2Plat_v40.ReqDataByGet(mine);
            Assert.Equal("6222000011112222", check(Mer2Plat_v40.ReqDataByPost(mine).Field));
            Assert.Equal("6222000011112222", mine["card_id"]);
            Assert.False(mine.ContainsKey("sign"));
        }

        [Fact]
        public void aMethodOtherThanGetOrPostIsRefused()
        {
            Assert.Throws<ReqDataException>(() => Mer2PlatUtils.makeReqData("spay", order(), "put"));
            Assert.Throws<ReqDataException>(() => Mer2PlatUtils.getReqData("spay", order(), "put"));
        }
    }
}

/*
 * Builds platform answers and notifications signed with the platform key through TestConfig, and
 * checks that the Plat2Mer_v40 methods return their fields only when the signature matches.
 * Tampering changes the amount after signing, so verification sees 101 where 100 was signed. An
 * answer can arrive as HTML, as a stream or as bare META content, and a tampered answer raises
 * RetDataException while a tampered notification raises ReqDataException. Further checks cover the
 * merchant's signed reply and the META parsing helpers of HttpMerParserUtil.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.extend;
using com.brireto.api.paygate.v40;
using com.brireto.api.util;
using Xunit;

namespace PayGateSign.Tests
{
    /// <summary>
    /// 平台的应答与通知 (以平台私钥签名) 的解析与验签, 以及商户对通知的应答
    /// </summary>
    public class PlatformDataTests
    {
        public PlatformDataTests()
        {
            TestConfig.init();
        }

        /// <summary>
        /// The message stays Base64-encoded inside the signed fields; the named-field META parser
        /// returns it decoded.
        /// </summary>
        private static readonly string RetMsg = Base64.encode("交易成功");

        private static string content(string amount)
        {
            string plain = TestConfig.sorted("mer_id=9996", "orderId=1001", "amount=100", "retCode=0000", "retMsg=" + RetMsg);
            // The signature always covers amount=100 from the sorted plain text; content("101")
            // swaps only the sent amount, so its signature no longer matches.
            return plain.Replace("amount=100", "amount=" + amount) + "&sign=" + TestConfig.platSign(plain);
        }

        private static string html(string content)
        {
            // The META tag named MobilePayPlatform carries the content, on a line of its own
            // between CRLF breaks.
            return "<html><head>\r\n<META NAME=\"MobilePayPlatform\" CONTENT=\"" + content + "\">\r\n<title>t</title></head></html>";
        }

        [Fact]
        public void aSignedAnswerIsReturnedVerifiedFromHtmlStreamOrMeta()
        {
            // The same signed answer is passed as an HTML string, as a stream of its UTF-8 bytes
            // and as bare META content.
            byte[] bytes = Encoding.UTF8.GetBytes(html(content("100")));
            Hashtable[] answers =
            {
                Plat2Mer_v40.getResData(html(content("100"))),
                Plat2Mer_v40.getResData(new MemoryStream(bytes)),
                Plat2Mer_v40.getResDataByMeta(content("100"))
            };
            foreach (Hashtable answer in answers)
            {
                Assert.Equal("0000", answer["retCode"]);
                Assert.Equal("100", answer["amount"]);
                Assert.Equal(RetMsg, answer["retMsg"]);
            }
        }

        [Fact]
        public void aTamperedAnswerIsRefused()
        {
            Assert.Throws<RetDataException>(() => Plat2Mer_v40.getResData(html(content("101"))));
            Assert.Throws<RetDataException>(() => Plat2Mer_v40.getResDataByMeta(content("101")));
        }

        private static Hashtable notification(string amount)
        {
            Hashtable data = new Hashtable();
            data["mer_id"] = "9996";
            data["orderId"] = "1001";
            data["amount"] = "100";
            // The signature covers the three data fields; amount is overwritten afterwards, so
            // notification("101") no longer matches it.
            data["sign"] = TestConfig.platSign(TestConfig.sorted("mer_id=9996", "orderId=1001", "amount=100"));
            data["amount"] = amount;
            return data;
        }

        [Fact]
        public void aPlatformNotificationIsVerifiedAndATamperedOneRefused()
        {
            Assert.Equal("1001", Plat2Mer_v40.getPlatNotifyData(notification("100"))["orderId"]);
            Assert.Throws<ReqDataException>(() => Plat2Mer_v40.getPlatNotifyData(notification("101")));
        }

        [Fact]
        public void theMerchantsReplyToANotificationIsSignedWithItsKey()
        {
            Hashtable reply = new Hashtable();
            reply["mer_id"] = "9996";
            reply["orderId"] = "1001";
            reply["retCode"] = "0000";
            // sign_type appears in the plain text of the reply, but the signature verifies over
            // the other three fields, so sign_type is not signed.
            reply["sign_type"] = "RSA";

            string text = Mer2Plat_v40.merNotifyResData(reply);
            string plain = text.Substring(0, text.IndexOf("&sign="));
            // Adding 6 skips the "&sign=" marker, leaving only the Base64 signature.
            string sign = text.Substring(text.IndexOf("&sign=") + 6);

            Assert.Equal(TestConfig.sorted("mer_id=9996", "orderId=1001", "retCode=0000", "sign_type=RSA"), plain);
            Assert.True(TestConfig.verify("mer9996.crt", TestConfig.sorted("mer_id=9996", "orderId=1001", "retCode=0000"), Convert.FromBase64String(sign)));
        }

        [Fact]
        public void metaContentIsParsedWithOrWithoutFieldNames()
        {
            // A pipe-separated META value whose field names are supplied separately, with the
            // signature in the last position.
            string meta = "0000|" + RetMsg + "|1001|c2lnbg==";
            LinkedHashMap named = HttpMerParserUtil.getDataByHtml(html(meta), "retCode,retMsg,orderId,sign");
            Hashtable pairs = HttpMerParserUtil.getDataByContent("retCode=0000&sign=YQ==&retMsg=");

            Assert.Equal("交易成功", named.get("retMsg"));
            Assert.Equal("1001", named.get("orderId"));
            // Two names for four values are refused with an ApplicationException.
            Assert.Throws<ApplicationException>(() => HttpMerParserUtil.getDataByContent(meta, "retCode,retMsg"));
            // name=value content keeps "==" inside a value and returns an empty value as "".
            Assert.Equal("YQ==", pairs["sign"]);
            Assert.Equal("", pairs["retMsg"]);
            Assert.Equal("0000", HttpMerParserUtil.getDataByHtml(html("retCode=0000&orderId=1001"))["retCode"]);
            // getPlain drops the last pipe segment, and getSign returns that segment.
            Assert.Equal("0000|" + RetMsg + "|1001", HttpMerParserUtil.getPlain(meta));
            Assert.Equal("c2lnbg==", HttpMerParserUtil.getSign(meta));
        }
    }
}

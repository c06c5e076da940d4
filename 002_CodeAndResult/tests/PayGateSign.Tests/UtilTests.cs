/*
 * xUnit tests for parsing Base64 extended fields and for RSA encryption between the platform keys
 * and merchant 9996's keys. xUnit builds a new instance for each test, so the constructor's call
 * to TestConfig.init runs before every test, and only the first call writes the config.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.extend;
using com.brireto.api.util;
using Xunit;

namespace PayGateSign.Tests
{
    /// <summary>
    /// 扩展字段, 加密与解密
    /// </summary>
    public class UtilTests
    {
        public UtilTests()
        {
            TestConfig.init();
        }

        [Fact]
        public void expandValuesAreBase64DecodedAndABadOneIsRefused()
        {
            // The input has the form name:Base64;name:Base64, and each value comes back decoded
            // under its name.
            HashMap values = StringUtil.getExpandValue("out:" + Base64.encode("附加 信息") + ";no:" + Base64.encode("7"));

            Assert.Equal("附加 信息", values.get("out"));
            Assert.Equal("7", values.get("no"));
            // "%%%" is not valid Base64, so parsing must fail with ParameterCheckException.
            Assert.Throws<ParameterCheckException>(() => StringUtil.getExpandValue("out:%%%"));
        }

        [Fact]
        public void encryptWithThePlatformCertificateAndDecryptWithTheMerchantKey()
        {
            // Encrypted with the platform certificate and decrypted with plat.key.der, the card
            // number must round-trip unchanged.
            Assert.Equal("6222000011112222", TestConfig.platDecrypt(SignUtil.RSAEncrypt("6222000011112222")));

            X509Certificate2 merchant = new X509Certificate2(Path.Combine(TestConfig.Keys, "mer9996.crt"));
            // false selects PKCS#1 v1.5 padding rather than OAEP, the padding SignUtil.decrypt is
            // expected to undo.
            byte[] secret = ((RSACryptoServiceProvider)merchant.PublicKey.Key).Encrypt(Encoding.Default.GetBytes("张三"), false);
            // SignUtil.decrypt finds merchant 9996's private key through the config that init set
            // up.
            Assert.Equal("张三", SignUtil.decrypt("9996", Convert.ToBase64String(secret)));

            // 私钥文件只可读取时 (此处另有读者只允许读取) 仍可解密
            using (new FileStream(SysConfig.getConfig("9996.mer.prikey.path"), FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal("张三", SignUtil.decrypt("9996", Convert.ToBase64String(secret)));
        }
    }
}

/*
 * SignUtil.sign's output is decoded twice, by Base64.decode and then Convert.FromBase64String,
 * into raw bytes that the merchant certificate verifies only for the exact signed text.
 */
using System;
using com.brireto.api.common;
using com.brireto.api.util;
using Xunit;

namespace PayGateSign.Tests
{
    public class SignatureTests
    {
        public SignatureTests()
        {
            TestConfig.init();
        }

        [Fact]
        public void signWithConfiguredKeyIsVerifiedByMerchantCertificate()
        {
            string sign = SignUtil.sign("mer_id=9996&orderId=1001&amount=100");
            byte[] raw = Convert.FromBase64String(Base64.decode(sign));

            Assert.True(TestConfig.verify("mer9996.crt", "mer_id=9996&orderId=1001&amount=100", raw));
            Assert.False(TestConfig.verify("mer9996.crt", "mer_id=9996&orderId=1001&amount=101", raw));
        }
    }
}

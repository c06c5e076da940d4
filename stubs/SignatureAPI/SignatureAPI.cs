// 替身(stand-in): 支付平台厂商的签名组件 SignatureAPI 无法获得, 此处只实现 SignUtil.sign(String) 调用的
// signature(plain, keyPath): 用 keyPath 文件中的私钥 (PKCS#1 DER) 对 plain 做 SHA1withRSA 签名, 返回 Base64 文本。
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

/// <summary>
/// 签名组件替身
/// </summary>
public class SignatureAPI
{
    /// <summary>
    /// 用私钥文件对明文做SHA1withRSA签名
    /// </summary>
    /// <param name="plain">明文</param>
    /// <param name="keyPath">私钥文件路径</param>
    /// <returns>Base64编码的签名</returns>
    public static String signature(String plain, String keyPath)
    {
        RsaPrivateCrtKeyParameters key = new RsaPrivateCrtKeyParameters(
            RsaPrivateKeyStructure.GetInstance(File.ReadAllBytes(keyPath)));
        ISigner signer = SignerUtilities.GetSigner("SHA1withRSA");
        signer.Init(true, key);
        byte[] data = Encoding.Default.GetBytes(plain);
        signer.BlockUpdate(data, 0, data.Length);
        return Convert.ToBase64String(signer.GenerateSignature());
    }
}

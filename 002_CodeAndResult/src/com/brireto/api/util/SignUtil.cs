/*
 * Signs text with a merchant's RSA private key, decrypts with it, and encrypts and verifies with
 * the platform certificate's public key. Private key paths come from configuration under the
 * merchant id plus pkSuffix; the certificate path comes from platCertPath. Keys are read by
 * hand-written DER parsers: DecodeDERKey uses DecodeRSAPrivateKey and GetIntegerSize to rebuild
 * the private key, and pathToXMLKey extracts modulus and exponent from the certificate. Each is
 * exported as XML and loaded into RSACryptoServiceProvider on every call. Signatures are PKCS#1
 * v1.5 over a SHA-1 digest of the text's Encoding.Default bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.brireto.api.log;
namespace com.brireto.api.util
{
    /// <summary>
	/// 类名称：SignUtil
	/// 类描述：
	/// 功能：数字签名工具，负责对个平台报文验签与加签
    /// </summary>
	public partial class SignUtil
    {
        private static ILogger log_ = LogManager.getLogger();
        /// <summary>
        /// Merchant id "M1" reads its private key path from setting "M1.mer.prikey.path".
        /// </summary>
        private static string pkSuffix = ".mer.prikey.path";
        /// <summary>
        /// Setting that holds the platform certificate path used by RSAEncrypt and verify.
        /// </summary>
        private static string platCertPath = "plat.cert.path";
        public SignUtil()
        {

        }

        /// <summary>
        /// 报文加密
        /// </summary>
        /// <param name="s">待加密报文</param>
        /// <returns>平台证书公钥加密后BASE64编码的报文</returns>
        public static string RSAEncrypt(string s)
        {
            string xmlPublicKey;
            string filePath = SysConfig.getConfig(platCertPath);
            FileInfo keyFile = new FileInfo(filePath);
            // Check the arguments.
            if (!keyFile.Exists)
                throw new ApplicationException("证书文件" + filePath + "不存在");
            if (String.IsNullOrEmpty(s))
                throw new ArgumentException("An empty string value cannot be encrypted.");

            // pathToXMLKey returns null for an unparseable certificate, and FromXmlString then
            // throws.
            xmlPublicKey = pathToXMLKey(filePath);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // Encrypt with false uses PKCS#1 v1.5 padding, which limits input to the key size in
            // bytes minus 11, e.g. 117 bytes for a 1024-bit key; longer text throws
            // CryptographicException.
            rsa.FromXmlString(xmlPublicKey);
            // Perform the encryption and store the results in a byte array.
            byte[] encryptedBytes = rsa.Encrypt(Encoding.Default.GetBytes(s), false);
            // Convert byte array to a string.
            string encrypedstring = Convert.ToBase64String(encryptedBytes);
            return encrypedstring;
        }

        /// <summary>
        /// 报文解密
        /// </summary>
        /// <param name="merId">商户编号</param>
        /// <param name="data">基于BASE64编码加密报文</param>
        /// <returns>商户证书的私钥解密后的报文</returns>
        public static string decrypt(string merId, string data)
        {
            try
            {
                string merKeyFile = "";
                // An empty id falls back to setting "9996" plus pkSuffix; a null id takes the else
                // branch and reads ".mer.prikey.path".
                if ("".Equals(merId))
                {
                    merKeyFile = SysConfig.getConfig("9996"+pkSuffix);
                }
                else
                {
                    merKeyFile = SysConfig.getConfig(merId + pkSuffix);
                }
                Console.WriteLine("keyPath=" + merKeyFile);
                FileInfo keyFile = new FileInfo(merKeyFile);
                if (!keyFile.Exists)
                {
                    throw new ApplicationException("私钥文件" + merKeyFile + "不存在");
                }
                log_.info("私钥文件路径为：" + merKeyFile);
                string xmlPrivateKey = DecodeDERKey(merKeyFile);
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                try
                {
                    rsa.FromXmlString(xmlPrivateKey);
                }
                catch (Exception)
                {
                    throw new ApplicationException("解析私钥文件" + merKeyFile + "发生异常");
                }
                // Expects Base64 of PKCS#1 v1.5 ciphertext; the bytes are decoded with
                // Encoding.Default, matching RSAEncrypt.
                byte[] bEncrypt = Convert.FromBase64String(data);
                byte[] dataToDecrypt = rsa.Decrypt(bEncrypt, false);
                return Encoding.Default.GetString(dataToDecrypt);
            }
            catch (Exception e)
            {
                // Any failure, from a missing key file to bad Base64 or a wrong key, is printed
                // and returned as an empty string instead of thrown.
                Console.WriteLine(e.Message);
                return "";
            }
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="DataToDecrypt">解密数据</param>
        /// <param name="RSAKeyInfo">私钥</param>
        /// <param name="DoOAEPPadding">是否使用OAEP填充</param>
        /// <returns>解密结果</returns>
        private static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            // A CryptographicException, such as a wrong key or padding, is printed and gives null.
            try
            {
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                RSA.ImportParameters(RSAKeyInfo);

                return RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);

                return null;
            }
        }

        /// <summary>
        /// 使用商户证书对报文进行加密后BASE64编码
        /// </summary>
        /// <param name="unsign">未加签报文</param>
        /// <param name="merId">商户编号</param>
        /// <returns>证书加密BASE64编码报文</returns>
        public static string sign(string unsign, string merId)
        {
            string merKeyFile = "";
            if ("".Equals(merId))
            {
                merKeyFile= SysConfig.getConfig("9996" + pkSuffix);
            }
            else
            {
                merKeyFile = SysConfig.getConfig(merId + pkSuffix);
            }
            FileInfo keyFile = new FileInfo(merKeyFile);
            if (!keyFile.Exists)
            {
                throw new ApplicationException("私钥文件" + merKeyFile + "不存在");
            }
            log_.info("私钥文件路径为：" + merKeyFile);
            // DecodeDERKey yields null for undecodable bytes, which makes FromXmlString throw and
            // surface as the parse error below.
            string xmlPrivateKey = DecodeDERKey(merKeyFile);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            try
            {
                rsa.FromXmlString(xmlPrivateKey);
            }
            catch (Exception)
            {
                throw new ApplicationException("解析私钥文件" + merKeyFile + "发生异常");
            }
            RSAPKCS1SignatureFormatter FRSA = new RSAPKCS1SignatureFormatter(rsa);
            // The formatter wraps the digest in SHA-1's DigestInfo, so the hash passed to
            // CreateSignature must be SHA-1.
            FRSA.SetHashAlgorithm("SHA1");
            // Encoding.Default depends on the platform, the ANSI code page on .NET Framework, so
            // non-ASCII text must be encoded the same way wherever it is verified.
            byte[] rgbHash = Encoding.Default.GetBytes(unsign);
            SHA1Managed sha = new SHA1Managed();
            // val is the raw 20-byte digest that gets signed; its Base64 form is only printed.
            byte[] val = sha.ComputeHash(rgbHash);
            //转换明文SHA1摘要信息
            string chkVal = Convert.ToBase64String(val);
            // 在有些情况下，待签名的数据为了安全又会被先摘要一次，然后再签名。

            Console.WriteLine(chkVal);
            //执行签名
            byte[] rgbSignature = FRSA.CreateSignature(val);
            //此签名是原文的SHA1杂凑值的数字签名
            string sChkVal = Convert.ToBase64String(rgbSignature);
            return sChkVal;
        }

        /// <summary>
        /// 报文加密串验签
        /// </summary>
        /// <param name="unsign">验前明文</param>
        /// <param name="sign">待验证签名</param>
        /// <returns>验签结果，成功：true，失败：false</returns>
        public static bool verify(string unsign, string sign)
        {
            // Checks against the platform certificate, so it verifies text signed by the platform,
            // not by a merchant.
            string filePath = SysConfig.getConfig(platCertPath);
            FileInfo keyFile = new FileInfo(filePath);
            // Check the arguments.
            if (!keyFile.Exists)
                throw new ApplicationException("证书文件" + filePath + "不存在");
            string xmlPublicKey = pathToXMLKey(filePath);
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();//使用SHA1算法创建RSA签名
            rsa.FromXmlString(xmlPublicKey);
            RSAPKCS1SignatureDeformatter r = new RSAPKCS1SignatureDeformatter(rsa);
            r.SetHashAlgorithm("SHA1");

            // A sign that is not valid Base64 throws FormatException rather than returning false.
            byte[] signBytes = Convert.FromBase64String(sign);

            SHA1Managed sha = new SHA1Managed();
            // Hashes the same Encoding.Default bytes as sign, so plain text differing by one
            // character or code page fails.
            byte[] val = sha.ComputeHash(Encoding.Default.GetBytes(unsign));
            string chkVal = Convert.ToBase64String(val);

            // 在有些情况下，待签名的数据为了安全又会被先摘要一次，然后再签名。
            Console.WriteLine(chkVal);
            // 验证签名，val是原文的SHA1杂凑值，signBytes是签名
            bool verifyid = r.VerifySignature(val, signBytes);
            if (!verifyid)
            {
                log_.info("验签失败：plain=" + unsign + ",sign=" + sign);
            }
            return verifyid;
        }

        /// <summary>
        /// 解析pkcs#8商户私钥文件
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private static string DecodeDERKey(string filename)
        {
            string xmlPrivateKey = null;
            RSACryptoServiceProvider key = null;
            byte[] PrivateKey = GetFileBytes(filename);
            if (PrivateKey == null)
                xmlPrivateKey = "";
            key = DecodeRSAPrivateKey(PrivateKey);
            if (key != null)
            {
                xmlPrivateKey = key.ToXmlString(true);
            }
            return xmlPrivateKey;
        }

        /// <summary>
        /// 解析pkcs#8商户私钥格式
        /// </summary>
        /// <param name="privkey">私钥文件字节数组</param>
        /// <returns>RSA密钥</returns>
        private static RSACryptoServiceProvider DecodeRSAPrivateKey(byte[] privkey)
        {
            // Reads the DER layout of a PKCS#1 RSAPrivateKey: outer SEQUENCE, version INTEGER 0,
            // then modulus, public exponent, private exponent, both primes, both CRT exponents and
            // the coefficient in that order.
            byte[] MODULUS, E, D, P, Q, DP, DQ, IQ;

            // ---------  Set up stream to decode the asn.1 encoded RSA private key  ------
            MemoryStream mem = new MemoryStream(privkey);
            BinaryReader binr = new BinaryReader(mem, Encoding.ASCII);  //wrap Memory Stream with BinaryReader for easy reading
            byte bt = 0;
            ushort twobytes = 0;
            int elems = 0;
            try
            {
                twobytes = binr.ReadUInt16();
                // The outer length is skipped, not checked; a short-form length or another tag
                // returns null.
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                    binr.ReadByte();    //advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16();   //advance 2 bytes
                else
                    return null;

                twobytes = binr.ReadUInt16();
                // Bytes 02 01 read as 0x0102, an INTEGER of length 1, and the next 00 is the
                // version value.
                if (twobytes != 0x0102) //version number
                    return null;
                bt = binr.ReadByte();
                if (bt != 0x00)
                    return null;

                // Each field is a length from GetIntegerSize followed by that many bytes, so one
                // misread length shifts every later field.
                elems = GetIntegerSize(binr);
                MODULUS = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                E = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                D = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                P = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                Q = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                DP = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                DQ = binr.ReadBytes(elems);

                elems = GetIntegerSize(binr);
                IQ = binr.ReadBytes(elems);

                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

                RSAParameters RSAparams = new RSAParameters();
                RSAparams.Modulus = MODULUS;
                RSAparams.Exponent = E;
                RSAparams.D = D;
                RSAparams.P = P;
                RSAparams.Q = Q;
                RSAparams.DP = DP;
                RSAparams.DQ = DQ;
                RSAparams.InverseQ = IQ;
                RSA.ImportParameters(RSAparams);
                return RSA;
            }
            catch (Exception)
            {
                // Reading past the end or any other exception gives null; finally closes the
                // reader and its stream.
                return null;
            }
            finally { binr.Close(); }
        }

        /// <summary>
        /// 解析pkcs#8商户私钥私钥模式
        /// </summary>
        /// <param name="binr">私钥输出流</param>
        /// <returns>密钥字节</returns>
        private static int GetIntegerSize(BinaryReader binr)
        {
            byte bt = 0;
            byte lowbyte = 0x00;
            byte highbyte = 0x00;
            int count = 0;
            bt = binr.ReadByte();
            // A tag other than INTEGER returns 0 after consuming one byte, so the caller reads an
            // empty field.
            if (bt != 0x02)     //expect integer
                return 0;
            bt = binr.ReadByte();

            // Below 0x80 the byte is the length itself; 0x81 means one length byte follows, 0x82
            // two big-endian bytes. Example: 02 82 01 01 gives {01,01,00,00} for little-endian
            // BitConverter, i.e. 257.
            if (bt == 0x81)
                count = binr.ReadByte();// data size in next byte
            else
                if (bt == 0x82)
                {
                    highbyte = binr.ReadByte(); // data size in next 2 bytes
                    lowbyte = binr.ReadByte();
                    byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };
                    count = BitConverter.ToInt32(modint, 0);
                }
                else
                {
                    count = bt;     // we already have the data size
                }

            // DER prefixes 00 when a positive integer's top bit is set; stripping it turns 257
            // into 256 bytes, a 2048-bit modulus. With the ASCII reader, PeekChar is 0 only for a
            // real zero byte.
            while (binr.PeekChar() == 0x00)
            {   //remove high order zeros in data
                binr.ReadByte();
                count -= 1;
            }
            return count;
        }

        private static byte[] GetFileBytes(string filename)
        {
            // Reads the whole file with one Read call into a buffer of its exact length.
            if (!File.Exists(filename))
            {
                log_.info(filename + "证书文件不存在");
                return null;
            }
            Stream keyfile = new FileStream(filename, FileMode.Open, FileAccess.Read); ;
            int length = (int)keyfile.Length;
            byte[] clearBytes = new byte[length];
            keyfile.Seek(0, SeekOrigin.Begin);
            keyfile.Read(clearBytes, 0, length);
            keyfile.Close();
            return clearBytes;
        }

        /// <summary>
        /// 解析X509公钥文件，兼容裸秘钥证书，DER和PEM格式证书
        /// </summary>
        /// <param name="pubkeyPath">公钥路径</param>
        /// <returns>RSA公钥</returns>
        private static string pathToXMLKey(string pubkeyPath)
        {
            X509Certificate key509 = null;
            try//兼容公钥、DER格式的证书
            {
                // Only a CryptographicException falls through to the PEM attempt; other errors,
                // such as a missing file, propagate.
                key509 = X509Certificate.CreateFromCertFile(pubkeyPath);
            }
            catch (CryptographicException)//进入这里说明读入的是base64编码内容的X509（PEM）证书
            {
                //打开文件
                StreamReader certReader = File.OpenText(pubkeyPath);
                //读取全部文本
                string certStr = certReader.ReadToEnd();
                //关闭
                certReader.Close();
                //移除证书的开始和结束行
                StringBuilder certKeyStrBuilder = new StringBuilder(certStr);
                // Convert.FromBase64String skips the remaining line breaks and spaces, but any
                // other leftover text makes decoding fail and the method return null.
                certKeyStrBuilder.Replace("-----BEGIN CERTIFICATE-----", "");
                certKeyStrBuilder.Replace("-----END CERTIFICATE-----", "");
                //将证书内容解码为字节数组格式
                try
                {
                    byte[] rawCert = Convert.FromBase64String(certKeyStrBuilder.ToString());
                    key509 = new X509Certificate(rawCert);
                }
                catch (FormatException)
                {
                    Console.WriteLine("Not valid binary DER or Base64 X509 certificate format");
                    return null;
                }
                catch (CryptographicException)
                {
                    Console.WriteLine("Not valid binary DER or Base64 X509 certificate format");
                    return null;
                }
            }

            string xmlPublicKey = null;
            // GetPublicKey gives the DER RSAPublicKey, a SEQUENCE of the modulus INTEGER and the
            // exponent INTEGER, read in order below.
            byte[] encodedPublicKey = key509.GetPublicKey();
            MemoryStream mem = new MemoryStream(encodedPublicKey);
            BinaryReader binr = new BinaryReader(mem);  //wrap Memory Stream with BinaryReader for easy reading
            ushort twobytes = 0;
            try
            {
                twobytes = binr.ReadUInt16();
                if (twobytes == 0x8130) //data read as little endian order (actual data order for Sequence is 30 81)
                    binr.ReadByte();    //advance 1 byte
                else if (twobytes == 0x8230)
                    binr.ReadInt16();   //advance 2 bytes
                else
                    return null;

                twobytes = binr.ReadUInt16();
                byte lowbyte = 0x00;
                byte highbyte = 0x00;
                // Unlike GetIntegerSize, only long-form lengths are accepted, so a modulus under
                // 128 bytes returns null.
                if (twobytes == 0x8102)        //data read as little endian order (actual data order for Integer is 02 81)
                    lowbyte = binr.ReadByte();  // read next bytes which is bytes in modulus
                else if (twobytes == 0x8202)
                {
                    highbyte = binr.ReadByte(); //advance 2 bytes
                    lowbyte = binr.ReadByte();
                }
                else
                    return null;
                byte[] modint = { lowbyte, highbyte, 0x00, 0x00 };   //reverse byte order since asn.1 key uses big endian order
                int modsize = BitConverter.ToInt32(modint, 0);
                int firstbyte = binr.PeekChar();
                if (firstbyte == 0x00)
                {   //if first byte (highest order) of modulus is zero, don't include it
                    binr.ReadByte();    //skip this null byte
                    modsize -= 1;   //reduce modulus buffer size by 1
                }
                byte[] bytes_modulus = binr.ReadBytes(modsize);
                if (binr.ReadByte() != 0x02)               //expect an Integer for the exponent data
                    return null;
                // The exponent length is read as one short-form byte: the usual 02 03 01 00 01
                // gives 3 bytes, 65537.
                int expbytes = binr.ReadByte();		// should only need one byte for actual exponent data (for all useful values)
                byte[] exposnent = binr.ReadBytes(expbytes);
                // Any bytes after the exponent reject the key.
                if (binr.PeekChar() != -1)
                    return null;
                //到这里，xml格式的rsa公钥数组已经生成
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                RSAParameters RSAKeyInfo = new RSAParameters();
                RSAKeyInfo.Modulus = bytes_modulus;
                RSAKeyInfo.Exponent = exposnent;
                RSA.ImportParameters(RSAKeyInfo);
                // false exports only modulus and exponent, which RSAEncrypt and verify load with
                // FromXmlString.
                xmlPublicKey = RSA.ToXmlString(false);
                return xmlPublicKey;
            }
            catch (Exception)
            {
                return null;
            }
            finally { binr.Close(); }
        }
    }
}

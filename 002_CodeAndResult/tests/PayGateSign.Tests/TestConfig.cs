/*
 * Builds throwaway copies of the repository's briretoCfg.ini for tests and does the platform's
 * side of the cryptography. findRoot walks up from the test binaries to the repository root. write
 * copies the template into a fresh temp folder, turning relative stubs/ paths into absolute ones
 * and moving log paths into that folder. init does this only once per process and publishes the
 * path through UMPAYCONFIG. platSign, platDecrypt and verify use key files under stubs/keys, and
 * sorted joins pairs in name order.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Text;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace PayGateSign.Tests
{
    /// <summary>
    /// 测试用配置: 以仓库中的 briretoCfg.ini 为模板, 路径换成绝对路径, 日志写到临时目录
    /// </summary>
    public static class TestConfig
    {
        public static readonly string Root = findRoot();
        public static readonly string Keys = Path.Combine(Root, "stubs", "keys");
        /// <summary>
        /// Guards path so that test classes built at the same time still create only one
        /// process-wide config.
        /// </summary>
        private static readonly object gate = new object();
        private static string path;

        private static string findRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // The loop stops only at an ancestor that holds the template; past the filesystem root
            // Parent is null, the next access throws, and the static initializer fails.
            while (!File.Exists(Path.Combine(dir.FullName, "002_CodeAndResult", "briretoCfg.ini")))
                dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>
        /// 写一份配置文件, edit 可改动其内容, 返回文件路径
        /// </summary>
        public static string write(Func<string, string> edit)
        {
            // The "N" format gives 32 hex digits without hyphens, so every call, and every test's
            // logs, get a separate folder.
            string dir = Path.Combine(Path.GetTempPath(), "paygate-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only values starting right after '=' with these exact prefixes change, e.g.
            // "k=stubs/keys/a.der" becomes "k=<Root>/stubs/keys/a.der"; a value written after "= "
            // keeps its relative path.
            string text = File.ReadAllText(Path.Combine(Root, "002_CodeAndResult", "briretoCfg.ini"))
                .Replace("=stubs/", "=" + Root + "/stubs/")
                .Replace("=002_CodeAndResult/logs/", "=" + dir + "/");
            string file = Path.Combine(dir, "briretoCfg.ini");
            File.WriteAllText(file, edit == null ? text : edit(text));
            return file;
        }

        /// <summary>
        /// 本进程的配置 (SysConfig 每个进程只读一次), 须在首次用到 API 之前调用
        /// </summary>
        public static void init()
        {
            lock (gate)
            {
                // Later calls return here, so all tests in the process share the first file.
                if (path != null) return;
                path = write(null);
                // The variable is set inside the lock and after the file is written, so a reader
                // never sees a path to a file that does not exist yet.
                Environment.SetEnvironmentVariable("UMPAYCONFIG", path);
            }
        }

        /// <summary>
        /// 平台的签名 (平台私钥, SHA1withRSA, Base64)
        /// </summary>
        public static string platSign(string plain)
        {
            return SignatureAPI.signature(plain, Path.Combine(Keys, "plat.key.der"));
        }

        /// <summary>
        /// 用平台私钥解密 (RSA PKCS#1 v1.5, Base64 密文)
        /// </summary>
        public static string platDecrypt(string data)
        {
            // A raw RsaEngine wrapped in Pkcs1Encoding gives v1.5 padding, and Init(false, ...)
            // selects decryption; the key file holds a PKCS#1 RSAPrivateKey, the same one platSign
            // uses.
            Pkcs1Encoding rsa = new Pkcs1Encoding(new RsaEngine());
            rsa.Init(false, new RsaPrivateCrtKeyParameters(
                RsaPrivateKeyStructure.GetInstance(File.ReadAllBytes(Path.Combine(Keys, "plat.key.der")))));
            byte[] bytes = Convert.FromBase64String(data);
            // ProcessBlock handles a single block, so the ciphertext must be exactly one key-sized
            // RSA block; the text is decoded with Encoding.Default and must match the encrypting
            // side.
            return Encoding.Default.GetString(rsa.ProcessBlock(bytes, 0, bytes.Length));
        }

        /// <summary>
        /// 字段按名称排序, 以 key=value 用 &amp; 连接
        /// </summary>
        public static string sorted(params string[] pairs)
        {
            // A name is the text before the first '=', and a pair without '=' makes Substring
            // throw. For example, sorted("b=2", "a=1=x") gives "a=1=x&b=2".
            string[] names = pairs.Select(pair => pair.Substring(0, pair.IndexOf('='))).ToArray();
            // The array is cloned so the caller's array keeps its order; Array.Sort(keys, items)
            // moves items in step with names, using the default culture-aware string comparison.
            string[] items = (string[])pairs.Clone();
            Array.Sort(names, items);
            return string.Join("&", items);
        }

        /// <summary>
        /// 用证书验证 SHA1withRSA 签名
        /// </summary>
        public static bool verify(string certFile, string plain, byte[] sign)
        {
            X509Certificate2 cert = new X509Certificate2(Path.Combine(Keys, certFile));
            // The cast works only when the certificate's key comes back as an
            // RSACryptoServiceProvider; otherwise it throws InvalidCastException.
            RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)cert.PublicKey.Key;
            // Hashing Encoding.Default bytes of plain matches how SignatureAPI.signature encodes
            // text before signing.
            return rsa.VerifyData(Encoding.Default.GetBytes(plain), "SHA1", sign);
        }
    }
}

/*
 * Each test starts PlatformStub on a free port, passing it the keys folder, and polls it until it
 * answers. run writes a configuration in which plat.url points at the stub, after which the test's
 * own edit is applied. It then runs PayGateSign.exe with an order on the command line and the
 * configuration path in UMPAYCONFIG, and returns the exit code and standard output. Dispose kills
 * the stub and waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace PayGateSign.Tests
{
    /// <summary>
    /// ApiInit.init 与程序的启动: PayGateSign.exe 以自己的 UMPAYCONFIG 运行, 对面是平台替身
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the port is known when the
        /// stub starts.
        /// </summary>
        private readonly int port = freePort();
        private readonly Process platform;

        public StartTests()
        {
            platform = Process.Start(new ProcessStartInfo("mono", exe("PlatformStub") + " " + port + " " + TestConfig.Keys)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            platform.OutputDataReceived += (sender, e) => { };
            platform.BeginOutputReadLine();
            // Polls every 200 ms: attempts 0 to 99 are caught, and a further failure is thrown.
            for (int i = 0; ; i++)
            {
                try
                {
                    new WebClient().DownloadString("http://127.0.0.1:" + port + "/");
                    break;
                }
                catch (WebException) when (i < 100)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            platform.Kill();
            platform.WaitForExit();
        }

        private static int freePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        private static string exe(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".exe");
        }

        /// <summary>
        /// 以 edit 改过的配置运行 PayGateSign.exe, 返回退出码与输出
        /// </summary>
        private Tuple<int, string> run(Func<string, string> edit)
        {
            // The default address on port 18090 is first replaced with the stub's port, so each
            // edit has to match the configuration text after that replacement.
            string config = TestConfig.write(text => edit(text.Replace("plat.url=http://127.0.0.1:18090", "plat.url=http://127.0.0.1:" + port)));
            ProcessStartInfo start = new ProcessStartInfo("mono", exe("PayGateSign") + " mer_id=9996 goodsId=001 orderId=1001 amount=100")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            start.EnvironmentVariables["UMPAYCONFIG"] = config;
            // A UTF-8 locale makes the child write output that StandardOutputEncoding can decode.
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            using (Process program = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so the child cannot block on a
                // full pipe while the parent waits.
                string output = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                return Tuple.Create(program.ExitCode, output);
            }
        }

        [Fact]
        public void payGateSignPrintsThePlatformsVerifiedAnswer()
        {
            Tuple<int, string> result = run(text => text);

            Assert.Equal(0, result.Item1);
            // The request query lists the fields in sorted name order, with sign last.
            Assert.Contains("/spay/pay/payservice.do?amount=100&goodsId=001&mer_id=9996&orderId=1001&sign=", result.Item2);
            // CR characters are removed so that the line checks work with either line ending.
            Assert.Contains("\nretCode=0000\n", result.Item2.Replace("\r", ""));
            Assert.Contains("\norderId=1001\n", result.Item2.Replace("\r", ""));
        }

        [Fact]
        public void apiInitFailsWithItsReasonOnAMissingKeyAWrongExtensionOrNoPlatform()
        {
            // Three failures: a key path that does not exist, a .crt file where a .der key is
            // expected, and a plat.url on a freshly freed port where nothing listens.
            Tuple<int, string> missing = run(text => text.Replace("9996.mer.prikey.path=" + TestConfig.Keys + "/mer9996.key.der", "9996.mer.prikey.path=/nonexistent/mer.der"));
            Tuple<int, string> wrong = run(text => text.Replace("9996.mer.prikey.path=" + TestConfig.Keys + "/mer9996.key.der", "9996.mer.prikey.path=" + TestConfig.Keys + "/mer9996.crt"));
            Tuple<int, string> closed = run(text => text.Replace("plat.url=http://127.0.0.1:" + port, "plat.url=http://127.0.0.1:" + freePort()));

            Assert.Equal(1, missing.Item1);
            Assert.Contains("错误: 证书文件/nonexistent/mer.der不存在!", missing.Item2);
            Assert.Equal(1, wrong.Item1);
            Assert.Contains("错误: 9996.mer.prikey.path配置的证书文件类型不正确,扩展名应该是.der", wrong.Item2);
            Assert.Equal(1, closed.Item1);
            Assert.Contains("错误: 连接http://127.0.0.1:", closed.Item2);
        }
    }
}

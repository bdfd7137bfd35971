/*
 * Tests the troubleshooter's internet check through a fake proxy. A local listener answers every
 * request with one fixed status, a provider is set to a manual proxy at that port, and the private
 * CheckInternetConnection is invoked by reflection. A 200 answer must make the check pass, and a
 * 403 must make it fail.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using Xunit;

namespace FreeAllDownload.Tests
{
    public class TroubleshooterTests
    {
        /// <summary>A proxy on a free local port that answers every request itself with the status given.</summary>
        private static int StartProxy(string status)
        {
            // Port 0 lets the system pick a free port; it is read back from LocalEndpoint once the
            // listener is started.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A background thread, so the endless accept loop does not keep the test process
            // alive.
            new Thread(() =>
            {
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream stream = client.GetStream();
                        var request = new StringBuilder();
                        // Reads byte by byte up to the blank line that ends the headers; nothing
                        // after it is read.
                        while (!request.ToString().EndsWith("\r\n\r\n"))
                            request.Append((char)stream.ReadByte());
                        // Content-Length 0 with Connection close tells the client the answer is
                        // complete, with no body to wait for.
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(answer, 0, answer.Length);
                    }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static bool CheckThroughProxy(int port)
        {
            var provider = new PropsProvider(null);
            // The proxy mode is stored as the int of the enum value.
            provider.set(Defs.CommonPN.UseProxy.ToString(), (int)NetUtils.ProxyConfiguration.ManualProxy);
            provider.set(Defs.PN.ProxyAddress.ToString(), "127.0.0.1");
            provider.set(Defs.PN.ProxyPort.ToString(), port.ToString());
            using (var troubleshooter = new AlnoZa.Troubleshooter.Troubleshooter(provider, Logger.GetLogger("Troubleshooter")))
                return (bool)typeof(AlnoZa.Troubleshooter.Troubleshooter).GetMethod("CheckInternetConnection", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(troubleshooter, null);
        }

        [Fact]
        public void ConnectionCheckPassesThroughAProxyThatAnswers()
        {
            Assert.True(CheckThroughProxy(StartProxy("200 OK")));
        }

        [Fact]
        public void ConnectionCheckFailsThroughAProxyThatRefuses()
        {
            Assert.False(CheckThroughProxy(StartProxy("403 Forbidden")));
        }
    }
}

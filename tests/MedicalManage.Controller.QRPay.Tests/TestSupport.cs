/*
 * Shared test helpers: Site posts JSON to the Web API routes hosted in memory, including the
 * SM4-encrypted and signed online format; Log captures log4net events so tests can count lines the
 * code under test wrote; NotifyWorkerRequest fakes a System.Web request so callback actions can
 * read a notify body from HttpContext.Current. Each callback test calls NotifyWorkerRequest.Send,
 * then the controller action, then NotifyWorkerRequest.Answer with that action's response.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Http;
using log4net.Appender;
using MedicalManage.Common.Encryption;
using MedicalManage.Common.Serialize;
using MedicalManage.Controller.Base.Controllers;
using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Terminal.Common;
using log4net.Config;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MedicalManage.Controller.QRPay.Tests
{
    /// <summary>
    /// 按站点的路由配置（WebApiConfig）在内存中托管 Web API，以 HTTP POST 调用各接口
    /// </summary>
    internal static class Site
    {
        private static readonly HttpClient Client = CreateClient();

        private static HttpClient CreateClient()
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/api/") };
        }

        public static T Post<T>(string route, object body)
        {
            // Blocks on the call; Send has already failed the test on any non-success status
            // before the JSON body is read as T.
            return Send(route, body).Content.ReadAsAsync<T>().Result;
        }

        public static HttpResponseMessage Send(string route, object body)
        {
            HttpResponseMessage response = Client.PostAsJsonAsync(route, body).Result;
            Assert.True(response.IsSuccessStatusCode, route + ": " + response.StatusCode);
            return response;
        }

        public static string NewNo(string prefix)
        {
            // Prefix plus 12 hex digits of a new GUID, so "B" gives a 13-character number, and log
            // lines matched by that number come from one test's order.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// 扫条码支付一笔新订单，返回其交易编号
        /// </summary>
        public static string BarCodePay(decimal amount, EnumQRPay payType = EnumQRPay.Weixin)
        {
            string no = NewNo("B");
            var paid = Post<QRBarPayOutput>("QRPay/qr-barcode-pay-request",
                new QRBarPayInput { OutTradeNo = no, PayType = payType, TotalAmount = amount, Subject = "挂号费", AuthCode = "134567890123456789" });
            Assert.Equal("0", paid.Result);
            return no;
        }

        /// <summary>
        /// 线上接口：SM4 加密、签名后发送，验出参的签名并解密
        /// </summary>
        public static T PostOnline<T>(string route, object input, string sign = null)
        {
            // The signature covers the plain input with this fixed timestamp, not the ciphertext;
            // a caller may pass sign to send some other value instead.
            const string timestamp = "1765700000";
            return ReadOnline<T>(Post<OnlineSigntrueParam>(route, new OnlineSigntrueParam
            {
                encryptData = new SM4Util().Encrypt_ECB(NewtonJsonHelper.Serialize(input)),
                timestamp = timestamp,
                sign = sign ?? SignatureHelper.GetSignatureInfo(input, timestamp)
            }));
        }

        /// <summary>
        /// 线上接口的出参：验签并解密
        /// </summary>
        public static T ReadOnline<T>(OnlineSigntrueParam answer)
        {
            T output = NewtonJsonHelper.Convert<T>(new SM4Util().Decrypt_ECB(answer.encryptData), null);
            // Recomputed over the decrypted object with the answer's own timestamp, so a reply
            // whose content does not match its sign fails the test.
            Assert.Equal(SignatureHelper.GetSignatureInfo(output, answer.timestamp), answer.sign);
            return output;
        }
    }

    /// <summary>
    /// 记在内存中的日志，用来看替身写入 HIS 的次数
    /// </summary>
    internal static class Log
    {
        private static readonly MemoryAppender Appender = Configure();

        private static MemoryAppender Configure()
        {
            var appender = new MemoryAppender();
            BasicConfigurator.Configure(appender);
            return appender;
        }

        public static int Count(string text)
        {
            // Captured events are never cleared, so counts span all earlier tests and depend on
            // unique order numbers in the searched text.
            return Appender.GetEvents().Count(e => e.RenderedMessage.Contains(text));
        }

        /// <summary>
        /// 等后台线程写日志（有时限），返回最终的条数
        /// </summary>
        public static int WaitCount(string text, int atLeast)
        {
            // Polls every 100 ms for at most 50 rounds, about 5 s.
            for (int i = 0; i < 50 && Count(text) < atLeast; i++)
            {
                Thread.Sleep(100);
            }
            // The extra 200 ms lets a late line appear; an atLeast above the expected count makes
            // the call wait the full window, so an unchanged result shows no further line was
            // written.
            Thread.Sleep(200);
            return Count(text);
        }
    }

    /// <summary>
    /// 携带通知报文的请求，供回调接口从 HttpContext.Current 读取
    /// </summary>
    internal class NotifyWorkerRequest : HttpWorkerRequest
    {
        private readonly byte[] body;

        /// <summary>
        /// 第一个 HttpContext 之前：开始在内存中记日志，并让读取站点设置的类型读入设置
        /// （Mono 的 System.Web 运行时一经初始化，appSettings 就改按站点的方式读取，在测试中读不到）
        /// </summary>
        static NotifyWorkerRequest()
        {
            // Runs before the first instance exists, and so before Send creates the first
            // HttpContext; RunClassConstructor does nothing for a type that is already
            // initialized.
            foreach (Type type in new[] { typeof(Log), typeof(BaseController), typeof(SM4Util), typeof(SignatureHelper) })
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            }
        }

        private NotifyWorkerRequest(string xml)
        {
            body = Encoding.UTF8.GetBytes(xml);
        }

        public static void Send(string xml)
        {
            // The action reads this request through HttpContext.Current, so Send must come before
            // the action is called.
            HttpContext.Current = new HttpContext(new NotifyWorkerRequest(xml));
        }

        /// <summary>
        /// 回调的应答报文；此后不再有当前请求（有当前请求时 Mono 按站点配置读取 appSettings）
        /// </summary>
        public static string Answer(HttpResponseMessage response)
        {
            // Call this after every Send so the next test starts without a current request.
            HttpContext.Current = null;
            return response.Content.ReadAsStringAsync().Result;
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        /// <summary>
        /// Only Content-Length is reported, equal to the body size.
        /// </summary>
        public override string GetKnownRequestHeader(int index) { return index == HeaderContentLength ? body.Length.ToString() : null; }
        public override string GetUriPath() { return "/api/TradeCallBack"; }
        public override string GetQueryString() { return string.Empty; }
        public override string GetRawUrl() { return GetUriPath(); }
        public override string GetHttpVerbName() { return "POST"; }
        public override string GetHttpVersion() { return "HTTP/1.1"; }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override int GetRemotePort() { return 0; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return 80; }
        /// <summary>
        /// Output sent through System.Web is dropped; the tests read the action's returned
        /// HttpResponseMessage instead.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { }
        public override void SendKnownResponseHeader(int index, string value) { }
        public override void SendUnknownResponseHeader(string name, string value) { }
        public override void SendResponseFromMemory(byte[] data, int length) { }
        public override void SendResponseFromFile(string filename, long offset, long length) { }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { }
    }
}

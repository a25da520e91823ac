/*
 * Exercises the face-pay session endpoints in order: a pre-start call opens a session and returns
 * its zimId, a start call issues an auth code for it, and the query, cancel and
 * identity-verification calls act on that same zimId. Each test opens its own session through
 * NewSession, so tests share only the Site the calls are posted through. A Result of "0" means
 * success, and any other value is read as a refusal.
 */
using MedicalManage.Interface.Query.Terminal.Common;
using Xunit;

namespace MedicalManage.Controller.QRPay.Tests
{
    public class AliFacePayTests
    {
        /// <summary>
        /// Fails the calling test at once if pre-start does not answer "0", so later steps never
        /// run on a session that was not opened.
        /// </summary>
        private static string NewSession()
        {
            var session = Site.Post<QRFacePayPreStartOutput>("AliFacePay/alifacepay-get-pre-start-info", new QRFacePayPreStartInput { DeviceId = "T01" });
            Assert.Equal("0", session.Result);
            return session.zimId;
        }

        /// <summary>
        /// Always sends the same name and certificate number, and the identity-verification test
        /// relies on the session holding exactly these.
        /// </summary>
        private static QRFacePayStartOutput Start(string zimId)
        {
            return Site.Post<QRFacePayStartOutput>("AliFacePay/alifacepay-start-Auth-code",
                new QRFacePayStartInput { zimId = zimId, CertName = "张三", CertNo = "11010119900307123X" });
        }

        private static QRFacePayAuthCodeOutput Query(string zimId)
        {
            return Site.Post<QRFacePayAuthCodeOutput>("AliFacePay/alifacepay-query-Auth-code", new QRFacePayAuthCodeInput { zimId = zimId });
        }

        [Fact]
        public void PreStartInfo_OpensANewSessionPerCall()
        {
            string zimId = NewSession();
            Assert.False(string.IsNullOrEmpty(zimId));
            // A second pre-start must give a different zimId, so every call opens a new session.
            Assert.NotEqual(zimId, NewSession());
            Assert.Equal("INIT", Query(zimId).State);
        }

        [Fact]
        public void StartAuthCode_IssuesAnAuthCodeOnce()
        {
            string zimId = NewSession();
            var started = Start(zimId);
            Assert.Equal("0", started.Result);
            Assert.False(string.IsNullOrEmpty(started.AuthCode));
            // Starting the same session again must be refused, so an auth code is issued only
            // once.
            Assert.NotEqual("0", Start(zimId).Result);
        }

        [Fact]
        public void CancelAuthCode_EndsTheSession_UnknownSessionIsAMessage()
        {
            string zimId = NewSession();
            Start(zimId);
            Assert.Equal("0", Site.Post<QRFacePayCancelOutput>("AliFacePay/alifacepay-cancel-Auth-code", new QRFacePayCancelInput { zimId = zimId }).Result);
            var unknown = Site.Post<QRFacePayCancelOutput>("AliFacePay/alifacepay-cancel-Auth-code", new QRFacePayCancelInput { zimId = "zim-unknown" });
            Assert.NotEqual("0", unknown.Result);
            Assert.False(string.IsNullOrEmpty(unknown.Message));
        }

        [Fact]
        public void QueryAuthCode_ShowsStateAndCode_NoCodeOnceCancelled()
        {
            string zimId = NewSession();
            string authCode = Start(zimId).AuthCode;
            var query = Query(zimId);
            Assert.Equal("STARTED", query.State);
            Assert.Equal(authCode, query.AuthCode);

            Site.Post<QRFacePayCancelOutput>("AliFacePay/alifacepay-cancel-Auth-code", new QRFacePayCancelInput { zimId = zimId });
            query = Query(zimId);
            Assert.Equal("CANCELLED", query.State);
            Assert.Null(query.AuthCode);
        }

        [Fact]
        public void IdentityVerification_PassesOnlyTheSessionsPerson()
        {
            string zimId = NewSession();
            Start(zimId);
            QRFaceIdentityVerificationOutput Verify(string name, string certNo) => Site.Post<QRFaceIdentityVerificationOutput>(
                "AliFacePay/alifacepay-identity-verification", new QRFaceIdentityVerificationInput { zimId = zimId, CertName = name, CertNo = certNo });

            // This number differs from the one Start sent only in the case of its last letter, so
            // the check must ignore that case, while a changed name or digit must fail.
            Assert.Equal("0", Verify("张三", "11010119900307123x").Result);
            Assert.NotEqual("0", Verify("李四", "11010119900307123X").Result);
            Assert.NotEqual("0", Verify("张三", "110101199003071234").Result);
        }
    }
}

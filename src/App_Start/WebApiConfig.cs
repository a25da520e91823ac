using System.Web.Http;

namespace MedicalManage.Controller.QRPay
{
    /// <summary>
    /// Web API 路由配置
    /// </summary>
    public static class WebApiConfig
    {
        /// <summary>
        /// 注册路由：api/{controller}/{action}，action 即 [ActionName]
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
        }
    }
}

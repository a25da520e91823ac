/*
 * At application start, loads the log4net settings from the configuration file and then registers
 * the Web API routes.
 */
using System.Web;
using System.Web.Http;

namespace MedicalManage.Controller.QRPay
{
    /// <summary>
    /// 站点启动：配置日志与 Web API 路由
    /// </summary>
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}

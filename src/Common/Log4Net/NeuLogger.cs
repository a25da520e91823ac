/*
 * Writes info messages through one log4net logger named after this class; where they go depends on
 * the log4net configuration loaded at start-up.
 */
using log4net;

namespace MedicalManage.Common.Log4Net
{
    /// <summary>
    /// 日志（log4net，配置见 Web.config）
    /// </summary>
    public static class NeuLogger
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(NeuLogger));

        /// <summary>
        /// 记录信息日志
        /// </summary>
        public static void Info(string message)
        {
            Log.Info(message);
        }
    }
}

namespace MedicalManage.Interface.Query.Terminal.Common
{
    /// <summary>
    /// 出参基类
    /// </summary>
    public class ResultBase
    {
        /// <summary>
        /// 结果："0" 成功，其他失败
        /// </summary>
        public string Result { get; set; } = "-1";

        /// <summary>
        /// 失败时的提示信息
        /// </summary>
        public string Message { get; set; }
    }

    /// <summary>
    /// 支付方式
    /// </summary>
    public enum EnumQRPay
    {
        /// <summary>
        /// 微信
        /// </summary>
        Weixin = 1,

        /// <summary>
        /// 支付宝
        /// </summary>
        Alipay = 2
    }
}

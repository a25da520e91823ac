using System.ComponentModel.DataAnnotations;

namespace MedicalManage.Interface.Query.Terminal.Common
{
    /// <summary>
    /// 刷脸支付初始化入参
    /// </summary>
    public class QRFacePayPreStartInput
    {
        /// <summary>
        /// 设备号
        /// </summary>
        [Required]
        public string DeviceId { get; set; }
    }

    /// <summary>
    /// 刷脸支付初始化出参
    /// </summary>
    public class QRFacePayPreStartOutput : ResultBase
    {
        /// <summary>
        /// 刷脸会话号
        /// </summary>
        public string zimId { get; set; }
    }

    /// <summary>
    /// 刷脸会话入参
    /// </summary>
    public class QRFacePaySessionInput
    {
        /// <summary>
        /// 刷脸会话号
        /// </summary>
        [Required]
        public string zimId { get; set; }
    }

    /// <summary>
    /// 启动 AuthCode 入参：刷脸设备识别出的人员
    /// </summary>
    public class QRFacePayStartInput : QRFacePaySessionInput
    {
        /// <summary>
        /// 姓名
        /// </summary>
        [Required]
        public string CertName { get; set; }

        /// <summary>
        /// 身份证号
        /// </summary>
        [Required]
        public string CertNo { get; set; }
    }

    /// <summary>
    /// 启动 AuthCode 出参
    /// </summary>
    public class QRFacePayStartOutput : ResultBase
    {
        /// <summary>
        /// 刷脸会话号
        /// </summary>
        public string zimId { get; set; }

        /// <summary>
        /// 支付授权码
        /// </summary>
        public string AuthCode { get; set; }
    }

    /// <summary>
    /// 撤销 AuthCode 入参
    /// </summary>
    public class QRFacePayCancelInput : QRFacePaySessionInput
    {
    }

    /// <summary>
    /// 撤销 AuthCode 出参
    /// </summary>
    public class QRFacePayCancelOutput : ResultBase
    {
    }

    /// <summary>
    /// 查询 AuthCode 入参
    /// </summary>
    public class QRFacePayAuthCodeInput : QRFacePaySessionInput
    {
    }

    /// <summary>
    /// 查询 AuthCode 出参
    /// </summary>
    public class QRFacePayAuthCodeOutput : QRFacePayStartOutput
    {
        /// <summary>
        /// 会话状态
        /// </summary>
        public string State { get; set; }
    }

    /// <summary>
    /// 人证核身入参：待核对的姓名与身份证号
    /// </summary>
    public class QRFaceIdentityVerificationInput : QRFacePayStartInput
    {
    }

    /// <summary>
    /// 人证核身出参：Result 为 "0" 即核身通过
    /// </summary>
    public class QRFaceIdentityVerificationOutput : ResultBase
    {
    }
}

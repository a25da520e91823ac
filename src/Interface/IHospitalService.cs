using MedicalManage.Interface.Query.Online;
using MedicalManage.Interface.Query.Online.WeChatCityCare;
using MedicalManage.Interface.Query.Terminal.Common;
using MedicalManage.Interface.Query.Terminal.Common.QRPay;
using MedicalManage.Interface.Query.Terminal.WeChatCityCare;

namespace MedicalManage.Interface
{
    /// <summary>
    /// 医院接口：HIS 与各支付平台（实现类型由 Web.config 中 HospitalType 指定）
    /// </summary>
    public interface IHospitalService
    {
        /// <summary>
        /// 支付宝刷脸：创建设备的刷脸会话
        /// </summary>
        QRFacePayPreStartOutput QrFacePayGetPreStartInfo(QRFacePayPreStartInput input);

        /// <summary>
        /// 支付宝刷脸：启动会话，取得支付授权码
        /// </summary>
        QRFacePayStartOutput QrFacePayStartAuthCode(QRFacePayStartInput input);

        /// <summary>
        /// 支付宝刷脸：撤销会话
        /// </summary>
        QRFacePayCancelOutput QrFacePayCancelAuthCode(QRFacePayCancelInput input);

        /// <summary>
        /// 支付宝刷脸：查询会话状态与授权码
        /// </summary>
        QRFacePayAuthCodeOutput QrFacePayQueryAuthCode(QRFacePayAuthCodeInput input);

        /// <summary>
        /// 支付宝人证核身
        /// </summary>
        QRFaceIdentityVerificationOutput QrFaceIdentityVerification(QRFaceIdentityVerificationInput input);

        /// <summary>
        /// HIS：支付前记录交易订单
        /// </summary>
        ResultBase BeginSaveQrPayTransOrder(QRPayPreCreatInput input);

        /// <summary>
        /// HIS：按支付平台的订单状态更新交易订单
        /// </summary>
        ResultBase EndSaveQrPayTransOrder(QRPayQueryInput input);

        /// <summary>
        /// HIS：保存支付统一订单
        /// </summary>
        ResultBase QRPayUnionOrderSave(QRPayPreCreatInput input);

        /// <summary>
        /// 扫条码支付
        /// </summary>
        QRBarPayOutput QRBarCodePayRequest(QRBarPayInput input);

        /// <summary>
        /// 聚合支付下单
        /// </summary>
        QRPayPreCreatOutput QRPayPreCreatRequest(QRPayPreCreatInput input);

        /// <summary>
        /// 线上聚合支付下单
        /// </summary>
        QRPayPreCreatOutput OnlineQRPayPreCreat(QRPayPreCreatInput input);

        /// <summary>
        /// 撤销
        /// </summary>
        QRPayCancelOutput QRPayCancelRequest(QRPayCancelInput input);

        /// <summary>
        /// 查询订单
        /// </summary>
        QRPayQueryOutput QRPayQueryRequest(QRPayQueryInput input);

        /// <summary>
        /// 退款
        /// </summary>
        QRPayRefundOutput QRPayRefund(QRPayRefundInput input);

        /// <summary>
        /// 下载对账单
        /// </summary>
        string GetQRPayBill(QRPayDownloadBillInput input);

        /// <summary>
        /// 保存对账单
        /// </summary>
        QRPaySaveBillOutput SaveQRPayBill(QRPaySaveBillInput input);

        /// <summary>
        /// 退款查询
        /// </summary>
        QRPayRefundQueryOutput QRPayRefundQueryRequest(QRPayRefundQueryInput input);

        /// <summary>
        /// 微信医保：获取支付授权号
        /// </summary>
        GetWeChatCityCareParamOutput GetWeChatCityCarePayAuthNo(WeChatCityCareAuthInput input);

        /// <summary>
        /// 微信医保：下单
        /// </summary>
        WeChatCityCareOrderOutput WeChatCityCareOrderCreate(WeChatCityCareOrderInput input);

        /// <summary>
        /// 微信医保：订单查询
        /// </summary>
        WeChatCityCareQueryOrderOutput WeChatCityCareQueryOrder(WeChatCityCareQueryOrderInput input);

        /// <summary>
        /// 微信医保：退自费部分
        /// </summary>
        WeChatCityCareRefundOrderOutput WeChatCityCareRefundOrder(WeChatCityCareRefundOrderInput input);

        /// <summary>
        /// 微信医保：退医保与自费部分
        /// </summary>
        ResultBase WeChatCityCareRefundOrderYBandZifei(WeChatCityCareRefundOrderYBandZifeiInput input);

        /// <summary>
        /// 微信医保：退医保与自费部分，isHis 为 true 时由 HIS 发起
        /// </summary>
        ResultBase WeChatCityCareRefundOrderYBandZifeiForHis(WeChatCityCareRefundOrderYBandZifeiInput input, bool isHis);

        /// <summary>
        /// 微信医保：冲正医保结算（2208）后退款
        /// </summary>
        ResultBase WeChatCityCareRefund2208(string hosp_out_trade_no);

        /// <summary>
        /// HIS：线上支付成功后写入缴费
        /// </summary>
        void OnlineQrCodePayCallBack(OnlineQrCodePayCallBackInput input);

        /// <summary>
        /// HIS：写入支付回调日志
        /// </summary>
        void SaveNotifyLog(SaveNotifyLogInput input);

        /// <summary>
        /// HIS：查询医保支付业务记录，已保存时 Result 为 "0"
        /// </summary>
        ResultBase QueryOnlineBizInfoCityCare(QueryOnlineBizInfoCityCareInput input);

        /// <summary>
        /// HIS：保存医保支付业务记录
        /// </summary>
        void SaveOnlineBizInfoCityCare(SaveBizInfoCityCareInput input);

        /// <summary>
        /// HIS：医保支付成功后写入缴费
        /// </summary>
        void WeChatCityCarePayCallBack(WeChatCityCarePayCallBackInput input);

        /// <summary>
        /// 建行订单支付任务：把已支付、尚未写入 HIS 的订单写入 HIS
        /// </summary>
        void TaskOnlineCCBOrderPay();
    }
}

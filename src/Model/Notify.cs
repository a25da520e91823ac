using MedicalManage.Common.Log4Net;
using MedicalManage.Common.Serialize;
using MedicalManage.Common.Xml;
using System;
using System.IO;
using System.Text;
using System.Web;

namespace MedicalManage.Controller.QRPay.Model
{
    /// <summary>
    ///  处理通知基类
    /// </summary>
    public class Notify
    {
        /// <summary>
        ///  支付回调的时候获取支付结果等相关信息
        /// </summary>
        public WxPayData GetNotifyData(HttpContext context, out string reqBody)
        {
            // The request body is read in 1024-byte blocks and decoded with one Decoder, so a
            // multi-byte UTF-8 character split across two blocks is still decoded correctly.
            Stream s = context.Request.InputStream;
            int count = 0;
            byte[] buffer = new byte[1024];
            // GetMaxCharCount(1024) sizes the buffer for the worst case of one block plus bytes
            // the decoder carried over from the previous block.
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(1024)];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            StringBuilder builder = new StringBuilder();
            while ((count = s.Read(buffer, 0, 1024)) > 0)
            {
                int charCount = decoder.GetChars(buffer, 0, count, chars, 0);
                builder.Append(chars, 0, charCount);
            }
            // The request stream is closed here, so the body can be read only once per request;
            // any later reader gets nothing.
            s.Flush();
            s.Close();
            s.Dispose();

            reqBody = builder.ToString();
            NeuLogger.Info("GetNotifyData收到微信回调:" + reqBody);
            WxPayData data = new WxPayData();
            try
            {
                //转换数据格式并验证签名
                if (builder != null && builder.Length > 0)
                {
                    string xmlstring = builder.ToString();
                    // Spaces are kept, so a value that contains them reaches FromXml unchanged.
                    // Backslashes are dropped, and a ">n<" left over from an escaped newline is
                    // joined back to "><".
                    xmlstring = xmlstring.Replace("\n", "").Replace("\t", "").Replace("\r", "").Replace("\\", "").Replace(">n<", "><");
                    data.FromXml(xmlstring);

                }
            }
            catch (Exception ex)
            {
                // On a parse failure this response is logged; the caller gets the empty data
                // object and answers FAIL, as no order number is set.
                WxPayData res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", ex.Message);
                NeuLogger.Info("回调数据解析失败:" + res.ToXml());
            }


            // An empty body returns a WxPayData with no values, so the caller must not assume any
            // key exists.
            return data;
        }

        /// <summary>
        ///  支付回调的时候获取支付结果等相关信息
        /// </summary>
        public WxPayData GetNotifyData(HttpContext context)
        {
            Stream s = context.Request.InputStream;
            int count = 0;
            byte[] buffer = new byte[1024];
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(1024)];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            StringBuilder builder = new StringBuilder();
            while ((count = s.Read(buffer, 0, 1024)) > 0)
            {
                int charCount = decoder.GetChars(buffer, 0, count, chars, 0);
                builder.Append(chars, 0, charCount);
            }
            s.Flush();
            s.Close();
            s.Dispose();
            // Unlike the overload with an out parameter, this one logs the body as a
            // JSON-serialized string and does not return the raw text.
            NeuLogger.Info("收到微信回调:" + NewtonJsonHelper.Serialize(builder.ToString()));
            WxPayData data = new WxPayData();
            try
            {
                //转换数据格式并验证签名
                if (builder != null && builder.Length > 0)
                {
                    string jsonString = builder.ToString();
                    jsonString = jsonString.Replace("\n", "").Replace("\t", "").Replace("\r", "").Replace(">n<", "><");
                    // This overload parses the cleaned text with FromJson instead of FromXml, so
                    // it expects a different body format from the XML overload.
                    data.FromJson(jsonString);
                }
            }
            catch (Exception ex)
            {
                WxPayData res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", ex.Message);
                NeuLogger.Info("回调数据解析失败:" + res.ToXml());
            }


            return data;
        }

        /// <summary>
        ///  支付回调的时候获取支付结果等相关信息
        /// </summary>
        public WxPayData GetNotifyDataJson(HttpContext context)
        {
            Stream s = context.Request.InputStream;
            int count = 0;
            byte[] buffer = new byte[1024];
            char[] chars = new char[Encoding.UTF8.GetMaxCharCount(1024)];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            StringBuilder builder = new StringBuilder();
            while ((count = s.Read(buffer, 0, 1024)) > 0)
            {
                int charCount = decoder.GetChars(buffer, 0, count, chars, 0);
                builder.Append(chars, 0, charCount);
            }
            s.Flush();
            s.Close();
            s.Dispose();
            NeuLogger.Info("收到微信回调Json:" + NewtonJsonHelper.Serialize(builder.ToString()));
            WxPayData data = new WxPayData();
            try
            {
                //转换数据格式并验证签名
                if (builder != null && builder.Length > 0)
                {
                    string jsonString = builder.ToString();
                    // Spaces and backslashes are kept, so JSON string values and their escapes
                    // reach FromJson unchanged.
                    jsonString = jsonString.Replace("\n", "").Replace("\t", "").Replace("\r", "").Replace(">n<", "><");
                    data.FromJson(jsonString);
                }
            }
            catch (Exception ex)
            {
                WxPayData res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", ex.Message);
                NeuLogger.Info("回调数据解析失败:" + res.ToXml());
            }


            return data;
        }


        /// <summary>
        /// 通用支付状态结果
        /// </summary>
        /// <param name="data"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public virtual bool ProcessNotify(WxPayData data, out WxPayData res)
        {
            res = null;
            return false;
        }

        /// <summary>
        /// 微信支付状态结果
        /// </summary>
        /// <param name="notifyData"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        public virtual bool ProcessNotifyWx(WxPayData notifyData, out WxPayData res)
        {
            res = null;
            return false;
        }
    }
}

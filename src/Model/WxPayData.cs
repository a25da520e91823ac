/*
 * Holds WeChat Pay style key/value parameters in one map sorted by ordinal key. The map can be
 * filled from XML or from a JSON object and written back out as XML. Whichever source is read, a
 * key that appears again overwrites the earlier value, and ToXml writes the parameters in key
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using MedicalManage.Common.Serialize;

namespace MedicalManage.Controller.QRPay.Model
{
    /// <summary>
    /// 微信支付通知与应答的数据（按参数名排序）
    /// </summary>
    public class WxPayData
    {
        /// <summary>
        /// Ordinal ordering compares character codes, so "Sign" sorts before "appid" because
        /// uppercase letters have lower codes.
        /// </summary>
        private readonly SortedDictionary<string, object> m_values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        /// <summary>
        /// 设置参数值
        /// </summary>
        public void SetValue(string key, object value)
        {
            m_values[key] = value;
        }

        /// <summary>
        /// 取参数值，参数不存在时为 null
        /// </summary>
        public object GetValue(string key)
        {
            object value;
            m_values.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// 参数是否已设置
        /// </summary>
        public bool IsSet(string key)
        {
            // A key that was set to null counts as not set.
            return GetValue(key) != null;
        }

        /// <summary>
        /// 读入 xml：根节点下每个元素为一个参数
        /// </summary>
        public void FromXml(string xml)
        {
            SafeXmlDocument doc = new SafeXmlDocument();
            doc.LoadXml(xml);
            // ChildNodes holds every node type, so a comment under the root would be stored under
            // the name "#comment". Nested markup is flattened into its text.
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                SetValue(node.Name, node.InnerText);
            }
        }

        /// <summary>
        /// 输出 xml：&lt;xml&gt; 下每个参数一个元素，值放在 CDATA 中
        /// </summary>
        public string ToXml()
        {
            StringBuilder xml = new StringBuilder("<xml>");
            foreach (KeyValuePair<string, object> pair in m_values)
            {
                // A null value gives an empty element, <k><![CDATA[]]></k>, because AppendFormat
                // prints null as an empty string. Any other value is written through its ToString.
                xml.AppendFormat("<{0}><![CDATA[{1}]]></{0}>", pair.Key, pair.Value);
            }
            return xml.Append("</xml>").ToString();
        }

        /// <summary>
        /// 读入 json 对象：每个字段为一个参数
        /// </summary>
        public void FromJson(string json)
        {
            // Json.NET turns nested objects and arrays into JToken values and numbers into long or
            // double. Unlike after FromXml, the stored values are therefore not always strings.
            foreach (KeyValuePair<string, object> pair in NewtonJsonHelper.Convert<Dictionary<string, object>>(json, null))
            {
                SetValue(pair.Key, pair.Value);
            }
        }
    }
}

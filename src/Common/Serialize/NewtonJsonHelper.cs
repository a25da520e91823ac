using Newtonsoft.Json;

namespace MedicalManage.Common.Serialize
{
    /// <summary>
    /// JSON 序列化帮助类（Newtonsoft.Json）
    /// </summary>
    public static class NewtonJsonHelper
    {
        /// <summary>
        /// JSON 字符串转换为对象
        /// </summary>
        public static T Convert<T>(string json, JsonSerializerSettings settings)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>
        /// 对象序列化为 JSON 字符串
        /// </summary>
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }

    /// <summary>
    /// 序列化帮助类
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>
        /// 对象序列化为 JSON 字符串
        /// </summary>
        public static string Serialize(object value)
        {
            return NewtonJsonHelper.Serialize(value);
        }
    }
}

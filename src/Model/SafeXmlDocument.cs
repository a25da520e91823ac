using System.Xml;

namespace MedicalManage.Controller.QRPay.Model
{
    /// <summary>
    /// 为了存储xml文档类型，XmlDocument 类用于表示 XML 文档
    /// Xml 文档以树型结构来组织，XmlDocument 中的每个节点都以类的形式来表示
    /// 安全xml文档
    /// </summary>
    public class SafeXmlDocument : XmlDocument
    {
        public SafeXmlDocument()
        {
             // A null resolver stops external entities and DTDs from being fetched while loading.
             XmlResolver = null;
        }
    }
}

// 各文件引用、但本项目未从中使用任何类型的命名空间
namespace MedicalManage.Common.Exceptions { }
namespace MedicalManage.Common.Helper { }
namespace MedicalManage.Common.Xml { }
namespace PayLib.Entity.WeChatCityCare.Entity { }

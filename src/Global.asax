<%@ Application Inherits="MedicalManage.Controller.QRPay.WebApiApplication" Language="C#" %>

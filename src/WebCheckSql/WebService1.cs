using System.Data;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PrideNex.WebCheckSql
{
    /// <summary>
    /// SOAP 1.1 client of the screening web service (namespace http://tempuri.org/). Url is set
    /// by the caller from the WebService setting.
    /// </summary>
    [WebServiceBinding(Name = "WebService1Soap", Namespace = "http://tempuri.org/")]
    public class WebService1 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Tables[0] has the columns json and warning: the screening result of one patient's visit.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetCheckSql", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetCheckSql(string patient_id, string visit_id, string patient_type)
        {
            object[] results = Invoke("GetCheckSql", new object[] { patient_id, visit_id, patient_type });
            return (DataSet)results[0];
        }

        /// <summary>
        /// Tables[0] has the columns point_dept_code, point_doctor_code and point_yaoping_code:
        /// the focus lists of dept_sta ("zy" or "mz").
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetFocusOn", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public DataSet GetFocusOn(string dept_sta)
        {
            object[] results = Invoke("GetFocusOn", new object[] { dept_sta });
            return (DataSet)results[0];
        }
    }
}

// Stand-in for the screening web service (WebCheckSql, SOAP 1.1, namespace http://tempuri.org/),
// which this machine does not have. It answers GetCheckSql and GetFocusOn over HttpListener with
// DataSets filtered from a DataSet XML data file that the tester edits: table CheckSql (patient_id,
// visit_id, patient_type, json, warning) and table FocusOn (dept_sta, point_dept_code,
// point_doctor_code, point_yaoping_code).
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace PrideNex.Stubs
{
    /// <summary>
    /// Start runs a single background thread that answers requests one at a time until the listener
    /// stops. Answer takes the first element inside the SOAP Body as the call and selects its rows
    /// through Select, which yields an empty table when the data file lacks the table. Write wraps
    /// the DataSet, or a soap:Fault with status 500 on any exception, in an envelope.
    /// </summary>
    public class WebCheckSqlServer
    {
        const string Tempuri = "http://tempuri.org/";
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly HttpListener listener = new HttpListener();
        readonly string dataFile;
        readonly TextWriter log;

        public WebCheckSqlServer(int port, string dataFile, TextWriter log)
        {
            this.dataFile = dataFile;
            this.log = TextWriter.Synchronized(log);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "checksql.xml");
            new WebCheckSqlServer(port, file, Console.Out).Start();
            Console.WriteLine("WebCheckSql stand-in on http://127.0.0.1:" + port + "/ with " + file);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    Answer(context);
                }
            }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext context)
        {
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement call = (XmlElement)request.GetElementsByTagName("Body", SoapNs)[0].SelectSingleNode("*");
                // The data file is read on each call, so the tester's edits count at once.
                DataSet data = new DataSet();
                data.ReadXml(dataFile);
                DataSet result;
                if (call.LocalName == "GetCheckSql")
                    result = Select(data.Tables["CheckSql"], "patient_id = '{0}' AND visit_id = '{1}' AND patient_type = '{2}'",
                        new[] { Arg(call, "patient_id"), Arg(call, "visit_id"), Arg(call, "patient_type") }, "json", "warning");
                else if (call.LocalName == "GetFocusOn")
                    result = Select(data.Tables["FocusOn"], "dept_sta = '{0}'", new[] { Arg(call, "dept_sta") },
                        "point_dept_code", "point_doctor_code", "point_yaoping_code");
                else
                    throw new InvalidOperationException("unknown method " + call.LocalName);
                log.WriteLine(call.LocalName + ": " + result.Tables[0].Rows.Count + " row(s)");
                Write(context, 200, writer =>
                {
                    writer.WriteStartElement(call.LocalName + "Response", Tempuri);
                    writer.WriteStartElement(call.LocalName + "Result", Tempuri);
                    result.WriteXmlSchema(writer);
                    result.WriteXml(writer, XmlWriteMode.DiffGram);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                });
            }
            catch (Exception e)
            {
                log.WriteLine(e.Message);
                Write(context, 500, writer =>
                {
                    writer.WriteStartElement("soap", "Fault", SoapNs);
                    writer.WriteElementString("faultcode", "soap:Server");
                    writer.WriteElementString("faultstring", e.Message);
                    writer.WriteEndElement();
                });
            }
        }

        static string Arg(XmlElement call, string name)
        {
            XmlNode node = call.SelectSingleNode("*[local-name()='" + name + "']");
            return node == null ? "" : node.InnerText.Replace("'", "''");
        }

        /// <summary>The rows of table that fit filter, with only the named columns.</summary>
        static DataSet Select(DataTable table, string filter, string[] values, params string[] columns)
        {
            DataSet result = new DataSet("NewDataSet");
            DataTable selected = new DataTable("Table");
            foreach (string column in columns)
                selected.Columns.Add(column);
            if (table != null)
                foreach (DataRow row in table.Select(string.Format(filter, values)))
                    selected.Rows.Add(Array.ConvertAll(columns, c => (object)row[c]));
            result.Tables.Add(selected);
            return result;
        }

        static void Write(HttpListenerContext context, int status, Action<XmlWriter> body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartElement("soap", "Envelope", SoapNs);
                writer.WriteStartElement("soap", "Body", SoapNs);
                body(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            context.Response.Close();
        }
    }
}

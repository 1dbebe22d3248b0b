/*
 * Screens a patient's prescriptions in a borderless WinForms dialog and then exchanges
 * pipe-delimited, gb2312-encoded text messages with a review server over TCP. Load calls DoCheck,
 * which fetches screening rows from a web service, turns each drug result into a row of dt and a
 * result control, and, when the ini "opencheck" value is "1", sends a 104 message. Depending on
 * the reply, it then runs a focus-list check or a 101 exchange that starts a countdown.
 * StartSocketClient opens one connection per message array and sends the elements in order,
 * reading one reply after most of them. It reacts by setting the static IsClose flag or the static
 * _time limit, or by closing the dialog through GetJsonValue. btnCheck, btnBack and timer1 drive
 * the rest of the exchange, and every step is logged to a per-day file.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Data;
using PrideNex.WebCheckSql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PrideNex
{
    /// <summary>
    /// Callers read the outcome from DialogResult. It is OK when GetJsonValue sees "1" in a reply's
    /// second field, when no focus list matches, when the countdown runs out or when the exchange
    /// throws. It is Cancel whenever btnBack_Click runs while IsClose is not "1", or when the
    /// obsarixDisagree choice is cancelled.
    /// </summary>
    public class obsarixInfo : Form
    {
        /// <summary>
        /// Hisname must not be null, since ToString is called on it. Each code list pairs with a
        /// name list by index (DeptCodeList with DeptNameList, and so on), and DoCheck relies on
        /// that pairing when it reports a focus match.
        /// </summary>
        public obsarixInfo(string patient_id, string clinic_no, string visit_id, string patient_type, string Hisname, string deptcode, ArrayList DeptCodeList, ArrayList doctorCodeList, ArrayList uniqueCodeList, ArrayList DeptNameList, ArrayList doctorNameList, ArrayList uniqueNameList)
        {
            patientId = patient_id;
            clinicNo = clinic_no;
            visitId = visit_id;
            patientType = patient_type;
            hisName = Hisname.ToString();
            deptCode = deptcode;
            DeptCode = DeptCodeList;
            DoctorCode = doctorCodeList;
            UniqueCode = uniqueCodeList;
            DeptName = DeptNameList;
            DoctorName = doctorNameList;
            UniqueName = uniqueNameList;
            // The review state is static, so each new dialog starts it afresh.
            IsClose = "0";
            _time = 0;
            Json = string.Empty;
            Warning = string.Empty;
            InitializeComponent();
        }
        /// <summary>
        /// The date is fixed when the dialog is created, so a dialog left open past midnight keeps
        /// writing to the file named for the day it opened.
        /// </summary>
        string path = AppDomain.CurrentDomain.BaseDirectory + @"checklog\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
        IniFile Ini = new IniFile(AppDomain.CurrentDomain.BaseDirectory + "PrideNex.ini");
        /// <summary>
        /// Collects one row per screen result across all rows from the web service; the focus-list
        /// check in DoCheck runs only when it stays empty.
        /// </summary>
        DataTable dt = new DataTable();
        private string patientId;
        private string clinicNo;
        private string visitId;
        private string hisName;
        private string patientType;
        private string deptCode;
        /// <summary>
        /// Each name list must be at least as long as its code list, because a match at index i
        /// reads the name at that same index.
        /// </summary>
        private ArrayList DeptCode;
        private ArrayList DoctorCode;
        private ArrayList UniqueCode;
        private ArrayList DeptName;
        private ArrayList DoctorName;
        private ArrayList UniqueName;
        /// <summary>
        /// Remaining countdown: GetTime sets it from a 101 reply, and timer1_Tick lowers it by one
        /// second per tick.
        /// </summary>
        private TimeSpan tspan;
        /// <summary>
        /// Static text that GetJsonValue appends after the obsarixDisagree answer.
        /// </summary>
        private static string ts;

        #region ObsarixInfo_Load
        /// <summary>
        /// Load fires before the form is first shown, so the screening and the first network
        /// exchanges finish before the user sees the dialog. Without a patient id, only the message
        /// box appears.
        /// </summary>
        public void ObsarixInfo_Load(object sender, EventArgs e)
        {
            lbtitle.Text = "审方";
            if (string.IsNullOrEmpty(patientId))
            {
                MessageBox.Show("没有数据");
            }
            else
                DoCheck(patientId, clinicNo, visitId, patientType);
        }
        #endregion

        #region 审方
        /// <summary>
        /// 审方
        /// </summary>
        /// <param name="patient_id">病人ID</param>
        /// <param name="clinic_no">门诊号</param>
        /// <param name="visit_id">次数</param>
        /// <param name="patient_type">类型</param>
        public void DoCheck(string patient_id, string clinic_no, string visit_id, string patient_type)
        {
            try
            {
                WebService1 ws = new WebService1();
                // Every call goes to the address stored under WebService in the ini file.
                ws.Url = Ini.ReadString("WebService", "value", "");

                // The columns go onto the instance table, so DoCheck can run only once per dialog.
                // A second call would throw on the duplicate column names and end in the catch
                // below.
                dt.Columns.Add("drugname");
                dt.Columns.Add("ModuleName");
                dt.Columns.Add("Warning");
                dt.Columns.Add("Severity");
                dt.Columns.Add("SlCode");
                dt.Columns.Add("Abstract");

                string connStr = "";
                string sqlst = Ini.ReadString("sql", "value", "");
                string userid = Ini.ReadString("userid", "value", "");
                string password = Ini.ReadString("password", "value", "");

                string openCheck = Ini.ReadString("opencheck", "value", "");

                connStr = "Data Source  =" + sqlst + ";Initial Catalog = PASSPRDB;User ID = " + userid + "; Password = " + password + ";";
                DataTable dtCheck = new DataTable();
                DataTable dtOffice = new DataTable();
                DataTable dtPoint = new DataTable();
                // Type "2" is looked up by clinic number; every other type is looked up by visit
                // id.
                if (patient_type == "2")
                {
                    dtCheck = ws.GetCheckSql(patient_id, clinic_no, patient_type).Tables[0];
                }
                else
                {
                    dtCheck = ws.GetCheckSql(patient_id, visit_id, patient_type).Tables[0];
                }

                // Each row's warning column is a JSON object whose property values are JSON array
                // text of drugs. Each drug's ScreenResults is JSON array text again, and each of
                // its entries becomes one dt row. For example, one property holding two drugs with
                // three results and one result adds four rows.
                for (int i = 0; i < dtCheck.Rows.Count; i++)
                {
                    // These are overwritten on every row, so after the loop they hold the last
                    // row's text. The 104, 102|11 and 102|22 messages carry that text.
                    Json = dtCheck.Rows[i]["json"].ToString().Trim();
                    Warning = dtCheck.Rows[i]["warning"].ToString().Trim();
                    // This parse sits outside the inner try, so a warning value that is not a JSON
                    // object ends the whole check in the outer catch.
                    JObject jsonObj = JObject.Parse(dtCheck.Rows[i]["warning"].ToString().Trim());
                    string[] mvalue = jsonObj.Properties().Select(item => item.Value.ToString()).ToArray();
                    for (int j = 0; j < mvalue.Length; j++)
                    {
                        try
                        {
                            // Turns the named non-breaking-space entity into its numeric form
                            // before the text is parsed.
                            string rs2 = mvalue[j].Replace("&nbsp", "&#160");
                            // A value that is not a JSON array fails the cast and is skipped by
                            // the empty catch below.
                            JArray jsonArray = (JArray)JsonConvert.DeserializeObject(rs2);
                            foreach (JObject jd in jsonArray)
                            {
                                string drugname = jd["DrugName"].ToString();
                                // Works whether ScreenResults holds array text or a nested array,
                                // since ToString yields parseable JSON in both cases.
                                string ScreenResults = jd["ScreenResults"].ToString();
                                JArray jsonArray2 = (JArray)JsonConvert.DeserializeObject(ScreenResults);
                                foreach (JObject jd2 in jsonArray2)
                                {
                                    DataRow dr = dt.NewRow();
                                    dr["drugname"] = drugname;
                                    dr["ModuleName"] = jd2["ModuleName"].ToString();
                                    dr["Warning"] = jd2["Warning"].ToString();
                                    dr["Severity"] = jd2["Severity"].ToString();
                                    dr["SlCode"] = jd2["SlCode"].ToString();
                                    dr["Abstract"] = jd2["Abstract"].ToString();
                                    dt.Rows.Add(dr);
                                }
                            }
                        }
                        catch
                        {

                        }

                    }

                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Adds one result control per dt row, in dt order.
                    createQuestPanel(dt.Rows[i]["Abstract"].ToString(), dt.Rows[i]["Warning"].ToString(), dt.Rows[i]["drugname"].ToString(), dt.Rows[i]["ModuleName"].ToString(), dt.Rows[i]["Severity"].ToString(), dt.Rows[i]["SlCode"].ToString());
                }

                // When opencheck is not "1", nothing is sent and btnCheck is hidden. A later
                // btnBack click still goes through the withdraw path, because IsClose remains "0".
                if (openCheck == "1")
                {
                    // The 104 message has an empty second field. "exit$" is only a stop marker and
                    // is never sent; it holds json[1] until a 104 reply puts a 105 message there.
                    string[] json = { "104||" + Json + "|" + Warning + "|$", "exit$" };
                    StartSocketClient(json);

                    // IsClose is static and starts as "0". Only a "104|1" reply sets it to "2" and
                    // lets the dialog continue. Any other outcome, including a failed connect,
                    // ends the dialog here through btnBack_Click.
                    if (IsClose == "1" || IsClose == "0")
                    {
                        btnBack_Click(null, null);
                        return;
                    }


                    string deptSta = "";
                    // Type "1" selects the "zy" focus list and anything else "mz". The same value
                    // is sent in the 101 message below.
                    if (patientType == "1")
                    {
                        deptSta = "zy";
                    }
                    else
                    {
                        deptSta = "mz";
                    }

                    bool AllowFocus = false;

                    // The focus check runs only when screening produced no rows. When there are
                    // results, the code goes straight to the 101 step.
                    if (dt.Rows.Count == 0)
                    {
                        dtPoint = ws.GetFocusOn(deptSta).Tables[0];
                        if (!AllowFocus)
                        {

                            for (int i = 0; i < DeptCode.Count; i++)
                            {
                                // LIKE with % on both sides matches the code anywhere in
                                // point_dept_code, so code 03 also matches a value containing
                                // 0301. Single quotes are doubled to keep the filter expression
                                // valid. The first match appends a note to the title and stops the
                                // search.
                                DataRow[] result = dtPoint.Select(" point_dept_code like ('%" + DeptCode[i].ToString().Replace("'", "''") + "%')");
                                if (result.Count() > 0)
                                {
                                    AllowFocus = true;
                                    lbtitle.Text = lbtitle.Text + ":本科室-" + DeptName[i].ToString() + "为重点关注科室,需要药师审核";
                                    break;
                                }
                            }
                        }
                        if (!AllowFocus)
                        {
                            // Doctor codes are checked only when no department matched, and drug
                            // codes only when neither matched; each reads its name at the same
                            // index.
                            for (int i = 0; i < DoctorCode.Count; i++)
                            {
                                DataRow[] result = dtPoint.Select(" point_doctor_code like ('%" + DoctorCode[i].ToString().Replace("'", "''") + "%')");
                                if (result.Count() > 0)
                                {
                                    AllowFocus = true;
                                    lbtitle.Text = lbtitle.Text + ":本医生-" + DoctorName[i].ToString() + "为重点关注医师,需要药师审核";
                                    break;
                                }
                            }
                        }
                        if (!AllowFocus)
                        {
                            for (int i = 0; i < UniqueCode.Count; i++)
                            {
                                DataRow[] result = dtPoint.Select(" point_yaoping_code like ('%" + UniqueCode[i].ToString().Replace("'", "''") + "%')");
                                if (result.Count() > 0)
                                {
                                    AllowFocus = true;
                                    lbtitle.Text = lbtitle.Text + ":本药品-" + UniqueName[i].ToString() + "为重点关注药品,需要药品审核";
                                    break;
                                }
                            }
                        }

                        if (!AllowFocus)
                        {
                            // No list matched, so the dialog closes as OK without any further
                            // exchange.
                            DialogResult = DialogResult.OK;
                            Dispose();
                            Close();
                        }
                    }
                    // The 101 request goes out only while btnCheck is still visible. Its reply
                    // sets _time and starts the countdown through GetTime.
                    if (btnCheck.Visible)
                    {
                        string[] json1 = { "101|" + deptSta + "|" + deptCode + "|$", "exit$" };
                        StartSocketClient(json1);
                    }
                }
                else
                {
                    btnCheck.Visible = false;
                }
            }

            catch (Exception E)
            {
                // Failures from the web service, the JSON parse or the focus lookup only show
                // their message, and the dialog stays open.
                MessageBox.Show(E.Message);
            }
        }

        #region Create TextBox
        private void createQuestPanel(string Abstract, string Warning, string drugname, string ModuleName, string Severity, string SlCode)
        {
            try
            {
                UserControl2 ul = new UserControl2();
                ul.Abstract = Abstract;
                ul.Warning = Warning;
                ul.drugname = drugname;
                ul.ModuleName = ModuleName;
                ul.Severity = Severity;
                ul.SlCode = SlCode;
                ul.Dock = DockStyle.Top;
                Pan_Naire.Controls.Add(ul);
            }
            catch (Exception E)
            {
                // A result control that fails to build is logged and left out of the panel; the
                // other controls are still added.
                LogFile.WriteLog(path, E.Message);
            }
        }
        #endregion

        #region Socket方法1
        /// <summary>
        /// Asynchronous form of the exchange. It connects only when a message containing "101|"
        /// comes up, so the array must start with such a message; otherwise the first Send runs on
        /// an unconnected socket and ends in the console catch. For each message it sends and waits
        /// on sendDone, then receives and waits on receiveDone. It stops at an element equal to
        /// "105|".
        /// </summary>
        private void StartClient(string[] json)
        {
            try
            {
                string ip = Ini.ReadString("IP", "value", "");
                // Accepts a host name or an address and uses the first address returned.
                IPHostEntry ipAddress = Dns.Resolve(ip);
                IPAddress ipAdd = ipAddress.AddressList[0];
                IPEndPoint ipe = new IPEndPoint(ipAdd, int.Parse(Ini.ReadString("Port", "value", "").Trim()));
                Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                foreach (string j in json)
                {
                    if (j == "105|")
                    {
                        break;
                    }
                    if (j.Contains("101|") == true)
                    {
                        LogFile.WriteLog(path, "正在连接：" + Ini.ReadString("IP", "value", ""));
                        sender.BeginConnect(ipe, new AsyncCallback(ConnectCallback), sender);
                        connectDone.WaitOne();
                        LogFile.WriteLog(path, "连接成功：" + Ini.ReadString("IP", "value", ""));
                    }

                    Send(sender, j);
                    sendDone.WaitOne();
                    LogFile.WriteLog(path, j);

                    Receive(sender);
                    receiveDone.WaitOne();
                    LogFile.WriteLog(path, response);
                    if (response.Contains("101|") == true)
                    {
                        // Starts the countdown from the response's fourth field, then clears the
                        // response so that text is not seen again.
                        GetTime(response);
                        response = string.Empty;
                    }
                }
            }
            catch (Exception E)
            {
                Console.WriteLine(E.ToString());
            }
        }

        /// <summary>
        /// On success it signals the wait in StartClient. On failure it only logs, and connectDone
        /// is not set.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket Client = (Socket)ar.AsyncState;
                Client.EndConnect(ar);
                connectDone.Set();
            }
            catch (Exception E)
            {
                LogFile.WriteLog(path, E.Message);
            }
        }

        private void Receive(Socket client)
        {
            try
            {

                StateObject state = new StateObject();
                state.workSocket = client;
                // ReceiveCallback continues the read into the same state object.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception E)
            {
                LogFile.WriteLog(path, E.Message);
            }
        }

        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;
                int read = client.EndReceive(ar);
                // Each chunk is appended and another receive is started at once. response then
                // holds all text so far, and receiveDone is set after the first chunk, so response
                // can keep growing after StartClient resumes.
                if (read > 0)
                {
                    state.sb.Append(Encoding.GetEncoding("gb2312").GetString(state.buffer, 0, read));
                    client.BeginReceive(state.buffer, 0, StateObject.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), state);
                    response = state.sb.ToString();
                    receiveDone.Set();
                }
                else
                {
                    // When the peer closes, response is replaced only if more than one character
                    // has accumulated.
                    if (state.sb.Length > 1)
                    {
                        response = state.sb.ToString();
                    }
                    receiveDone.Set();
                }
            }
            catch (Exception E)
            {
                LogFile.WriteLog(path, E.Message);
            }
        }

        private void Send(Socket client, string data)
        {
            // Both directions use the gb2312 code page, so the server must use the same one.
            byte[] byteData = Encoding.GetEncoding("gb2312").GetBytes(data);
            client.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), client);
        }

        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndSend(ar);
                sendDone.Set();
            }
            catch (Exception E)
            {
                LogFile.WriteLog(path, E.Message);
            }
        }

        /// <summary>
        /// ReceiveCallback writes response on a pool thread, and StartClient reads it after
        /// receiveDone. Json and Warning are static and shared by every open dialog; the
        /// constructor clears them.
        /// </summary>
        private static string response = string.Empty;
        private static string Json = string.Empty;
        private static string Warning = string.Empty;
        /// <summary>
        /// These events link the three callbacks to the waits in StartClient.
        /// </summary>
        private static ManualResetEvent connectDone = new ManualResetEvent(false);
        private static ManualResetEvent sendDone = new ManualResetEvent(false);
        private static ManualResetEvent receiveDone = new ManualResetEvent(false);
        #endregion

        #region Socket方法2
        /// <summary>
        /// Opens one blocking TCP connection to the ini IP and Port, then walks json in order. Each
        /// element is sent as gb2312 bytes and, unless a rule below stops first, one reply is read
        /// and classified. A 102 or 104 reply rewrites json[1], so later sends depend on earlier
        /// replies. The loop ends at "exit$", at a break, or when an exception moves control to the
        /// catch.
        /// </summary>
        private void StartSocketClient(string[] json)
        {
            Stateobject stobj = new Stateobject();
            try
            {
                // Parse needs a literal address; a host name throws and is handled by the outer
                // catch.
                IPAddress ipAddress = IPAddress.Parse(Ini.ReadString("IP", "value", ""));//接受远程IP，实例化IPAddress
                IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, int.Parse(Ini.ReadString("Port", "value", "").Trim()));//将地址绑定到网络终结点上
                stobj.data = new byte[1024];
                stobj.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    LogFile.WriteLog(path, "正在连接：" + ipAddress);
                    stobj.socket.Connect(ipEndPoint);//连接指定的网络终结点
                    LogFile.WriteLog(path, "连接完成：" + ipAddress);
                }
                catch (SocketException)
                {
                    // A failed connect leaves IsClose unchanged, hides btnCheck and changes the
                    // back button image, and the caller decides what happens next.
                    stobj.socket.Close();
                    btnCheck.Visible = false;
                    btnBack.BackgroundImage = PrideNex.Properties.Resources.关闭;
                    return;
                }
                for (int i = 0; i < json.Length; i++)
                {
                    stobj.data = Encoding.GetEncoding("gb2312").GetBytes(json[i]);
                    // While no time limit is set, a message containing "102|1|" is not sent; the
                    // dialog closes as OK at once.
                    if (json[i].Contains("102|1|") == true && _time <= 0)
                    {
                        GetJsonValue("102|1");
                        break;
                    }


                    // "exit$" marks the end of the array and is never written to the socket.
                    if (json[i] == "exit$")
                    {
                        break;
                    }

                    stobj.socket.Send(stobj.data, stobj.data.Length, SocketFlags.None);
                    LogFile.WriteLog(path, json[i]);
                    // A fresh 1024-byte buffer receives the reply.
                    stobj.data = new byte[1024];
                    // After a 103|0 answer is sent, no reply is read and the dialog closes as OK.
                    if (json[i].Contains("103|0") == true)
                    {
                        GetJsonValue("102|1");
                        break;
                    }

                    // The 105 message is sent without reading a reply. IsClose "1" makes DoCheck
                    // close the dialog as OK through btnBack_Click.
                    if (json[i].Contains("105|") == true)
                    {
                        IsClose = "1";
                        break;
                    }
                    // The 102|22 withdrawal is sent without waiting for a reply.
                    if (json[i].Contains("102|22") == true)
                    {
                        break;
                    }
                    // Both buttons stay hidden while the server reviews; a later 102 reply shows
                    // them again.
                    if ((json[i].Contains("102|11|") == true) || (json[i].Contains("103|") == true))
                    {
                        lbtitle.Focus();//焦点交给lb解决闪烁问题
                        btnCheck.Visible = false;
                        btnBack.Visible = false;
                    }

                    #region 超时时间

                    if (_time > 0)
                    {
                        // The limit is in seconds, so a _time of 30 gives a 30000 ms timeout. At 0
                        // the new socket keeps its default timeout, and Receive waits until data
                        // arrives or the peer closes.
                        stobj.socket.ReceiveTimeout = _time * 1000;
                    }

                    stobj.recv = 0;
                    Action<string> at = stobj.ReceiveData;
                    AsyncCallback acb = delegate { };
                    // EndInvoke right after BeginInvoke blocks the UI thread until ReceiveData
                    // returns, so this acts as one synchronous Receive of at most 1024 bytes.
                    IAsyncResult iat = at.BeginInvoke("", acb, "");
                    at.EndInvoke(iat);
                    #endregion

                    // Only the bytes received are decoded. When the peer closed, recv is 0, the
                    // text is empty and none of the branches below match.
                    stringData = Encoding.GetEncoding("gb2312").GetString(stobj.data, 0, stobj.recv);

                    // A reply is classified by the first of "101|", "102|" and "104" it contains,
                    // in that order.
                    if (stringData.Contains("101|"))
                    {
                        // Text before "101" is dropped and field 3 is read as an integer. For
                        // example, "x101|mz|01|30|$" gives _time 30. A non-numeric field throws
                        // and ends in the catch.
                        stringData = stringData.Substring(stringData.IndexOf("101"));
                        string[] strnum = stringData.Split('|');
                        _time = int.Parse(strnum[3]);
                        // With no time left, review is skipped and the back button closes as OK.
                        // GetTime still starts the timer, so its first tick closes the dialog
                        // about a second later.
                        if (_time <= 0)
                        {
                            btnCheck.Visible = false;
                            btnBack.BackgroundImage = PrideNex.Properties.Resources.关闭;
                            IsClose = "1";
                        }

                        GetTime(stringData);
                    }

                    else if (stringData.Contains("102|"))
                    {
                        btnCheck.Visible = true;
                        btnBack.Visible = true;
                        // GetJsonValue returns "1" or "0" only after it has already closed the
                        // dialog, so the loop just stops.
                        string value = GetJsonValue(stringData);
                        if (value == "1" || value == "0")
                        {
                            break;
                        }

                        // json[1] is overwritten whatever i is. If json[i] then contains "103|"
                        // (at i = 1 that is the new answer itself), i-- makes the next pass send
                        // json[1] again. The chain of 102 replies and 103 answers repeats until a
                        // reply carries "1", the user cancels, or a 103|0 is sent.
                        json[1] = value;
                        if (json[i].Contains("103|") == true)
                        {
                            i--;
                        }
                    }

                    else if (stringData.Contains("104"))
                    {
                        // "104|1" sets IsClose to "2" so DoCheck goes on to the focus and 101
                        // steps. Any other 104 reply needs at least six '|' fields. Fields 2 to 5,
                        // plus the value from obsarixAutomatic, form a 105 message in json[1]. In
                        // DoCheck's call json[1] was "exit$", so the 105 is sent on the next pass.
                        if(stringData.Contains("104|1"))
                        {
                            IsClose = "2";///单方式审方
                            break;
                        }
                        obsarixAutomatic yb = new obsarixAutomatic();
                        string[] ResV = stringData.Split('|');
                        if (yb.ShowDialog() == DialogResult.OK)
                        {
                            json[1] = "105|" + ResV[2] + "|" + ResV[3] + "|" + ResV[4] + "|" + ResV[5] + "|" + yb.value + "$";
                        }
                        else
                        {
                            IsClose = "0";///强制关闭
                            break;
                        }
                    }


                    // Every reply is logged, including empty or unrecognised ones, before the next
                    // element is sent.
                    LogFile.WriteLog(path, stringData);
                }
                // Shuts the connection down both ways after a break or "exit$"; the early return
                // on a failed connect closes the socket itself.
                stobj.socket.Shutdown(SocketShutdown.Both);//禁止send 和Receive 方法
                stobj.socket.Close();
            }
            catch (Exception E)
            {
                LogFile.WriteLog(path, E.ToString());
                if (stobj.socket != null)
                    stobj.socket.Close();
                // Any exception in this method ends up here and is treated as a pass. This
                // includes a bad IP, a receive timeout or a malformed reply. GetJsonValue("102|1")
                // sets DialogResult OK and closes the dialog, and IsClose "1" tells the caller so.
                IsClose = "1";
                GetJsonValue("102|1");
            }
        }
        /// <summary>
        /// These statics are shared by every instance of the dialog. The constructor resets _time and
        /// IsClose for each new dialog.
        /// </summary>
        private static string stringData = string.Empty;
        private static int _time = 0;
        private static string IsClose = "0";
        private ManualResetEvent TimeoutObject = new ManualResetEvent(false);

        private delegate void SetTextCallBack(string[] text);

        private void CallBackMethod(IAsyncResult asyncresult)
        {
            TimeoutObject.Set();
        }

        /// <summary>
        /// Holds the socket, a receive buffer and the byte count of the last Receive. ReceiveData
        /// ignores its argument and makes one blocking Receive into data.
        /// </summary>
        class Stateobject
        {
            public Socket socket;
            public byte[] data;
            public int recv;
            public void ReceiveData(string t)
            {
                this.recv = this.socket.Receive(this.data);
            }
        }
        #endregion

        #region 得到时间
        /// <summary>
        /// The fourth '|' field is the number of seconds; "101|mz|01|30|$" gives 30. A shorter
        /// reply or a non-numeric field throws back to the caller.
        /// </summary>
        private void GetTime(string time)
        {
            string[] str = time.Split('|');
            int time_out = int.Parse(str[3]);
            tspan = new TimeSpan(0, 0, time_out);
            timer1.Interval = 1000;
            timer1.Enabled = true;
        }
        #endregion

        #endregion

        #region button
        /// <summary>
        /// Sends 102|11 with the screening text and hides both buttons while waiting. A 102 reply
        /// either closes the dialog through GetJsonValue or replaces the "103" placeholder in
        /// json[1] with the user's answer, which is sent next on the same connection.
        /// </summary>
        private void btnCheck_Click(object sender, EventArgs e)
        {
            string[] json = { "102|11|" + Json + "|" + Warning + "|$", "103", "exit$" };
            StartSocketClient(json);
        }

        public void myStaticThreadMethod()
        {
        }

        /// <summary>
        /// With 30 seconds, the first tick shows 29 and the 30th shows 0. The 31st tick closes the
        /// dialog as OK and logs it.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (tspan.TotalSeconds <= 0)
            {
                LogFile.WriteLog(path, "超时通过");
                timer1.Enabled = false;
                DialogResult = DialogResult.OK;
                Close();
                base.Dispose();
            }
            else
            {
                tspan = tspan.Subtract(new TimeSpan(0, 0, 1));
                lbTime.Text = ((int)tspan.TotalSeconds).ToString() + "秒";
            }
        }

        /// <summary>
        /// value must contain '|' with a field at index 1, or Split indexing throws. A "1" in that
        /// field closes as OK and returns "1". Otherwise the choice in obsarixDisagree is returned
        /// as a 103 message. If that dialog is cancelled, a 102|22 withdrawal is sent on a new
        /// connection, the dialog closes as Cancel, and "0" is returned.
        /// </summary>
        private string GetJsonValue(string value)
        {
            string[] val = value.Split('|');
            if (val[1] == "1")
            {
                DialogResult = DialogResult.OK;
                Dispose();
                Close();
                return "1";
            }
            else
            {
                // The raw reply goes to obsarixDisagree. Its value103 answer becomes the next
                // message StartSocketClient sends.
                obsarixDisagree am = new obsarixDisagree();
                am.value = value;
                am.Owner = Owner;
                if (am.ShowDialog() == DialogResult.OK)
                {
                    return am.value103 + "|" + ts + "|$";
                }
                else
                {
                    string[] json1 = { "102|22|" + Json + "|" + Warning + "|$" };
                    // The withdrawal runs on a new connection, nested inside the running
                    // StartSocketClient call. That outer loop then stops when it sees "0".
                    StartSocketClient(json1);
                    DialogResult = DialogResult.Cancel;
                    Close();
                    base.Dispose();
                    return "0";
                }
            }

        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // IsClose "1" means the exchange already ended in a pass, so nothing is sent.
            if (IsClose == "1")
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                string[] json1 = { "102|22|" + Json + "|" + Warning + "|$" };
                // The 102|22 withdrawal carries the screening text. If its connection fails, the
                // dialog still closes as Cancel.
                StartSocketClient(json1);
                DialogResult = DialogResult.Cancel;
            }
            
            Close();
            base.Dispose();
        }

        private IContainer components = null;

        /// <summary>
        /// Releases the components container, which owns timer1, before the base form disposes its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
         
        /// <summary>
        /// Pan_Naire is added first so it is docked last and fills the space between the top title
        /// panel and the bottom button panel. The form has no border, so btnBack and the other
        /// closing paths are the only ways out of it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbTime = new System.Windows.Forms.Label();
            this.lbtitle = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnCheck = new System.Windows.Forms.Button();
            this.btnBack = new System.Windows.Forms.Button();
            this.Pan_Naire = new System.Windows.Forms.Panel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.MenuHighlight;
            this.panel1.BackgroundImage = global::PrideNex.Properties.Resources._11;
            this.panel1.Controls.Add(this.lbTime);
            this.panel1.Controls.Add(this.lbtitle);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(690, 40);
            this.panel1.TabIndex = 0;
            // 
            // lbTime
            // 
            this.lbTime.AutoSize = true;
            this.lbTime.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Bold);
            this.lbTime.ForeColor = System.Drawing.Color.White;
            this.lbTime.Location = new System.Drawing.Point(610, 9);
            this.lbTime.Name = "lbTime";
            this.lbTime.Size = new System.Drawing.Size(0, 18);
            this.lbTime.TabIndex = 1;
            // 
            // lbtitle
            // 
            this.lbtitle.AutoSize = true;
            this.lbtitle.BackColor = System.Drawing.Color.Transparent;
            this.lbtitle.Font = new System.Drawing.Font("宋体", 13F, System.Drawing.FontStyle.Bold);
            this.lbtitle.ForeColor = System.Drawing.Color.White;
            this.lbtitle.Location = new System.Drawing.Point(66, 8);
            this.lbtitle.Name = "lbtitle";
            this.lbtitle.Size = new System.Drawing.Size(0, 18);
            this.lbtitle.TabIndex = 0;
            this.lbtitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.btnCheck);
            this.panel3.Controls.Add(this.btnBack);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 394);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(690, 39);
            this.panel3.TabIndex = 2;
            // 
            // btnCheck
            // 
            this.btnCheck.BackgroundImage = global::PrideNex.Properties.Resources.提请审核;
            this.btnCheck.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnCheck.FlatAppearance.BorderSize = 0;
            this.btnCheck.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCheck.Location = new System.Drawing.Point(170, 3);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(113, 33);
            this.btnCheck.TabIndex = 1;
            this.btnCheck.UseVisualStyleBackColor = true;
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // btnBack
            // 
            this.btnBack.BackgroundImage = global::PrideNex.Properties.Resources.返回;
            this.btnBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.btnBack.FlatAppearance.BorderSize = 0;
            this.btnBack.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBack.Location = new System.Drawing.Point(369, 3);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(112, 33);
            this.btnBack.TabIndex = 0;
            this.btnBack.UseVisualStyleBackColor = true;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // Pan_Naire
            // 
            this.Pan_Naire.AutoScroll = true;
            this.Pan_Naire.BackColor = System.Drawing.Color.White;
            this.Pan_Naire.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Pan_Naire.Location = new System.Drawing.Point(0, 40);
            this.Pan_Naire.Name = "Pan_Naire";
            this.Pan_Naire.Size = new System.Drawing.Size(690, 354);
            this.Pan_Naire.TabIndex = 3;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // obsarixInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(690, 433);
            this.Controls.Add(this.Pan_Naire);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "obsarixInfo";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "obsarixInfo";
            this.Load += new System.EventHandler(this.ObsarixInfo_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel3;
        /// <summary>
        /// Holds one UserControl2 per dt row and scrolls when they overflow.
        /// </summary>
        private System.Windows.Forms.Panel Pan_Naire;
        private System.Windows.Forms.Label lbtitle;
        private System.Windows.Forms.Button btnCheck;
        private System.Windows.Forms.Button btnBack;
        /// <summary>
        /// Shows the remaining countdown seconds, updated by timer1_Tick.
        /// </summary>
        private System.Windows.Forms.Label lbTime;
        /// <summary>
        /// Its one-second interval is set in GetTime, not in InitializeComponent.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
    }
}

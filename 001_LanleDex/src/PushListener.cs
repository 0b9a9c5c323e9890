/*
 * Runs a blocking HTTP loop for terminals that use the PUSH protocol. StartListen waits for one
 * request at a time and hands it to HandleRequest, which reads SN and the body, loads or creates
 * that terminal's Machine row, then picks one of five handlers by path. Each handler updates the
 * Machine through updateDB or Machine's static update methods, may pass the raw text to an event
 * subscriber, and returns the plain-text reply that Answer sends with status 200. Any exception
 * becomes a logged 500 reply, so one bad request does not end the loop.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LanleDex
{
    /// <summary>
    /// Serves the terminals' PUSH HTTP requests (/iclock/...) on port, on all addresses, one request
    /// after another, until OnCtrlPushService answers true. Every request names its terminal in SN;
    /// the terminal's row in machines is read, or made when there is none.
    /// </summary>
    public class PushListener
    {
        public delegate bool OnCtrlPushServiceFun();
        public delegate void OnUpdateDevInfo(string text);
        public delegate void OnRemoteVerify(string text);
        public delegate void OnRealTime(string text);
        public delegate void OnDoorStatus(string text);

        /// <summary>
        /// Every event is optional and is checked for null before it is raised. Without an
        /// OnCtrlPushService subscriber the loop never ends.
        /// </summary>
        public event OnCtrlPushServiceFun OnCtrlPushService;
        public event OnUpdateDevInfo OnUpdateDeviceInfo;
        public event OnRemoteVerify OnRemoteV;
        public event OnRealTime OnRealT;
        public event OnDoorStatus OnDoorS;

        /// <summary>
        /// Must be set before StartListen, because the prefix is built from it once.
        /// </summary>
        public int port;

        public void StartListen()
        {
            HttpListener listener = new HttpListener();
            // The "*" host makes the listener accept the port under any host name the request
            // uses.
            listener.Prefixes.Add(string.Format("http://*:{0}/", port));
            listener.Start();

            // The stop callback is asked only before each wait. GetContext blocks until a request
            // arrives, so a stop is seen only after the next request has been answered.
            while (OnCtrlPushService == null || !OnCtrlPushService())
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, 200, HandleRequest(context.Request));
                }
                catch (Exception ex)
                {
                    Service1.AddLog("Chyba PUSH poziadavky " + context.Request.RawUrl + ": " + ex.Message + " " + ex.StackTrace);
                    // If writing the 500 reply also fails, that error is dropped so the loop can
                    // take the next request.
                    try
                    {
                        Answer(context, 500, "ERROR");
                    }
                    catch
                    {
                    }
                }
            }

            listener.Stop();
        }

        private static void Answer(HttpListenerContext context, int status, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain";
            // The length is set before the body is written, and Close then ends this response.
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private string HandleRequest(HttpListenerRequest request)
        {
            string sn = request.QueryString["SN"];
            string body;
            // The body is read in full before dispatch because Register and the data and verify
            // paths all need it, whatever the path.
            using (StreamReader sr = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = sr.ReadToEnd();
            }

            // A terminal seen for the first time is stored at once, so every handler below gets a
            // Machine that already has a row.
            Machine machine = Machine.GetMachine(sn);
            if (machine == null)
            {
                machine = new Machine(sn);
                machine.updateDB();
            }

            // The path is lowercased, so "/iClock/cdata" and "/iclock/cdata" reach the same case.
            switch (request.Url.AbsolutePath.ToLower())
            {
                case "/iclock/cdata":
                    // On cdata, GET means the terminal is asking for options. A POST with
                    // AuthType=device is a verify request and is answered "OK" without being
                    // stored. Any other POST carries table records.
                    if (request.HttpMethod == "GET")
                        return SendOptions(machine, request);
                    if (request.QueryString["AuthType"] == "device")
                    {
                        if (OnRemoteV != null) OnRemoteV(body);
                        return "OK";
                    }
                    return ReceiveData(sn, request.QueryString["table"], request.QueryString["Stamp"], body);

                case "/iclock/getrequest":
                    return UpdateInfo(machine, request.QueryString["INFO"]);

                case "/iclock/registry":
                    return Register(machine, body);

                case "/iclock/push":
                    return SendConfiguration(machine);

                default:
                    // The exception is caught in StartListen and becomes a 500 "ERROR" reply.
                    throw new ApplicationException("Neznama PUSH poziadavka.");
            }
        }

        // terminal sa spusta: ulozi jeho adresu a verziu, posle mu jeho nastavenia
        private static string SendOptions(Machine machine, HttpListenerRequest request)
        {
            // The terminal's address is taken from the connection itself. The pushver parameter
            // replaces the stored version only when it is present.
            machine.IPAddress = request.RemoteEndPoint.Address.ToString();
            if (request.QueryString["pushver"] != null)
                machine.PushVer = request.QueryString["pushver"];
            machine.updateDB();

            StringBuilder sb = new StringBuilder();
            sb.Append("GET OPTION FROM: " + machine.SN + "\n");
            sb.Append("Stamp=" + machine.Stamp + "\n");
            sb.Append("OpStamp=" + machine.OpStamp + "\n");
            sb.Append("PhotoStamp=" + machine.PhotoStamp + "\n");
            sb.Append("ErrorDelay=" + machine.ErrorDelay + "\n");
            sb.Append("Delay=" + machine.Delay + "\n");
            sb.Append("TransTimes=" + machine.TransTime + "\n");
            sb.Append("TransInterval=" + machine.TransInterval + "\n");
            sb.Append("TransFlag=" + machine.TransFlag + "\n");
            sb.Append("Realtime=" + machine.RealTime + "\n");
            sb.Append("Encrypt=" + machine.Encrypt + "\n");
            return sb.ToString();
        }

        // terminal posiela zaznamy jednej tabulky, jeden na riadok
        private string ReceiveData(string sn, string table, string stamp, string body)
        {
            // Only ATTLOG, OPERLOG and ATTPHOTO move a stored stamp. Other tables, or a request
            // without Stamp, leave the stamps unchanged.
            string tableName = (table ?? "").ToUpper();
            if (stamp != null)
            {
                switch (tableName)
                {
                    case "ATTLOG": Machine.updateStamp(stamp, Machine.STAMP, sn); break;
                    case "OPERLOG": Machine.updateStamp(stamp, Machine.OP_STAMP, sn); break;
                    case "ATTPHOTO": Machine.updateStamp(stamp, Machine.PHOTO_STAMP, sn); break;
                }
            }

            // Empty lines are dropped, so for the body "a\r\nb\n\n" lines holds "a" and "b" and
            // the reply is "OK: 2". Lines from tables that have no subscriber are still counted.
            string[] lines = body.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string line in lines)
            {
                if ((tableName == "ATTLOG" || tableName == "RTLOG") && OnRealT != null)
                    OnRealT(line);
                else if (tableName == "RTSTATE" && OnDoorS != null)
                    OnDoorS(line);
            }

            return "OK: " + lines.Length;
        }

        // INFO=firmware,users,fingerprints,logs,ip,...
        private string UpdateInfo(Machine machine, string info)
        {
            if (info == null)
                return "OK";

            // The fields are positional. For "6.60,12,30,450" FirmVer becomes "6.60", UserCount
            // 12, FPCount 30 and LogCount 450, and IPAddress keeps its value. A field that is not
            // a number leaves its count unchanged.
            string[] values = info.Split(',');
            int count;
            if (values.Length > 0) machine.FirmVer = values[0];
            if (values.Length > 1 && int.TryParse(values[1], out count)) machine.UserCount = count;
            if (values.Length > 2 && int.TryParse(values[2], out count)) machine.FPCount = count;
            if (values.Length > 3 && int.TryParse(values[3], out count)) machine.LogCount = count;
            if (values.Length > 4) machine.IPAddress = values[4];
            machine.updateDB();

            if (OnUpdateDeviceInfo != null) OnUpdateDeviceInfo(info);
            return "OK";
        }

        // pristupovy panel sa registruje: Key=value,Key=value,...
        private string Register(Machine machine, string body)
        {
            foreach (string pair in body.Split(','))
            {
                // The split is limited to two parts, so a value may itself contain "=". Pairs
                // without "=" and unknown keys are ignored. Keys are trimmed but values are not.
                string[] kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length < 2)
                    continue;
                int size;
                switch (kv[0].Trim())
                {
                    case "DeviceType": machine.DevType = kv[1]; break;
                    case "~DeviceName": machine.DevName = kv[1]; break;
                    case "FirmVer": machine.FirmVer = kv[1]; break;
                    case "PushVersion": machine.PushVer = kv[1]; break;
                    case "MaxPackageSize": if (int.TryParse(kv[1], out size)) machine.MaxPackageSize = size; break;
                    case "IPAddress": machine.IPAddress = kv[1]; break;
                }
            }
            // The first ten hex digits of a new GUID, so each registration gets a new code, which
            // is stored before it is returned.
            machine.RegisterCode = Guid.NewGuid().ToString("N").Substring(0, 10);
            machine.updateDB();

            if (OnUpdateDeviceInfo != null) OnUpdateDeviceInfo(body);
            return "RegistryCode=" + machine.RegisterCode;
        }

        // pristupovy panel si berie nastavenia pre novu relaciu
        private static string SendConfiguration(Machine machine)
        {
            // Each call makes a new session ID and stores it for this SN before the reply goes
            // out.
            string session = Guid.NewGuid().ToString("N");
            Machine.UpdateSessionIDBySN(session, machine.SN);

            StringBuilder sb = new StringBuilder();
            sb.Append("SessionID=" + session + "\n");
            sb.Append("ErrorDelay=" + machine.ErrorDelay + "\n");
            sb.Append("RequestDelay=" + machine.Delay + "\n");
            sb.Append("TransTimes=" + machine.TransTime + "\n");
            sb.Append("TransInterval=" + machine.TransInterval + "\n");
            sb.Append("Realtime=" + machine.RealTime + "\n");
            return sb.ToString();
        }
    }
}

/*
 * Hosts the service named LanleDex, whose constructor builds the MySQL connection string from
 * registry settings into the static connStr. The stored password is decrypted with DES along the
 * way, and Decrypt turns any failure into a fixed fallback string instead of throwing. If the
 * registry gives a nonzero PUSH_PORT, the constructor creates a PushListener, wires its five
 * events to the handlers below, and starts StartListen on a background thread. OnStart and OnStop
 * only write log lines, and every log line goes through CustomExHa.AddLog.
 */
using System;
using System.ServiceProcess;
using System.Text;
using System.ComponentModel;
using System.Reflection;

using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Diagnostics;

using System.Threading;
using Microsoft.Win32;



namespace LanleDex
{
    public class Service1 : ServiceBase
    {
        /// <summary>
        /// Directory of the running assembly, taken from its code base URI; a Windows service's
        /// working directory is the system directory, so the log file is located through this path
        /// rather than a relative one.
        /// </summary>
        public static string StartPath
        {
            get { return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath); }
        }

        /// <summary>
        /// Static, so any code in the process reads the connection string built by the constructor.
        /// </summary>
        public static string connStr = "";

        private PushListener g_myListen = null;
        private Thread th;

        

        private System.ComponentModel.IContainer components = null;

        public Service1()
        {
            InitializeComponent();

            // CreateSubKey opens the key or creates it, so rk is never null. A missing value comes
            // back as null and string.Format inserts an empty string in its place; a missing
            // password also makes Decrypt return its fallback.
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"Software\OBRETRA\AttendanceProW\Service");

            // The placeholder indexes do not follow the argument order of the text: port is {3}
            // and database is {4}, matching the fifth and fourth arguments.
            connStr = string.Format("server={0}; user id={1}; password={2}; database={4}; CharSet=cp1250; port={3}; Pooling=True; Min Pool Size=10;Max Pool Size=50;",
                            (string)rk.GetValue("DBServer"),
                            (string)rk.GetValue("DBLogin"),
                            Decrypt((string)rk.GetValue("DBPasswordHash")),
                            (string)rk.GetValue("DBPort"),
                            (string)rk.GetValue("DBDatabase")
                            );
            rk.Close();

            rk = Registry.LocalMachine.CreateSubKey(@"Software\OBRETRA\AttendanceProW\Service");
            string sPort = "0";
            try
            {
                // Any missing or non-numeric value leaves "0"; a valid value is normalized through
                // int.Parse, so " 9000" becomes "9000" and "00" becomes "0".
                sPort = int.Parse((string)rk.GetValue("PUSH_PORT")).ToString();
            }
            catch
            {
            }
            rk.Close();

            // A port of zero means no listener: the service still runs, but only writes its start
            // and stop log lines.
            if (sPort != "0")
            {
                g_myListen = new PushListener();
                g_myListen.OnCtrlPushService += new PushListener.OnCtrlPushServiceFun(CtrlPushService);
                g_myListen.OnUpdateDeviceInfo += new PushListener.OnUpdateDevInfo(UpdateDeviceInfo);
                g_myListen.OnRemoteV += new PushListener.OnRemoteVerify(RemoteVerify);
                g_myListen.OnRealT += new PushListener.OnRealTime(myListen_OnRealT);
                g_myListen.OnDoorS += new PushListener.OnDoorStatus(ShowDoorStatus);
                
                g_myListen.port = 8080;
                try
                {
                    // sPort already holds the text of a parsed integer, so this parse replaces the
                    // 8080 default with the configured port.
                    g_myListen.port = int.Parse(sPort);
                }
                catch
                {
                }

                AddLog("Startujem PUSH");
                // StartListen runs on its own thread so that the constructor returns and the
                // service host can finish starting.
                th = new Thread(new ThreadStart(g_myListen.StartListen));
                th.Name = "service monitor";
                th.IsBackground = true;
                th.Start();
            }
        }


        #region 

        public bool CtrlPushService()
        {
            bool flag = false;
            
            return flag;
        }

        private void UpdateDeviceInfo(string text)
        {
        }

        public void myListen_OnRealT(string text)
        {
        }

        public void RemoteVerify(string text)
        {
        }

        public void ShowDoorStatus(string text)
        {
        }

        private void ShowCmdReturn(string text)
        {
        }
        #endregion

        #region PUSH

        protected override void OnStart(string[] args)
        {
            AddLog("Sluzba PUSH spustena");
        }

        protected override void OnStop()
        {
            AddLog("Sluzba PUSH zastavena");
            // The listener runs on a background thread, which ends with the process once the
            // service has reported that it stopped.
        }

        public static void AddLog(string riadok)
        {
            CustomExHa.AddLog(riadok);
        }

        /// <summary>
        /// Reads two hex digits per byte, for example "0A1F" becomes { 0x0A, 0x1F }. An odd length
        /// makes the last Substring throw, and a non-hex digit makes Convert.ToByte throw.
        /// </summary>
        private static byte[] ToByteArray(string HexString)
        {
            // ľubovoľný kľúč v Hexa formáte convertnéme na Byte[]
            int NumberChars = HexString.Length;
            byte[] bytes = new byte[NumberChars / 2];

            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(HexString.Substring(i, 2), 16);

            return bytes;
        }

        /// <summary>
        /// Removes the dashes, converts the hex text to bytes, DES-decrypts them in one
        /// TransformFinalBlock call and reads the result as ASCII. Any exception, whether from null
        /// input, bad hex or failed padding, returns the fixed string "nic", which the constructor
        /// then places in the connection string as the password.
        /// </summary>
        public static string Decrypt(string input)
        {
            try
            {
                System.Text.ASCIIEncoding ByteConverter = new System.Text.ASCIIEncoding();
                SymmetricAlgorithm Cipher = new DESCryptoServiceProvider();

                // generovanie klúču
                Cipher.Key = ByteConverter.GetBytes("KEY_HERE");

                // generovanie vektora pre XOR operáciu (XOR - na to aby dva rovnaké texty vždy nedaly rovnaké šifry)
                Cipher.IV = ByteConverter.GetBytes("IV__HERE");

                ICryptoTransform decryptor = Cipher.CreateDecryptor();

                string text = "";
                for (int i = 0; i < input.Length; i++)
                {
                    // Dashes are separators only, so "0A-1F" and "0A1F" decrypt to the same bytes.
                    if (input[i] != '-') text += input[i];
                }

                byte[] textArray = ToByteArray(text);
                byte[] decryptedText = decryptor.TransformFinalBlock(textArray, 0, textArray.Length);

                return ByteConverter.GetString(decryptedText);
            }
            catch
            {
                return "nic";
            }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases the designer container only on an explicit dispose; the base class is
            // disposed in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            // 
            // Service1
            // 
            ServiceName = "LanleDex";
        }
    }
}

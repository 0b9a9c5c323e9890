using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace zkemkeeper
{
    /// <summary>
    /// Stand-in for the ZKEM terminal SDK (the zkemkeeper COM library's CZKEMClass), with the members
    /// that ZkemKeeperTerminal calls. It is not a terminal and does no networking: a terminal is a
    /// folder named by its IP address under $BIOMETRIC_TERMINALS (default /tmp/bridetor-terminals),
    /// and its users are kept there in users.txt, one "enroll TAB name TAB password TAB privilege
    /// TAB enabled TAB card" line each. Like the SDK it keeps at most 23 characters of a name.
    /// </summary>
    public class CZKEMClass
    {
        private const int MaxNameLength = 23;
        private const int UserDataFlag = 5;

        private string terminalDir;
        private List<string[]> readUsers;
        private int readPos;
        private string cardNumber = string.Empty;

        public static string TerminalsDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("BIOMETRIC_TERMINALS");
                return string.IsNullOrEmpty(dir) ? "/tmp/bridetor-terminals" : dir;
            }
        }

        private string UsersFile
        {
            get { return Path.Combine(terminalDir, "users.txt"); }
        }

        public bool Connect_Net(string IPAdd, int Portl)
        {
            string dir = Path.Combine(TerminalsDir, IPAdd);
            if (!Directory.Exists(dir))
                return false;
            terminalDir = dir;
            return true;
        }

        public void Disconnect()
        {
            terminalDir = null;
        }

        public bool EnableDevice(int dwMachineNumber, bool bFlag)
        {
            return terminalDir != null;
        }

        public bool ReadAllUserID(int dwMachineNumber)
        {
            if (terminalDir == null)
                return false;
            readUsers = LoadUsers();
            readPos = 0;
            return true;
        }

        public bool SSR_GetAllUserInfo(int dwMachineNumber, out string dwEnrollNumber, out string Name, out string Password,
            out int Privilege, out bool Enabled)
        {
            dwEnrollNumber = Name = Password = string.Empty;
            Privilege = 0;
            Enabled = false;
            if (readUsers == null || readPos >= readUsers.Count)
                return false;

            string[] u = readUsers[readPos++];
            dwEnrollNumber = u[0];
            Name = u[1];
            Password = u[2];
            Privilege = int.Parse(u[3]);
            Enabled = u[4] == "1";
            cardNumber = u[5];
            return true;
        }

        /// <summary>The card of the user read last, "0" when the user has none.</summary>
        public bool GetStrCardNumber(out string ACardNumber)
        {
            ACardNumber = string.IsNullOrEmpty(cardNumber) ? "0" : cardNumber;
            return true;
        }

        /// <summary>Stages the card that the next SSR_SetUserInfo writes.</summary>
        public bool SetStrCardNumber(string ACardNumber)
        {
            cardNumber = ACardNumber ?? string.Empty;
            return true;
        }

        public bool SSR_SetUserInfo(int dwMachineNumber, string dwEnrollNumber, string Name, string Password, int Privilege, bool Enabled)
        {
            if (terminalDir == null)
                return false;
            if (Name != null && Name.Length > MaxNameLength)
                Name = Name.Substring(0, MaxNameLength);

            List<string[]> users = LoadUsers();
            users.RemoveAll(u => u[0] == dwEnrollNumber);
            users.Add(new[] { dwEnrollNumber, Name ?? string.Empty, Password ?? string.Empty, Privilege.ToString(), Enabled ? "1" : "0", cardNumber });
            SaveUsers(users);
            return true;
        }

        public bool SSR_DeleteEnrollData(int dwMachineNumber, string dwEnrollNumber, int dwBackupNumber)
        {
            if (terminalDir == null)
                return false;
            List<string[]> users = LoadUsers();
            bool found = users.RemoveAll(u => u[0] == dwEnrollNumber) > 0;
            SaveUsers(users);
            return found;
        }

        /// <summary>Clears the users (data flag 5).</summary>
        public bool ClearData(int dwMachineNumber, int DataFlag)
        {
            if (terminalDir == null || DataFlag != UserDataFlag)
                return false;
            SaveUsers(new List<string[]>());
            return true;
        }

        public bool RefreshData(int dwMachineNumber)
        {
            return terminalDir != null;
        }

        public bool RestartDevice(int dwMachineNumber)
        {
            return terminalDir != null;
        }

        public bool PowerOffDevice(int dwMachineNumber)
        {
            return terminalDir != null;
        }

        public bool PlayVoiceByIndex(int idx)
        {
            return terminalDir != null;
        }

        public bool Beep(int DelayMS)
        {
            return terminalDir != null;
        }

        private List<string[]> LoadUsers()
        {
            if (!File.Exists(UsersFile))
                return new List<string[]>();
            return File.ReadAllLines(UsersFile, Encoding.UTF8).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
        }

        private void SaveUsers(List<string[]> users)
        {
            File.WriteAllLines(UsersFile, users.Select(u => string.Join("\t", u)), new UTF8Encoding(false));
        }
    }
}

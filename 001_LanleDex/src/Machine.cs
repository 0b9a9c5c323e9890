/*
 * Maps one row of the MySQL table machines, keyed by serial number, to a Machine object and back.
 * Each operation builds one SQL string, quotes every text value through Esc, and passes the string
 * to the shared funkciestatic.spustiQuery. updateDB first counts the rows for the serial with
 * FindMachine, then runs an UPDATE if any exist and otherwise falls back to addDB's INSERT.
 * GetMachine loads a machine only when exactly one row matches, and copies the columns into
 * properties through GetModel. The static helpers updateStamp and UpdateSessionIDBySN change a
 * single column for a serial without loading the machine first.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace LanleDex
{
    /// <summary>
    /// Each private field backs one public property, and each property corresponds to one column
    /// constant below; numeric properties are written into the SQL as quoted decimal text, for
    /// example Delay 30 becomes Delay='30'.
    /// </summary>
    class Machine : iAccessDB
    {
        //ATTRIBUTES
        private string name;
        private string sn;
        private string stamp;
        private string opstamp;
        private string photostamp;
        private int delay;
        private int errdelay;
        private string ttime;
        private string tinterval;
        private string tflag;
        private string realtime;
        private int encrypt;
        private string devvar;
        private int usercount;
        private int fpcount;
        private int logcount;
        private string ip;
        private string code;
        private string session;
        private string type;
        private string firmwarever;
        private string pushver;
        private int maxsize;

        private static string[] addFields = {"DevName", "SN", "Stamp", "OpStamp", "PhotoStamp", "ErrorDelay", "Delay",
                "TransTimes", "TransInterval", "TransFlag", "RealTime", "Encrypt", "DevVar", "UserCount", "FpCount", "LogCount", "IPAddress",
                "RegisterCode", "SessionID", "DevType", "FirmVer", "PushVer", "MaxPackageSize" };

        private static string[] chgFields = { "DevName", "Stamp", "OpStamp", "PhotoStamp", "ErrorDelay", "Delay",
                "TransTimes", "TransInterval", "TransFlag", "RealTime", "Encrypt", "DevVar", "UserCount", "FpCount", "LogCount", "IPAddress",
                "RegisterCode", "SessionID", "DevType", "FirmVer", "PushVer", "MaxPackageSize" };


        /// <summary>
        /// Table name shared by every query in this class, so the class always reads and writes
        /// this one table.
        /// </summary>
        private const string TABLENAME = "machines";

        //data column names for select
        private const string NAME = "DevName";
        private const string SERIAL = "SN";
        private const string SP = "Stamp";
        private const string O_SP = "OpStamp";
        private const string P_SP = "PhotoStamp";
        private const string E_DELAY = "ErrorDelay";
        private const string DELAY = "Delay";
        private const string T_TIME = "TransTimes";
        private const string T_INTERVAL = "TransInterval";
        private const string T_FLAG = "TransFlag";
        private const string REAL_TIME = "RealTime";
        private const string ENCRYPT = "Encrypt";
        private const string DEV_VAR = "DevVar";
        private const string USER_COUNT = "UserCount";
        private const string FP_COUNT = "FpCount";
        private const string LOG_COUNT = "LogCount";
        private const string IP = "IPAddress";
        private const string CODE = "RegisterCode";
        private const string SESSION_ID = "SessionID";
        private const string TYPE = "DevType";
        private const string FIRM_VER = "FirmVer";
        private const string PUSH_VER = "PushVer";
        private const string PACKAGE_SIZE = "MaxPackageSize";

        //data column names for insert, update, delete columns
        private const string DB_NAME = "@DevName";
        private const string DB_SERIAL = "@DevSN";
        private const string DB_SP = "@Stamp";
        private const string DB_O_SP = "@OpStamp";
        private const string DB_P_SP = "@PhotoStamp";
        private const string DB_E_DELAY = "@ErrorDelay";
        private const string DB_DELAY = "@Delay";
        private const string DB_T_TIME = "@TransTimes";
        private const string DB_T_INTERVAL = "@TransInterval";
        private const string DB_T_FLAG = "@TransFlag";
        private const string DB_REAL_TIME = "@RealTime";
        private const string DB_ENCRYPT = "@Encrypt";
        private const string DB_DEV_VAR = "@DevVar";
        private const string DB_USER_COUNT = "@UserCount";
        private const string DB_FP_COUNT = "@FpCount";
        private const string DB_LOG_COUNT = "@AccCount";
        private const string DB_IP = "@IPAddress";
        private const string DB_CODE = "@RegisterCode";
        private const string DB_SESSION_ID = "@SessionID";
        private const string DB_TYPE = "@DeviceType";
        private const string DB_FIRM_VER = "@FirmVer";
        private const string DB_PUSH_VER = "@PushVersion";
        private const string DB_PACKAGE_SIZE = "@MaxPackageSize";

        /// <summary>
        /// Codes accepted by updateStamp's type argument: 0 selects the Stamp column, 1 OpStamp and
        /// 2 PhotoStamp; any other value makes updateStamp return false without running a query.
        /// </summary>
        public const int STAMP = 0;
        public const int OP_STAMP = 1;
        public const int PHOTO_STAMP = 2;

        /// <summary>
        /// One instance shared by all static and instance methods; every query in this class goes
        /// through its spustiQuery.
        /// </summary>
        private static funkcie funkciestatic = new funkcie();

        //  CONSTRUCTORS
        public Machine() { initMachine(); }
        /// <summary>
        /// initMachine runs first, so the given serial is assigned after the defaults and is not
        /// overwritten by the empty SN default.
        /// </summary>
        public Machine(string serialNumber) { initMachine(); SN = serialNumber; }

        //  METHODS

        //  initialize atributes
        private void initMachine() { DevName = ""; SN = "";
            Stamp = "";OpStamp = "";PhotoStamp = ""; ErrorDelay = 0;
            Delay = 0; TransTime = ""; TransInterval = "";
            TransFlag = ""; RealTime = ""; Encrypt = 0; DevVar = "";
            UserCount = 0; FPCount = 0; LogCount = 0; IPAddress = ""; RegisterCode = "";
            SessionID = ""; DevType = ""; FirmVer = "";
            PushVer = ""; MaxPackageSize = 1024; }

        //GET & SET
        public string DevName { get { return name; } set { name = value; } }
        public string SN { get { return sn; } set { sn = value; } }
        public string Stamp { get { return stamp; } set { stamp = value; } }
        public string OpStamp { get { return opstamp; } set { opstamp = value; } }
        public string PhotoStamp { get { return photostamp; } set { photostamp = value; } }
        public int Delay { get { return delay; } set { delay = value; } }
        public int ErrorDelay { get { return errdelay; } set { errdelay = value; } }
        public string TransTime { get { return ttime; } set { ttime = value; } }
        public string TransInterval { get { return tinterval; } set { tinterval = value; } }
        public string TransFlag { get { return tflag; } set { tflag = value; } }
        public string RealTime { get { return realtime; } set { realtime = value; } }
        public int Encrypt { get { return encrypt; } set { encrypt = value; } }
        public string DevVar { get { return devvar; } set { devvar = value; } }

        public int UserCount { get { return usercount; } set { usercount = value; } }
        public int FPCount { get { return fpcount; } set { fpcount = value; } }
        public int LogCount { get { return logcount; } set { logcount = value; } }

        public string IPAddress { get { return ip; } set { ip = value; } }
        public string RegisterCode { get { return code; } set { code = value; } }
        public string SessionID { get { return session; } set { session = value; } }
        public string DevType { get { return type; } set { type = value; } }
        public string FirmVer { get { return firmwarever; } set { firmwarever = value; } }
        public string PushVer { get { return pushver; } set { pushver = value; } }
        public int MaxPackageSize { get { return maxsize; } set { maxsize = value; } }

        //  escape a value for use inside a quoted SQL literal
        private static string Esc(string value)
        {
            // A null value becomes an empty string, so a null property is written as '' instead of
            // reaching EscapeString. The callers wrap the result in single quotes, and
            // EscapeString escapes quote characters so that a quote inside the value does not end
            // the literal.
            if (value == null) return "";
            return MySqlHelper.EscapeString(value);
        }

        //====================================================
        //=============== Functions for Database =============
        //====================================================
        #region IAccessDB Members

        public bool addDB()
        {
            // Only a null serial is rejected here; an empty SN passes and is inserted as SN=''.
            if (SN == null) return false;

            // Uses MySQL's INSERT ... SET form and lists every column, including SN; each text
            // value goes through Esc, while int values are concatenated directly as quoted decimal
            // text.
            string dbQuery = "INSERT INTO " + TABLENAME + " SET " + NAME + "='" + Esc(DevName) + "', " + SERIAL + "='" + Esc(SN) + "', " +
                SP + "='" + Esc(Stamp) + "', " + O_SP + "='" + Esc(OpStamp) + "', " + P_SP + "='" + Esc(PhotoStamp) + "', " + E_DELAY + "='" + ErrorDelay + "', " +
                DELAY + "='" + Delay + "', " + T_TIME + "='" + Esc(TransTime) + "', " + T_INTERVAL + "='" + Esc(TransInterval) + "', " + T_FLAG + "='" + Esc(TransFlag) +
                "', " + REAL_TIME + "='" + Esc(RealTime) + "', " + ENCRYPT + "='" + Encrypt + "', " + DEV_VAR + "='" + Esc(DevVar) + "', " +
                USER_COUNT + "='" + UserCount + "', " + FP_COUNT + "='" + FPCount + "', " + LOG_COUNT + "='" + LogCount + "', " + IP + "='" + Esc(IPAddress) +
                "', " + CODE + "='" + Esc(RegisterCode) + "', " + SESSION_ID + "='" + Esc(SessionID) + "', " + TYPE + "='" + Esc(DevType) + "', " +
                FIRM_VER + "='" + Esc(FirmVer) + "', " + PUSH_VER + "='" + Esc(PushVer) + "', " + PACKAGE_SIZE + "='" + MaxPackageSize + "'";
            // The result of spustiQuery is not inspected, so true means the query was handed off,
            // not that a row was stored.
            funkciestatic.spustiQuery(dbQuery);
            return true;
        }

        public bool updateDB()
        {
            if (SN == null) return false;

            // Number of rows already stored under this serial; 0 selects the insert path below.
            int count = FindMachine(SN);

            // SN is left out of the SET list because it is the WHERE key; every row with this
            // serial receives the same values, including duplicates.
            if (count > 0)
            {
                string dbQuery = "UPDATE " + TABLENAME + " SET " + NAME + "='" + Esc(DevName) + "', " +
                SP + "='" + Esc(Stamp) + "', " + O_SP + "='" + Esc(OpStamp) + "', " + P_SP + "='" + Esc(PhotoStamp) + "', " + E_DELAY + "='" + ErrorDelay + "', " +
                DELAY + "='" + Delay + "', " + T_TIME + "='" + Esc(TransTime) + "', " + T_INTERVAL + "='" + Esc(TransInterval) + "', " + T_FLAG + "='" + Esc(TransFlag) +
                "', " + REAL_TIME + "='" + Esc(RealTime) + "', " + ENCRYPT + "='" + Encrypt + "', " + DEV_VAR + "='" + Esc(DevVar) + "', " +
                USER_COUNT + "='" + UserCount + "', " + FP_COUNT + "='" + FPCount + "', " + LOG_COUNT + "='" + LogCount + "', " + IP + "='" + Esc(IPAddress) +
                "', " + CODE + "='" + Esc(RegisterCode) + "', " + SESSION_ID + "='" + Esc(SessionID) + "', " + TYPE + "='" + Esc(DevType) + "', " +
                FIRM_VER + "='" + Esc(FirmVer) + "', " + PUSH_VER + "='" + Esc(PushVer) + "', " + PACKAGE_SIZE + "='" + MaxPackageSize + "'" +
                " WHERE " + SERIAL + "='" + Esc(SN) + "'";
                funkciestatic.spustiQuery(dbQuery);
                return true;
            }
            // No existing row, so the upsert becomes an insert, which repeats the null check and
            // writes SN as well.
            return addDB();
        }
        public bool deleteDB()
        {
            if (SN == null) return false;

            // Deletes every row carrying this serial, not just one, and returns true whether or
            // not any row matched.
            funkciestatic.spustiQuery("DELETE FROM " + TABLENAME + " WHERE " + SERIAL + "='" + Esc(SN) + "'");
            return true;
        }

        #endregion

        /// <summary>
        /// For example, type OP_STAMP with stamp "5" and serial "X1" builds UPDATE machines SET
        /// OpStamp='5' WHERE SN='X1'. Each case string ends in a space so that the WHERE clause
        /// appended below stays separated.
        /// </summary>
        public static bool updateStamp(string stamp, int type, string serialNumber)
        {
            string dbQuery = "";
            switch (type) { 
                case STAMP: dbQuery = "UPDATE " + TABLENAME + " SET " + SP + "='" + Esc(stamp) + "' "; break;
                case OP_STAMP: dbQuery = "UPDATE " + TABLENAME + " SET " + O_SP + "='" + Esc(stamp) + "' "; break;
                case PHOTO_STAMP: dbQuery = "UPDATE " + TABLENAME + " SET " + P_SP + "='" + Esc(stamp) + "' "; break;
                default: return false;
            }

            dbQuery += "WHERE " + SERIAL + "='" + Esc(serialNumber) + "'";

            funkciestatic.spustiQuery(dbQuery);
            return true;
        }

        /// <summary>
        /// Returns the row count of the SELECT: 0 means the serial is absent and more than 1 means
        /// duplicates. updateDB and callers rely on this count to choose between insert and update.
        /// </summary>
        public static int FindMachine(string serialNumber)
        {
            string dbSelect = "SELECT * FROM " + TABLENAME + " WHERE " + SERIAL + "='" + Esc(serialNumber) + "'";
            DataTable result = funkciestatic.spustiQuery(dbSelect);
            return result.Rows.Count;
        }

        /// <summary>
        /// Copies every column of the row into the machine. A SQL NULL arrives as DBNull rather
        /// than null, so the null checks pass: text columns then become "" through ToString, and
        /// numeric columns are skipped because DBNull's text is empty, which keeps the defaults.
        /// Non-numeric text in a numeric column makes int.Parse throw, and a column missing from
        /// the row makes the indexer throw. The machine reference is never reassigned, and the
        /// method always returns true.
        /// </summary>
        private static bool GetModel(DataRow dr, ref Machine machine)
        {
            if (dr[NAME] != null) machine.DevName = dr[NAME].ToString();
            if (dr[SERIAL] != null) machine.SN = dr[SERIAL].ToString();
            if (dr[SP] != null) machine.Stamp = dr[SP].ToString();
            if (dr[O_SP] != null) machine.OpStamp = dr[O_SP].ToString();
            if (dr[P_SP] != null) machine.PhotoStamp = dr[P_SP].ToString();
            if (dr[E_DELAY] != null && dr[E_DELAY].ToString() != "") machine.ErrorDelay = int.Parse(dr[E_DELAY].ToString());
            if (dr[DELAY] != null && dr[DELAY].ToString() != "") machine.Delay = int.Parse(dr[DELAY].ToString());
            if (dr[T_TIME] != null) machine.TransTime = dr[T_TIME].ToString();
            if (dr[T_INTERVAL] != null) machine.TransInterval = dr[T_INTERVAL].ToString();
            if (dr[T_FLAG] != null) machine.TransFlag = dr[T_FLAG].ToString();
            if (dr[REAL_TIME] != null) machine.RealTime = dr[REAL_TIME].ToString();
            if (dr[ENCRYPT] != null && dr[ENCRYPT].ToString() != "") machine.Encrypt = int.Parse(dr[ENCRYPT].ToString());
            if (dr[DEV_VAR] != null) machine.DevVar = dr[DEV_VAR].ToString();
            if (dr[USER_COUNT] != null && dr[USER_COUNT].ToString() != "") machine.UserCount = int.Parse(dr[USER_COUNT].ToString());
            if (dr[FP_COUNT] != null && dr[FP_COUNT].ToString() != "") machine.FPCount = int.Parse(dr[FP_COUNT].ToString());
            if (dr[LOG_COUNT] != null && dr[LOG_COUNT].ToString() != "") machine.LogCount = int.Parse(dr[LOG_COUNT].ToString());
            if (dr[IP] != null) machine.IPAddress = dr[IP].ToString();
            if (dr[CODE] != null) machine.RegisterCode = dr[CODE].ToString();
            if (dr[SESSION_ID] != null) machine.SessionID = dr[SESSION_ID].ToString();
            if (dr[TYPE] != null) machine.DevType = dr[TYPE].ToString();
            if (dr[FIRM_VER] != null) machine.FirmVer = dr[FIRM_VER].ToString();
            if (dr[PUSH_VER] != null) machine.PushVer = dr[PUSH_VER].ToString();
            if (dr[PACKAGE_SIZE] != null && dr[PACKAGE_SIZE].ToString() != "") machine.MaxPackageSize = int.Parse(dr[PACKAGE_SIZE].ToString());

            return true;
        }

        public static Machine GetMachine(string serialNumber)
        {
            DataTable result = funkciestatic.spustiQuery("SELECT * FROM " + TABLENAME + " WHERE " + SERIAL + "='" + Esc(serialNumber) + "'");
            // No stored row: a console message and null, so callers must check for null before
            // using the result.
            if (result.Rows.Count < 1)
            {
                //report log
                Console.WriteLine("Can not find the device.");
                return null;
            }
            // Duplicate serials are resolved by deleting every row with that serial and returning
            // null. For example, two rows for "X1" are both removed, and a later GetMachine("X1")
            // finds none.
            if (result.Rows.Count > 1)
            {
                funkciestatic.spustiQuery("DELETE FROM " + TABLENAME + " WHERE " + SERIAL + "='" + Esc(serialNumber) + "'");
                //report log
                Console.WriteLine("There are more than 1 device in the database.");
                return null;
            }
            // Exactly one row at this point, so it is copied into a freshly defaulted Machine.
            DataRow dr = result.Rows[0];
            Machine mach = new Machine();
            GetModel(dr, ref mach);
            return mach;
        }

        /// <summary>
        /// Changes only the SessionID column for the serial and returns 1 regardless of how many
        /// rows matched.
        /// </summary>
        public static int UpdateSessionIDBySN(string sessionID, string machineSN)
        {
            string dbQuery = "UPDATE " + TABLENAME + " SET " + SESSION_ID + "='" + Esc(sessionID) + "'" + " WHERE " + SERIAL + "='" + Esc(machineSN) + "'";
            funkciestatic.spustiQuery(dbQuery);
            return 1;
        }
    }
}

/*
 * Finds devices through the PLCommPro library, opens a TCP connection handle to one, and reads and
 * writes its named data tables. Terminal's Connect and Disconnect guard the flag, while
 * ConnectInternal and DisconnectInternal keep the native handle in connHandle; every table routine
 * calls CheckConnection first, so Connect must come before them. Users are stored as a row in the
 * user table plus a row in the userauthorize table, both keyed by Pin. Reads come back as
 * CRLF-separated, comma-separated text that TableData parses, writes go out as tab-separated
 * Name=Value rows, and negative library results become ApplicationException through
 * ThrowErrorCode.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace BRIDETOR.BiometricCom.Biometric
{
	/// <summary>
	/// Terminal with ACP/PULL protocol (ZKSoftware Inc.).
	/// Reference:
	///		ZKAccess Software SDK User Manual V 1.4.6
	///		http://www.zksoftware.com (Downolad SDK: ZKAccess Software SDK V 1.4.6)
	/// </summary>
	public class AcpPullTerminal : Terminal
	{
		/// <summary>
		/// Outcome of CheckState: Unknown while probing, Ok when the first connect works,
		/// OkOnSecondConnect when only the retry works, Error when both fail.
		/// </summary>
		public enum ACPState { acpsUnknown, acpsOk, acpsError, apcsOkOnSecondConnect };

		/// <summary>
		/// Each value maps one-to-one to a device table name through DataTableToString and back
		/// through DataTableFromString.
		/// </summary>
		public enum DataTable
		{
			dtUser,
			dtUserAuthorize,
			dtHoliday,
			dtTimeZone,
			dtTransaction,
			dtFirstCard,
			dtMultiCard,
			dtInOutFun,
			dtTemplateV10
		};

		/// <summary>
		/// Milliseconds; it goes into the connection string and is quoted in the no-response error
		/// message.
		/// </summary>
		public const int timeout = 10000;

		private IntPtr connHandle;
		private ACPState state;
		/// <summary>
		/// Per instance, not per device, so a fresh AcpPullTerminal writes the default time zones
		/// again on its first CreateUser.
		/// </summary>
		private bool defaultTimeZonesCreated;

		public AcpPullTerminal()
		{
			connHandle = IntPtr.Zero;
			Port = 4370;
			defaultTimeZonesCreated = false;
		}

		public string MACAddress { get; set; }
		public string SerialNumber { get; set; }
		public string Device { get; set; }
		public string Version { get; set; }

		public ACPState State
		{
			get { return state; }
		}

		public bool IsValid
		{
			get
			{
				if (String.IsNullOrEmpty(IPAddress))
					return false;

				return Regex.IsMatch(IPAddress, @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");
			}
		}

		/// <summary>
		/// Broadcasts a UDP search; each reply line becomes a terminal, and lines without a valid
		/// IP are dropped.
		/// </summary>
		public static List<AcpPullTerminal> SearchDevices()
		{
			List<AcpPullTerminal> result = new List<AcpPullTerminal>();

			byte[] buff = new byte[65536];
			// Passing the first element by reference lets the library write its reply text into
			// the array.
			int res = PLCommPro.SearchDevice("UDP", "255.255.255.255", ref buff[0]);
			if (res < 0)
				ThrowErrorCode((PLCErrorCode)res);

			// The array starts zero-filled, so the decoded text ends at the first NUL, where
			// DataToRecords cuts it.
			string data = Encoding.Default.GetString(buff);
			var recs = TableData.DataToRecords(data);
			foreach (var rec in recs)
			{
				var terminal = new AcpPullTerminal();
				terminal.InitFromDefinitionString(rec);
				if (terminal.IsValid)
					result.Add(terminal);
			}

			return result;
		}

		public void InitFromDefinitionString(string acpDef)
		{
			string[] values = acpDef.Split(',');
			foreach (var val in values)
			{
				var nameValue = val.Split('=');
				if (nameValue.Length != 2)
					continue;

				switch (nameValue[0].ToUpper())
				{
					case "MAC":
						this.MACAddress = nameValue[1];
						break;
					case "IP":
						this.IPAddress = nameValue[1];
						break;
					case "SN":
						this.SerialNumber = nameValue[1];
						break;
					case "DEVICE":
						this.Device = nameValue[1];
						break;
					case "VER":
						this.Version = nameValue[1];
						break;
				}
			}
		}

		/// <summary>
		/// Probes the device by connecting twice at most. An open connection is closed first so the
		/// probe starts fresh. The state records whether only the second attempt worked.
		/// ConnectInternal throws on a failed connect; here that attempt counts as not connected.
		/// </summary>
		public void CheckState()
		{
			state = ACPState.acpsUnknown;

			bool isConnectedBefore = this.IsConnected;
			if (this.IsConnected)
				this.Disconnect();

			try { this.Connect(); } catch (ApplicationException) { }
			if (this.IsConnected)
				state = ACPState.acpsOk;
			else
			{
				try { this.Connect(); } catch (ApplicationException) { }
				if (this.IsConnected)
					state = ACPState.apcsOkOnSecondConnect;
				else
					state = ACPState.acpsError;
			}

			// Disconnect only if isn't connected on input.
			if (!isConnectedBefore && this.IsConnected)
				Disconnect();
		}

		/// <summary>
		/// The password field is sent empty. A zero handle means failure and ThrowLastError throws,
		/// so whenever this returns, the result is true.
		/// </summary>
		protected override bool ConnectInternal()
		{
			string connStrs = string.Format("protocol=TCP,ipaddress={0},port={1},timeout={2},passwd=", IPAddress, Port, timeout);
			connHandle = PLCommPro.Connect(connStrs);
			bool connected = (connHandle != IntPtr.Zero);
			if (!connected)
				ThrowLastError();

			return connected;
		}

		protected override void DisconnectInternal()
		{
			PLCommPro.Disconnect(connHandle);
			// Cleared so the closed handle is not passed to the library again.
			connHandle = IntPtr.Zero;
		}

		/// <summary>
		/// Reads both tables in full and joins them on Pin by linear search; a user with no
		/// userauthorize row keeps the default AuthorizeTimezoneId and AuthorizeDoorId.
		/// </summary>
		public override UserList ReadUserList()
		{
			UserList result = new UserList();

			TableData users = GetDeviceData(DataTable.dtUser);
			TableData userTimeZones = GetDeviceData(DataTable.dtUserAuthorize);
			for (int i = 0; i < users.RecordCount; i++)
			{
				int pin		= int.Parse(users.GetRecVal(i, "Pin"));
				AcpPullUser user	= new AcpPullUser();
				user.Id				= pin;
				user.CardNumber		= users.GetRecVal(i, "CardNo");
				user.Password		= users.GetRecVal(i, "Password");
				user.Group			= users.GetRecVal(i, "Group");
				user.StartTime		= users.GetRecVal(i, "StartTime");
				user.EndTime		= users.GetRecVal(i, "EndTime");

				// The lookup text is the parsed pin turned back into a string, compared exactly
				// against the Pin column.
				int idx = userTimeZones.FindRecord("Pin", pin.ToString());
				if (idx >= 0)
				{
					user.AuthorizeTimezoneId	= int.Parse(userTimeZones.GetRecVal(idx, "AuthorizeTimezoneId"));
					user.AuthorizeDoorId		= int.Parse(userTimeZones.GetRecVal(idx, "AuthorizeDoorId"));
				}

				result.Add(user);
			}

			return result;
		}

		/// <summary>
		/// Casts to AcpPullUser; writes the user row, then deletes every userauthorize row for the
		/// pin before adding one, so after this call the pin has exactly one authorize row.
		/// </summary>
		public override bool CreateUser(User user)
		{
			AcpPullUser acpUser		= user as AcpPullUser;

			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("Pin={0}\t", acpUser.Id));
			sb.Append(string.Format("CardNo={0}\t", acpUser.CardNumber));
			sb.Append(string.Format("Password={0}\t", acpUser.Password));
			sb.Append(string.Format("Group={0}\t", acpUser.Group));
			sb.Append(string.Format("StartTime={0}\t", acpUser.StartTime));
			sb.Append(string.Format("EndTime={0}\t", acpUser.EndTime));
			AddDeviceData(DataTable.dtUser, sb.ToString());

			DeleteDeviceData(DataTable.dtUserAuthorize, "Pin", acpUser.Id.ToString());

			sb = new StringBuilder();
			sb.Append(string.Format("Pin={0}\t", acpUser.Id));
			sb.Append(string.Format("AuthorizeTimezoneId={0}\t", acpUser.AuthorizeTimezoneId));
			sb.Append(string.Format("AuthorizeDoorId={0}\t", acpUser.AuthorizeDoorId));
			AddDeviceData(DataTable.dtUserAuthorize, sb.ToString());

			// Runs only after the user rows were written, because any failing library call above
			// throws first.
			if (!defaultTimeZonesCreated)
			{
				CreateDefaultTimeZones();
				defaultTimeZonesCreated = true;
			}

			return true;
		}

		public override bool UpdateUser(User user)
		{
			// Sends exactly the rows CreateUser sends.
			return CreateUser(user);
		}

		public override bool DeleteUser(int userId)
		{
			DeleteDeviceData(DataTable.dtUser, "Pin", userId.ToString());
			DeleteDeviceData(DataTable.dtUserAuthorize, "Pin", userId.ToString());
			return true;
		}

		/// <summary>
		/// Time zones 1 and 5 are written once per instance.
		/// </summary>
		private void CreateDefaultTimeZones()
		{
			CreateDefaultTimeZone(1);
			CreateDefaultTimeZone(5);
		}

		/// <summary>
		/// One row holds three time fields for each weekday and three holiday sets; Hol2 and Hol3
		/// fields are all 0.
		/// </summary>
		private void CreateDefaultTimeZone(int timeZoneId)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(string.Format("TimezoneId={0}\t", timeZoneId));
			sb.Append("SunTime1=2359\t" + "SunTime2=0\t" + "SunTime3=0\t");
			sb.Append("MonTime1=2359\t" + "MonTime2=0\t" + "MonTime3=0\t");
			sb.Append("TueTime1=2359\t" + "TueTime2=0\t" + "TueTime3=0\t");
			sb.Append("WedTime1=2359\t" + "WedTime2=0\t" + "WedTime3=0\t");
			sb.Append("ThuTime1=2359\t" + "ThuTime2=0\t" + "ThuTime3=0\t");
			sb.Append("FriTime1=2359\t" + "FriTime2=0\t" + "FriTime3=0\t");
			sb.Append("SatTime1=2359\t" + "SatTime2=0\t" + "SatTime3=0\t");
			sb.Append("Hol1Time1=2359\t" + "Hol1Time2=0\t" + "Hol1Time3=0\t");
			sb.Append("Hol2Time1=0\t" + "Hol2Time2=0\t" + "Hol2Time3=0\t");
			sb.Append("Hol3Time1=0\t" + "Hol3Time2=0\t" + "Hol3Time3=0\t");
			AddDeviceData(DataTable.dtTimeZone, sb.ToString());
		}

		#region BRIDETOR API routines

		/// <summary>
		/// Counts rows of the whole table, with no filter or options.
		/// </summary>
		public int GetDeviceDataCount(DataTable table)
		{
			CheckConnection();

			string tableStr = DataTableToString(table);
			int result = PLCommPro.GetDeviceDataCount(connHandle, tableStr, string.Empty, string.Empty);
			if (result < 0)
				ThrowErrorCode((PLCErrorCode)result);

			return result;
		}

		/// <summary>
		/// Fetches every field ("*") of every row into a 10 MiB buffer (10,485,760 bytes); the
		/// first line of the reply must be the header of field names.
		/// </summary>
		public TableData GetDeviceData(DataTable table)
		{
			CheckConnection();

			const int buffSize = 10 * 1024 * 1024;
			byte[] buff = new byte[buffSize];
			string tableStr = DataTableToString(table);
			string fields = "*";
			string filter = string.Empty;
			string options = string.Empty;

			int res = PLCommPro.GetDeviceData(connHandle, ref buff[0], buffSize, tableStr, fields, filter, options);
			if (res < 0)
				ThrowErrorCode((PLCErrorCode)res);

			// Decoded with the system default code page.
			string data = Encoding.Default.GetString(buff);
			TableData result = new TableData();
			result.Load(data);
			return result;
		}

		public void AddDeviceData(DataTable table, string dataRow)
		{
			CheckConnection();

			string tableStr = DataTableToString(table);
			// CRLF ends the row for the library.
			dataRow += "\r\n";
			string options = string.Empty;

			int res = PLCommPro.SetDeviceData(connHandle, tableStr, dataRow, options);
			if (res < 0)
				ThrowErrorCode((PLCErrorCode)res);
		}

		public void DeleteDeviceData(DataTable table, string field, string value)
		{
			CheckConnection();

			string tableStr = DataTableToString(table);
			// Builds a single equality filter, e.g. field "Pin" and value "12" give "Pin=12".
			string filter = string.Format("{0}={1}", field, value);
			string options = string.Empty;

			int res = PLCommPro.DeleteDeviceData(connHandle, tableStr, filter, options);
			if (res < 0)
				ThrowErrorCode((PLCErrorCode)res);
		}

		public static string DataTableToString(DataTable dt)
		{
			switch (dt)
			{
				case DataTable.dtUser:
					return "user";
				case DataTable.dtUserAuthorize:
					return "userauthorize";
				case DataTable.dtHoliday:
					return "holiday";
				case DataTable.dtTimeZone:
					return "timezone";
				case DataTable.dtTransaction:
					return "transaction";
				case DataTable.dtFirstCard:
					return "firstcard";
				case DataTable.dtMultiCard:
					return "multicard";
				case DataTable.dtInOutFun:
					return "inoutfun";
				case DataTable.dtTemplateV10:
					return "templatev10";
				default:
					throw new ApplicationException(string.Format("Unknown data table [{0}].", dt));
			}
		}

		public static DataTable DataTableFromString(string tableName)
		{
			// Exact, case-sensitive match: "User" throws the same error as an unknown name.
			switch (tableName)
			{
				case "user":
					return DataTable.dtUser;
				case "userauthorize":
					return DataTable.dtUserAuthorize;
				case "holiday":
					return DataTable.dtHoliday;
				case "timezone":
					return DataTable.dtTimeZone;
				case "transaction":
					return DataTable.dtTransaction;
				case "firstcard":
					return DataTable.dtFirstCard;
				case "multicard":
					return DataTable.dtMultiCard;
				case "inoutfun":
					return DataTable.dtInOutFun;
				case "templatev10":
					return DataTable.dtTemplateV10;
				default:
					throw new ApplicationException(string.Format("Unknown data table [{0}].", tableName));
			}
		}

		#endregion

		private void ThrowLastError()
		{
			PLCErrorCode errCode = (PLCErrorCode)PLCommPro.PullLastError();
			ThrowErrorCode(errCode);
		}

		/// <summary>
		/// Static so SearchDevices can use it without an instance; it always throws, adding the
		/// timeout to the message only for the no-response code.
		/// </summary>
		private static void ThrowErrorCode(PLCErrorCode errCode)
		{
			string msg = string.Format("PLCommPro communication error [{0}].", errCode);

			if (errCode == PLCErrorCode.pecCommandHasNoResponse)
				msg += string.Format(" Device didn't respond in {0} miliseconds.", timeout);

			throw new ApplicationException(msg);
		}

		/// <summary>
		/// Fields and Records stay null until Load runs.
		/// </summary>
		public class TableData : System.Collections.IEnumerable
		{
			private List<string> fieldList;
			/// <summary>
			/// Maps the upper-cased field name to its column index, so lookups ignore case.
			/// </summary>
			private Dictionary<string, int> fieldDict;

			private List<TableRecord> records;

			public TableData()
			{}

			public List<string> Fields
			{
				get { return fieldList; }
			}

			public List<TableRecord> Records
			{
				get { return records; }
			}

			public int FieldCount
			{
				get { return fieldList.Count; }
			}

			public int RecordCount
			{
				get { return records.Count; }
			}

			/// <summary>
			/// The first record is the header; every later record must have as many comma-separated
			/// values as the header, e.g. header "Pin,CardNo" with row "1" throws, and a value
			/// containing a comma breaks the count the same way.
			/// </summary>
			public void Load(string rawData)
			{
				List<string> recordList = DataToRecords(rawData);

				if (recordList.Count <= 0)
					throw new ApplicationException(string.Format("Expected data table field definition."));

				InitFieldDefinition(recordList[0]);

				recordList.RemoveAt(0);

				records = new List<TableRecord>();
				foreach (string recordStr in recordList)
				{
					TableRecord rec = new TableRecord();
					rec.Load(recordStr);
					if (rec.ValCount != this.FieldCount)
						throw new ApplicationException(string.Format("Invalid record data [{0}] FieldCount={1} ValueCount={2}.", recordStr, this.FieldCount, rec.ValCount));
					records.Add(rec);
				}
			}

			private void InitFieldDefinition(string fieldDef)
			{
				fieldList = new List<string>();
				fieldDict = new Dictionary<string, int>();

				List<string> fields = RecordToFields(fieldDef);
				foreach(string field in fields)
					AddField(field);
			}

			private void AddField(string fieldName)
			{
				int idx = fieldDict.Count;
				fieldList.Add(fieldName);
				// Dictionary.Add throws if two header names differ only in case.
				fieldDict.Add(fieldName.ToUpper(), idx);
			}

			/// <summary>
			/// Returns the index of the first record whose value is exactly equal to the given
			/// text, or -1; an unknown field name throws from the dictionary lookup.
			/// </summary>
			public int FindRecord(string fieldName, string value)
			{
				int fieldIdx = fieldDict[fieldName.ToUpper()];

				for (int i = 0; i < records.Count; i++)
				{
					TableRecord rec = records[i];
					if (rec.Values[fieldIdx] == value)
						return i;
				}

				return -1;
			}

			public string GetRecVal(int recIdx, string fieldName)
			{
				int fieldIdx = fieldDict[fieldName.ToUpper()];
				return records[recIdx].Values[fieldIdx];
			}

			/// <summary>
			/// Cuts at the first NUL and splits on CRLF without empty lines, e.g.
			/// "Pin,CardNo\r\n1,100\r\n\0\0" gives "Pin,CardNo" and "1,100".
			/// </summary>
			public static List<string> DataToRecords(string data)
			{
				data = data.Remove(data.IndexOf('\0'));
				string[] recordsArr = data.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
				return new List<string>(recordsArr);
			}

			public static List<string> RecordToFields(string record)
			{
				string[] fieldsArr = record.Split(',');
				return new List<string>(fieldsArr);
			}

			#region IEnumerable Members

			/// <summary>
			/// Yields TableRecord objects, not field values.
			/// </summary>
			public System.Collections.IEnumerator GetEnumerator()
			{
				return records.GetEnumerator();
			}

			#endregion
		}

		/// <summary>
		/// Holds one row's values in header column order, as split by RecordToFields.
		/// </summary>
		public class TableRecord
		{
			private List<string> valList;

			public void Load(string rawData)
			{
				this.valList = AcpPullTerminal.TableData.RecordToFields(rawData);
			}

			public List<string> Values
			{
				get { return valList; }
			}

			public int ValCount
			{
				get { return valList.Count; }
			}

			/// <summary>
			/// Joins with ", ", e.g. values "1" and "100" give "1, 100".
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < valList.Count; i++)
				{
					if (i > 0)
						sb.Append(", ");
					sb.Append(valList[i]);
				}
				return sb.ToString();
			}
		}
	}
}

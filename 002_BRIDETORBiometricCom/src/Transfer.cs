/*
 * Runs one transfer against biometric terminals and writes a timestamped log. Run checks that the
 * file named by transferFile exists and passes the work to a subclass's RunTransfer. It deletes
 * that file only when no terminal failed. Subclasses wrap each terminal in ConnectTerminal and
 * DisconnectTerminal, which share the terminal and terminalType fields. Every log method ends in
 * LogInfo, which appends to a log file next to the executable; the constructor empties that file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BRIDETOR.BiometricCom.Biometric;

namespace BRIDETOR.BiometricCom
{
	public abstract class Transfer
	{
		public string transferFile;
		public bool verboseLogging;
		/// <summary>
		/// Set when a terminal could not be served; the transfer file is then kept for another run.
		/// </summary>
		protected bool terminalFailed;
		private TerminalType terminalType;
		protected Terminal terminal;
		private string logFile;

		/// <summary>
		/// Each new instance deletes the existing log, so the log file holds only what was written
		/// since the latest Transfer was constructed.
		/// </summary>
		public Transfer()
		{
			this.verboseLogging = false;
			this.CreateLog();
		}

		protected abstract void RunTransfer();

		public void Run()
		{
			try
			{
				// A missing file returns from inside the try, so no Terminating line is logged for
				// that run.
				if (!this.CheckFile())
					return;

				this.LogVerbose("Starting data transfer...");

				this.RunTransfer();

				this.LogVerbose("Data transfer completed.");
				
				// Deletion happens only after RunTransfer returns without throwing and every terminal
				// was served; a file that is missing also returns early with no deletion.
				if (!this.terminalFailed)
					this.RemoveFile();
			}
			catch (Exception exc)
			{
				// On any exception the terminal is released before rethrowing, which also
				// re-enables a ZKEM device that ConnectTerminal disabled.
				this.LogException(exc);
				if (this.terminal != null)
					this.DisconnectTerminal();
				throw exc;
			}
			this.LogInfo("Terminating");
		}

		private bool CheckFile()
		{
			this.LogVerbose(string.Format("Checking transfer file [{0}].", this.transferFile));

			if (!File.Exists(this.transferFile))
			{
				this.LogInfo(string.Format("Transfer file [{0}] not found", this.transferFile));
				return false;
			}

			this.LogVerbose("Transfer file found.");
			return true;
		}
		private void RemoveFile()
		{
			this.LogVerbose(string.Format("Removing transfer file [{0}]...", this.transferFile));
			File.Delete(this.transferFile);
		}
		protected void ConnectTerminal(TerminalType tt, string IP, int port)
		{
			this.LogVerbose(string.Format("Connecting to terminal {0} on port {1}...", IP, port));
			
			// DisconnectTerminal reads terminalType to decide whether the ZKEM refresh and
			// re-enable steps apply.
			this.terminalType = tt;

			switch (this.terminalType)
			{
				case TerminalType.ttZkemKeeper:
					this.terminal = new ZkemKeeperTerminal();
					break;
				case TerminalType.ttAcpPull:
					this.terminal = new AcpPullTerminal();
					break;
				default:
					throw new ApplicationException(string.Format("Unknown terminal type [{0}].", this.terminalType));
			}

			this.terminal.IPAddress = IP;
			this.terminal.Port = port;

			if (!this.terminal.Connect())
				throw new ApplicationException(string.Format("Cannot connect to terminal [{0}].", IP));

			this.LogVerbose("Connection successful.");

			// A ZKEM device stays disabled for the whole transfer until DisconnectTerminal
			// re-enables it.
			if (this.terminalType == TerminalType.ttZkemKeeper)
			{
				var zkem = (this.terminal as ZkemKeeperTerminal);
				
				this.LogVerbose("Disabling ZKEM Keeper terminal...");
				zkem.DisableDevice();
			}
		}
		protected void DisconnectTerminal()
		{
			// Does nothing when no terminal was created or it is no longer connected, so both
			// Run's catch and a subclass's finally can call it.
			if (this.terminal != null && this.terminal.IsConnected)
			{
				if (this.terminalType == TerminalType.ttZkemKeeper)
				{
					var zkem = (this.terminal as ZkemKeeperTerminal);
					
					// The refresh comes before re-enabling and runs only when the terminal reports
					// pending changes.
					if (zkem.NeedDataRefresh)
					{
						this.LogVerbose("Refreshing data on ZKEM Keeper terminal...");
						zkem.RefreshData();
					}

					if (zkem.IsDisabled)
					{
						this.LogVerbose("Enabling ZKEM Keeper terminal...");
						zkem.EnableDevice();
					}
				}

				this.LogVerbose("Disconnecting from terminal...");
				this.terminal.Disconnect();
			}
		}

		protected void CreateLog()
		{
			this.logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BiometricCom.log");

			if (File.Exists(this.logFile))
				File.Delete(this.logFile);
		}

		protected void LogException(Exception exc)
		{
			this.LogInfo("Exception:");
			this.LogInfo(exc.ToString());
		}
		protected void LogInvalidFileFormat(string info)
		{
			this.LogInfo(string.Format("Invalid file format ({0}).", info));
		}
		protected void LogVerbose(string info)
		{
			if (!this.verboseLogging)
				return;

			this.LogInfo(string.Format("    {0}", info));
		}
		protected void LogInfo(string info)
		{
			// The stream is opened and closed for every line and positioned at its end, so each
			// entry lands after earlier ones; text is written in code page 1250 behind an HH:mm:ss
			// prefix.
			var fs = new FileStream(this.logFile, FileMode.OpenOrCreate, FileAccess.Write);
			fs.Seek(fs.Length, SeekOrigin.Begin);

			var sw = new StreamWriter(fs, Encoding.GetEncoding(1250));
			sw.WriteLine(string.Format("{0} {1}", DateTime.Now.ToString("HH:mm:ss"), info));
			sw.Flush();

			fs.Close();
		}
	}
}

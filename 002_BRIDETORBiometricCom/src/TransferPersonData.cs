/*
 * Makes each listed terminal's user table match the persons given in a pipe-delimited transfer
 * file. LoadFile parses the file into one TerminalDef per terminal header, each with its own
 * PersonList. RunTransfer then takes each terminal in turn: it connects, reads the users, deletes
 * those the file does not keep, and creates or updates the rest. Deletion runs before creation on
 * the same in-memory UserList, which Phase II uses to tell updates from creations. A failure on a
 * terminal sets terminalFailed, which makes the base Run keep the transfer file.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using BRIDETOR.BiometricCom.Biometric;

namespace BRIDETOR.BiometricCom
{
	public class TransferPersonData : Transfer
	{
		private	List<TerminalDef> transferDef;

		public TransferPersonData()
			: base()
		{
			base.LogInfo("Personal data transfer");
		}

		protected override void RunTransfer()
		{
			// When parsing fails no terminal is contacted; LoadFile has already logged the reason.
			if (!this.LoadFile())
			{
				base.LogVerbose(string.Format("Error loading transfer file [{0}].", base.transferFile));
				return;
			}

			foreach (TerminalDef td in this.transferDef)
				this.TransferTerminal(td);
		}

		private void TransferTerminal(TerminalDef termDef)
		{
			base.LogInfo(string.Format("Transferring data to terminal [{1}] {0}...", termDef.terminalIP, termDef.terminalType));
			base.LogVerbose(string.Format("Record count in transfer file: {0}", termDef.personList.Count));
			
			// A failure on one terminal is logged and recorded, so the remaining terminals are
			// still processed and the transfer file is kept.
			try
			{
				// Connecting inside the try means a connection failure is also caught here, and
				// the finally still runs DisconnectTerminal.
				base.ConnectTerminal(termDef.terminalType, termDef.terminalIP, 4370);

				base.LogVerbose("Reading user list from terminal...");
				UserList terminalUserList = base.terminal.ReadUserList();
				base.LogVerbose(string.Format("Record count on terminal: {0}", terminalUserList.Count));

				this.DeleteTerminalUsers(termDef.personList, terminalUserList);

				this.CreateTerminalUsers(termDef, terminalUserList);
			}
			catch (Exception exc)
			{
				base.LogException(exc);
				base.terminalFailed = true;
			}
			finally
			{
				base.DisconnectTerminal();
			}
			
		}

		private void DeleteTerminalUsers(PersonList personList, UserList termUsers)
		{
			base.LogVerbose("Phase I – deleting terminal users...");

			// Walks backwards so RemoveAt does not shift entries not yet visited.
			for (int i = termUsers.Count - 1; i >= 0; i--)
			{
				User termUser = termUsers[i];

				if (!personList.ContainsPerson(termUser.Id))
				{
					base.LogInfo(string.Format("Removing user [{0}]", termUser.Id));
					base.terminal.DeleteUser(termUser.Id);
					termUsers.RemoveAt(i);
				}
				else
				{
					// Example: terminal user 5 holds card X, while the file gives card X to person
					// 7 and card Y to person 5. User 5 is deleted here and dropped from termUsers,
					// so Phase II creates it again with card Y and creates or updates 7 with X.
					PersonDef pd = personList.GetPersonByCard(termUser.CardNumber);
					if (pd != null && pd.id != termUser.Id)
					{
						base.LogInfo(string.Format("Removing user [{0}] – user has conflicting card number with user [{1}]", termUser.Id, pd.id));
						base.terminal.DeleteUser(termUser.Id);
						termUsers.RemoveAt(i);
					}
				}
			}
		}

		private void CreateTerminalUsers(TerminalDef termDef, UserList termUsers)
		{
			base.LogVerbose("Phase II - creating/updating terminal users...");

			for (int i = 0; i < termDef.personList.Count; i++)
			{
				PersonDef pd = termDef.personList[i];

				base.LogVerbose(string.Format("Searching record [{0}] from transfer file on terminal...", pd.id));
				User terminalUsr = termUsers.GetUserById(pd.id);
				if (terminalUsr != null)
				{
					base.LogVerbose(string.Format("Record [{0}] found on terminal. Detecting record changes...", pd.id));

					if (base.verboseLogging)
						this.LogUserCompare(pd, terminalUsr);

					if (!pd.IsSame(terminalUsr))
					{
						base.LogInfo(string.Format("Updating user [{0}]", pd.id));
						// The User object read from the terminal is passed to pd.UpdateUser and
						// then that same object goes to terminal.UpdateUser.
						pd.UpdateUser(termDef.terminalType, terminalUsr);

						base.terminal.UpdateUser(terminalUsr);
					}
					else
					{
						base.LogVerbose(string.Format("No changes detected for record [{0}].", pd.id));
					}
				}
				else
				{
					base.LogInfo(string.Format("Creating user [{0}]", pd.id));
					terminalUsr = pd.CreateUser(termDef.terminalType);

					base.terminal.CreateUser(terminalUsr);
				}
				base.LogVerbose(string.Empty);
			}
		}

		private void LogUserCompare(PersonDef personDef, User termUsr)
		{
			// Feeds only the verbose log; the two type checks are independent, and a User of
			// neither type logs nothing.
			if (termUsr is ZkemKeeperUser)
			{
				ZkemKeeperUser tu = termUsr as ZkemKeeperUser;

				// The file's name is cut to its first 23 characters before comparing, so a longer
				// name is compared by that prefix.
				string terminalName = personDef.name;
				if (terminalName.Length > 23)
					terminalName = terminalName.Substring(0, 23);

				base.LogVerbose(string.Format("Comparing ids: [{0}] <-> [{1}] same: {2}",
					personDef.id, tu.Id, personDef.id == tu.Id));
				base.LogVerbose(string.Format("Comparing names: [{0}] <-> [{1}] same: {2}",
					terminalName, tu.Name, terminalName == tu.Name));
				base.LogVerbose(string.Format("Comparing cards: [{0}] <-> [{1}] same: {2}",
					personDef.CardNumber, tu.CardNumber, personDef.CardNumber == tu.CardNumber));
				base.LogVerbose(string.Format("Comparing privileges: [{0}] <-> [{1}] same: {2}",
					personDef.PrivilegeZKEM, tu.Privilege, personDef.PrivilegeZKEM == tu.Privilege));
			}

			if (termUsr is AcpPullUser)
			{
				AcpPullUser tu = termUsr as AcpPullUser;

				base.LogVerbose(string.Format("Comparing ids: [{0}] <-> [{1}] same: {2}",
					personDef.id, tu.Id, personDef.id == tu.Id));
				base.LogVerbose(string.Format("Comparing cards: [{0}] <-> [{1}] same: {2}",
					personDef.CardNumber, tu.CardNumber, personDef.CardNumber == tu.CardNumber));
			}
		}

		private bool LoadFile()
		{
			bool result = true;

			base.LogInfo(string.Format("Loading transfer file=[{0}]",base.transferFile));
			this.transferDef = new List<TerminalDef>();

			// recDefExpected tells whether the next line is a person line or a terminal header;
			// recCount counts person lines against the header's defCount.
			TerminalDef termDef = null;
			bool recDefExpected = false;
			int recCount = 0;
			int defCount = 0;

			StreamReader sr = new StreamReader(base.transferFile, Encoding.GetEncoding(1250));
			while (!sr.EndOfStream)
			{
				string fileRec = sr.ReadLine();

				if (!recDefExpected)
				{
					//Terminal definition record
					string[] fileRecSplit = fileRec.Split(new char[]{'|'}, StringSplitOptions.RemoveEmptyEntries);
					// The header split drops empty fields, so runs of pipes collapse, and fields
					// past the third are ignored.
					if (fileRecSplit.Length < 3)
					{
						base.LogInvalidFileFormat("terminal definition: terminalType|IP|ItemCount");
						result = false;
						break;
					}

					termDef = new TerminalDef();
					
					int tt;
					if (!int.TryParse(fileRecSplit[0], out tt))
					{
						base.LogInvalidFileFormat("Terminal type");
						result = false;
						break;
					}
					termDef.terminalType = (TerminalType)tt;
					
					termDef.terminalIP = fileRecSplit[1];
					
					if (!int.TryParse(fileRecSplit[2], out defCount))
					{
						base.LogInvalidFileFormat("ItemCount in terminal definition");
						result = false;
						break;
					}
					
					recCount = 0;

					this.transferDef.Add(termDef);
					recDefExpected = defCount > 0;
				}
				else
				{
					//Person definition records
					string[] fileRecSplit = fileRec.Split(new char[] { '|' });
					// Person lines keep empty fields, so a blank name or card is caught below
					// instead of shifting later fields.
					if (fileRecSplit.Length < 4)
					{
						base.LogInvalidFileFormat("person definition: person_id|name|card_id|privilege");
						result = false;
						break;
					}

					int sifra;
					if (!int.TryParse(fileRecSplit[0], out sifra))
					{
						base.LogInvalidFileFormat(string.Format("invalid person id [{0}]", fileRecSplit[0]));
						result = false;
						break;
					}

					if (fileRecSplit[1] == string.Empty)
					{
						base.LogInvalidFileFormat(string.Format("empty person name [{0}]", fileRec));
						result = false;
						break;
					}

					if (fileRecSplit[2] == string.Empty)
					{
						base.LogInvalidFileFormat(string.Format("empty card id [{0}]", fileRec));
						result = false;
						break;
					}

					byte privLevel;
					if (!byte.TryParse(fileRecSplit[3], out privLevel))
					{
						base.LogInvalidFileFormat(string.Format("invalid privilege [{0}]", fileRecSplit[3]));
						result = false;
						break;
					}
					if (privLevel != 0 && privLevel != 1)
					{
						base.LogInvalidFileFormat(string.Format("invalid privilege level [{0}]", privLevel));
						result = false;
						break;
					}

					PersonDef pd = new PersonDef();
					pd.id = sifra;
					pd.name = fileRecSplit[1];

					if (!pd.SetCardNumber(fileRecSplit[2]))
					{
						base.LogInvalidFileFormat(string.Format("invalid card number [{0}]", fileRecSplit[2]));
						result = false;
						break;
					}

					pd.Privilege = privLevel;

					// Duplicates are checked only within the current terminal's list, so the same
					// id or card may appear under different terminals.
					if (termDef.personList.ContainsPerson(pd.id))
					{
						base.LogInvalidFileFormat(string.Format("duplicate user id [{0}]", pd.id));
						result = false;
						break;
					}

					if (termDef.personList.ContainsCard(pd.CardNumber))
					{
						base.LogInvalidFileFormat(string.Format("duplicate card number [{0}]", pd.CardNumber));
						result = false;
						break;
					}
					
					termDef.personList.Add(pd);
					recCount++;
					// Example: with a header count of 2, the second person line turns
					// recDefExpected false, and the third line is parsed as the next header.
					if (recCount >= defCount)
						recDefExpected = false;
				}
			}
			// A short final block fails the load like every other check.
			if (result)
				if (recCount < defCount)
				{
					base.LogInvalidFileFormat(string.Format("declared item count={0} actual item count={1}", defCount, recCount));
					result = false;
				}

			// Each break leaves the loop with result false but still reaches this close and the
			// terminal count log.
			sr.Close();

			base.LogInfo(string.Format("Terminal count={0}", this.transferDef.Count));
			return result;
		}
	}
}

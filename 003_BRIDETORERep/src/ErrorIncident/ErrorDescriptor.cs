/*
 * Records one error as a code, a description, an optional command text and a call stack, filled by
 * whichever Init method matches the error source and then written to or read from XML. Save and
 * Load use the same element names, with the call stack nested in its own element.
 */
using System;
using System.Xml;

using BRIDETOR.ERep.Debugger;

namespace BRIDETOR.ERep.ErrorIncident
{
	public class ErrorDescriptor
	{
		string errorCode;
		string description;
		string command;
		CallStack callStack;

		public ErrorDescriptor()
		{
			errorCode = String.Empty;
			description = String.Empty;
			command = String.Empty;
			callStack = new CallStack();
		}

		public string ErrorCode
		{
			get { return errorCode; }
		}

		public string Description
		{
			get { return description; }
		}

		public string Command
		{
			get { return command; }
		}

		public CallStack CallStack
		{
			get { return callStack; }
		}

		public void InitManagedException(Exception exc)
		{
			if (exc == null)
				return;

			errorCode = exc.GetType().Name;
			description = exc.Message;

			callStack.InitFromStackTrace(exc.StackTrace);
		}

		/// <summary>
		/// The code is rendered as eight hex digits, e.g. 255 becomes "0x000000FF", and the
		/// faulting address becomes the only frame this method adds.
		/// </summary>
		public void InitNativeException(uint exceptionCode, uint address,
			string excDesc)
		{
			errorCode = String.Format("0x{0:X8}", exceptionCode);
			description = excDesc;
			callStack.AddFrame(address);
		}

		public void InitOLEDBError(uint code, string descr, string sqlCmd)
		{
			errorCode = String.Format("0x{0:X8}", code);
			description = descr;
			command = sqlCmd;
		}

		public void InitMacroError(string code, string descr)
		{
			errorCode = code;
			description = descr;
		}
    
    /// <summary>
    /// errorcode is written even when empty; the other parts only when set, and the callstack
    /// element only when the stack has frames.
    /// </summary>
    public void Save(XmlWriter writer)
		{
			writer.WriteElementString("errorcode", errorCode);

			if (!String.IsNullOrEmpty(description))
				writer.WriteElementString("description", description);

			if (!String.IsNullOrEmpty(command))
				writer.WriteElementString("command", command);

			if (!callStack.IsEmpty)
			{
				writer.WriteStartElement("callstack");
					callStack.Save(writer);
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Fields without a matching element keep their current values.
		/// </summary>
		public void Load(XmlNodeList nodes)
		{
			foreach (XmlNode exceptionNode in nodes)
			{
				if (exceptionNode.NodeType == XmlNodeType.Element)
				{
					switch (exceptionNode.Name)
					{
						case "errorcode":
							errorCode = exceptionNode.InnerText;
							break;
						case "description":
							description = exceptionNode.InnerText;
							break;
						case "command":
							command = exceptionNode.InnerText;
							break;
						case "callstack":
							callStack.Load(exceptionNode.ChildNodes);
							break;
					}
				}
			}	
		}
  	}
}

/*
 * Holds one call-stack frame: address, namespace, class, method, parameter text, offset, source
 * file and line, with -1 and empty strings meaning unset. A frame is filled either from one text
 * row of an exception stack trace or from XML. Save writes only the fields that are set, so
 * loading a saved frame into a fresh one gives back the same values and leaves unset fields at
 * their constructor defaults.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace BRIDETOR.ERep.Debugger
{
	public class StackFrame
	{
		#region Fields

		long address;
		string nSpace;
		string className;
		string methodName;
		string methodParams;
		long offset;
		string srcFile;
		int srcLine;

		#endregion

		#region Constructor

		public StackFrame()
		{
			address = -1;
			nSpace = String.Empty;
			className = String.Empty;
			methodName = String.Empty;
			methodParams = String.Empty;
			offset = -1;
			srcFile = String.Empty;
			srcLine = -1;
		}

		#endregion

		#region Properties

		public long Address
		{
			get { return address; }
			set { address = value; }
		}

		public string NSpace
		{
			get { return nSpace; }
			set { nSpace = value; }
		}

		public string ClassName
		{
			get { return className; }
			set { className = value; }
		}

		public string MethodName
		{
			get { return methodName; }
			set { methodName = value; }
		}

		public string MethodParams
		{
			get { return methodParams; }
			set { methodParams = value; }
		}

		public long Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public string SrcFile
		{
			get	{ return srcFile;	}
			set	{	srcFile = value; }
		}

		public int SrcLine
		{
			get	{ return srcLine;	}
			set	{	srcLine = value; }
		}

		/// <summary>
		/// True once a source path was parsed or loaded, even when the line is -1 (no srcline
		/// element) or 0 (the line text was not a number).
		/// </summary>
		public bool HasSourceLocation
		{
			get { return !String.IsNullOrEmpty(srcFile); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses a row such as "at NS.Cls.Method(int a) in C:\f.cs:line 42" or, from Mono,
		/// "at NS.Cls.Method (int a) [0x00002] in /f.cs:42"; a row without '(', such as the
		/// "--- End of stack trace from previous location ---" line of a rethrown exception, leaves
		/// the frame empty.
		/// </summary>
		public void InitFromStackTraceRow(string stackTraceRow)
		{
			if (String.IsNullOrEmpty(stackTraceRow))
				return;

			//Strip leading crap to reveal the call signature
			if (stackTraceRow.IndexOf("at ") >= 0)
				stackTraceRow = stackTraceRow.Substring(stackTraceRow.IndexOf("at ") + 2);

			//Split function signature and source location
			stackTraceRow = stackTraceRow.TrimStart(' ').TrimEnd(' ');
			if (stackTraceRow.IndexOf('(') < 0)
				return;
			string fSig = stackTraceRow.Substring(0, stackTraceRow.IndexOf('(')).TrimEnd(' ');
			stackTraceRow = stackTraceRow.Remove(0, stackTraceRow.IndexOf('(') + 1);

			//Parse function signature
			string[] nameParts = fSig.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

			// Parts are read from the end: the last is the method, the one before it the class,
			// and all earlier ones are joined back with dots, so "A.B.Cls.M" gives namespace
			// "A.B"; nSpace is reset because it is built by prepending.
			nSpace = String.Empty;
			if (nameParts.Length > 0)
			{
				for (int i = nameParts.Length - 1; i >= 0; i--)
				{
					if (i == nameParts.Length - 1)
						this.methodName = nameParts[i];
					else if (i == nameParts.Length - 2)
						this.className = nameParts[i];
					else
					{
						if (nSpace.Length > 0)
							nSpace = "." + nSpace;

						nSpace = nameParts[i] + nSpace;
					}
				}
			}

			methodParams = stackTraceRow.Substring(0, stackTraceRow.IndexOf(')'));
			stackTraceRow = stackTraceRow.Remove(0, stackTraceRow.IndexOf(')') + 1);

			//Get file path and line number
			if (stackTraceRow.IndexOf("in ") >= 0)
				stackTraceRow = stackTraceRow.Substring(stackTraceRow.IndexOf("in ") + 2);
			else
				return;

			stackTraceRow = stackTraceRow.Trim(' ');
			// Windows writes "C:\f.cs:line 42", where +6 skips ":line" plus its trailing space; Mono
			// writes "/f.cs:42", or "<mvid>:0" when it has no debug information and so no file.
			int lineIdx = stackTraceRow.IndexOf(":line");
			int lineSkip = 6;
			if (lineIdx < 0)
			{
				lineIdx = stackTraceRow.LastIndexOf(':');
				lineSkip = 1;
			}
			// Rows with no colon, and Mono's "<mvid>:0" form for code without debug information,
			// end here with no source file set.
			if (lineIdx < 0 || stackTraceRow.StartsWith("<"))
				return;
			srcFile = stackTraceRow.Substring(0, lineIdx);
			int.TryParse(stackTraceRow.Substring(lineIdx + lineSkip), out srcLine);
		}

		/// <summary>
		/// Writes one child element per set field into the element the caller has open, so Load can
		/// leave missing fields at their defaults.
		/// </summary>
		public void Save(XmlWriter writer)
		{
			if (address != -1)
				writer.WriteElementString("address", address.ToString());

			if (!String.IsNullOrEmpty(nSpace))
				writer.WriteElementString("namespace", nSpace);

			if (!String.IsNullOrEmpty(className))
				writer.WriteElementString("class", className);

			if (!String.IsNullOrEmpty(methodName))
				writer.WriteElementString("method", methodName);

			if (!String.IsNullOrEmpty(methodParams))
				writer.WriteElementString("params", methodParams);

			if (offset != -1)
				writer.WriteElementString("offset", offset.ToString());

			if (!String.IsNullOrEmpty(srcFile))
				writer.WriteElementString("srcfname", srcFile);

			if (srcLine != -1)
				writer.WriteElementString("srcline", srcLine.ToString());
		}

		/// <summary>
		/// Reads child elements by the names Save writes, skipping other node kinds and unknown
		/// names; a field without an element keeps its current value, and a non-numeric address,
		/// offset or srcline makes Parse throw FormatException.
		/// </summary>
		public void Load(XmlNodeList nodes)
		{
			foreach (XmlNode xNode in nodes)
			{
				if (xNode.NodeType == XmlNodeType.Element)
				{
					switch (xNode.Name)
					{
						case "address":
							address = long.Parse(xNode.InnerXml);
							break;
						case "namespace":
							nSpace = xNode.InnerText;
							break;
						case "class":
							className = xNode.InnerText;
							break;
						case "method":
							methodName = xNode.InnerText;
							break;
						case "params":
							methodParams = xNode.InnerText;
							break;
						case "offset":
							offset = long.Parse(xNode.InnerXml);
							break;
						case "srcfname":
							srcFile = xNode.InnerText;
							break;
						case "srcline":
							srcLine = int.Parse(xNode.InnerXml);
							break;
					}
				}
			}
		}

		#endregion
	}
}

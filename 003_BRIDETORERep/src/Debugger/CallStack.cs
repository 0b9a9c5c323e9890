using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

namespace BRIDETOR.ERep.Debugger
{
	// trida uchovava informace o zasobniku volani aka call stack
	public class CallStack : IEnumerable
	{
		private List<StackFrame> frames;

		// *****************************************************
		// verejne metody

		public CallStack()
		{
			frames = new List<StackFrame>();
		}

		public bool IsEmpty
		{
			get { return frames.Count == 0; }
		}

		// vrati prvni ramec (= frame) call stacku
		public StackFrame FirstFrame
		{
			// Throws ArgumentOutOfRangeException on an empty stack; check IsEmpty first.
			get { return frames[0]; }
		}

		// inicializuje call stack z predaneho stringu reprezentujiciho call stack
		public void InitFromStackTrace(string stackTrace)
		{
			// Cleared before the null check, so a null or empty trace leaves an empty stack rather
			// than the old frames.
			frames.Clear();

			if (String.IsNullOrEmpty(stackTrace))
				return;

			// call stack se sklada z podretezcu oddelenych CRLF (Mono: LF), kazdy podretezec reprezentuje jeden frame
			string[] rows = stackTrace.Split(new[] {"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string row in rows)
			{
				StackFrame f = new StackFrame();
				f.InitFromStackTraceRow(row);
				frames.Add(f);
			}
		}

		// vlozi ramec call stacku z predanych hodnot, hodnoty se nekontroluji

		// addreses-only (pouze pro nativni stack trace aplikace)
		public void AddFrame(long address)
		{
			// Fields not set here keep the defaults chosen by StackFrame.
			StackFrame f = new StackFrame();

			f.Address = address;

			frames.Add(f);
		}

		// addreses + source (pouze pro nativni stack trace aplikace)
		public void AddFrame(long address, string srcFile, int srcLine)
		{
			StackFrame f = new StackFrame();

			f.Address = address;
			f.SrcFile = srcFile;
			f.SrcLine = srcLine;

			frames.Add(f);
		}

		// install .NET address data
		public void AddFrame(string nSpace, string className, string methodName, string methodParams, long offset)
		{
			StackFrame f = new StackFrame();

			f.NSpace = nSpace;
			f.ClassName = className;
			f.MethodName = methodName;
			f.MethodParams = methodParams;
			f.Offset = offset;

			frames.Add(f);
		}

		// install .NET, addreses + sorurce data
		public void AddFrame(string nSpace, string className, string methodName, string methodParams,
			string srcFile, int srcLine)
		{
			StackFrame f = new StackFrame();

			f.NSpace = nSpace;
			f.ClassName = className;
			f.MethodName = methodName;
			f.MethodParams = methodParams;
			f.SrcFile = srcFile;
			f.SrcLine = srcLine;

			frames.Add(f);
		}

		// *****************************************************
		// serializace / deserializace a prochazeni ramcu

		public void Save(XmlWriter writer)
		{
			// Frames are written in list order, so Load restores the same order and FirstFrame
			// stays the top frame.
			foreach (StackFrame f in frames)
			{
				writer.WriteStartElement("frame");
				f.Save(writer);
				writer.WriteEndElement();
			}
		}

		public void Load(XmlNodeList nodes)
		{
			// Replaces any frames already held instead of appending.
			frames.Clear();
			foreach (XmlNode node in nodes)
			{
				if (node.NodeType != XmlNodeType.Element)
					continue;

				switch (node.Name)
				{
					case "frame":
						StackFrame f = new StackFrame();
						f.Load(node.ChildNodes);
						frames.Add(f);
						break;

					default:
						// ignore other nodes
						break;
				}
			}
		}

		// umozni pouzit pro pruchod foreach
		public IEnumerator GetEnumerator()
		{
			return frames.GetEnumerator();
		}

	}

}

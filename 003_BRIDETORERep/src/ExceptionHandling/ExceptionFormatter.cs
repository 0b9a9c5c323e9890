/*
 * Turns an exception and its chain of inner exceptions into a readable text report, built once in
 * the constructor. Each exception contributes a numbered signature line and its stack trace,
 * parsed into frames through CallStack; when the first frame's source file exists on disk, its
 * source line is printed above the frames. If any step throws for one exception, its message and
 * raw stack trace are used instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using BRIDETOR.ERep.Debugger;

namespace BRIDETOR.ERep.ExceptionHandling
{
	public class ExceptionFormatter
	{
		#region Internals

		Exception fullExc;
		Exception actExc;

		string fullExceptionInfo;

		#endregion

		#region Constructor

		public ExceptionFormatter(Exception aExc)
		{
			fullExc = aExc;
			actExc = fullExc;

			// Stays "?" when the exception is null, since LoadFullExceptionInfo then returns at
			// once.
			fullExceptionInfo = "?";
			LoadFullExceptionInfo();
		}

		#endregion

		#region Properties

		public Exception BaseException
		{
			get { return fullExc == null ? null : fullExc.GetBaseException(); }
		}

		public string BaseSignature
		{
			get 
			{ 
				if (BaseException == null)
					return "?";

				return GetExceptionSignature(BaseException);
			}
		}

		public string FullExceptionInfo
		{
			get { return fullExceptionInfo;	}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Numbers run from 1 for the outermost exception, but each block is inserted at the front,
		/// so the text lists the innermost first: an outer A wrapping B gives "2: B..." then "1:
		/// A...". actExc is left null afterwards.
		/// </summary>
		void LoadFullExceptionInfo()
		{
			if (actExc == null)
				return;

			StringBuilder sbInfo = new StringBuilder();

			int nExc = 1;
			do
			{
				if (sbInfo.Length > 0)
					sbInfo.Insert(0, "\r\n");

				sbInfo.Insert(0, GetExceptionInfo(actExc, nExc));

				nExc++;
				actExc = actExc.InnerException;

			} while (actExc != null);

			fullExceptionInfo = sbInfo.ToString();
		}

		string GetExceptionInfo(Exception exc, int excIdx)
		{
			StringBuilder sbExceptionInfo = new StringBuilder();

			try
			{
				sbExceptionInfo.Append(String.Format("{0}: {1}", excIdx,
					GetExceptionSignature(exc)));
				sbExceptionInfo.Append("\r\n");

				sbExceptionInfo.Append(FormatStackTrace(exc.StackTrace));
			}
			catch //Simple break, if procedures in debug information failed
			{
				// The fallback is appended after whatever the try block already wrote, such as the
				// signature line.
				sbExceptionInfo.Append(exc.Message + "\r\n\r\n" + exc.StackTrace);
			}

			return sbExceptionInfo.ToString();
		}

		static string GetExceptionSignature(Exception exc)
		{
			string excMessage = exc.Message;
			if (String.IsNullOrEmpty(excMessage))
				excMessage = "— empty exception message —";

			return String.Format("{0} [{1}]", exc.GetType().Name, excMessage);
		}

		string FormatStackTrace(string stackTrace)
		{
			CallStack cs = new CallStack();
			cs.InitFromStackTrace(stackTrace);
			if (cs.IsEmpty)
				return String.Empty;

			List<StackItem> csItems = new List<StackItem>();
			foreach (StackFrame sFrame in cs)
				csItems.Add(new StackItem(sFrame));

			StringBuilder sbStackTrace = new StringBuilder();

			// Only the first frame's source line is shown; an empty result adds nothing, so the
			// frame list follows directly.
			StackItem firstItem = csItems[0];

			//Выводим строку исходного кода, которая привела к исключению	
			if (firstItem.HasSourceFile)
			{
				string sourceInfo = firstItem.GetSourceInfo();

				if (!String.IsNullOrEmpty(sourceInfo))
					sbStackTrace.Append("\r\n" + sourceInfo + "\r\n\r\n");
			}

			foreach (StackItem cItem in csItems)
				sbStackTrace.Append(String.Format("{0}\r\n", cItem.ToString()));

			return sbStackTrace.ToString();
		}

		#endregion

		#region Internal class StackItem

		class StackItem
		{
			StackFrame frame;

			public StackItem(StackFrame sf)
			{
				frame = sf;
			}

			public bool HasSourceLocation
			{
				get { return frame.HasSourceLocation; }
			}

			public bool HasSourceFile
			{
				get 
				{ 
					if (!HasSourceLocation)
						return false;

					return File.Exists(frame.SrcFile);
				}
			}

			/// <summary>
			/// Отображает информацию о элементе
			/// </summary>
			public override string ToString()
			{
				// Frames without a source location show parameters and namespace after "×"; frames
				// with one show file and line after "•" and drop the parameters.
				if (!HasSourceLocation)
				{
					return String.Format("× {0}.{1}({2}) -> {3}",
						frame.ClassName, frame.MethodName,
						frame.MethodParams, frame.NSpace);
				}
				else
				{
					return String.Format("• {0}.{1}() -> {2} [{3}]",
						frame.ClassName, frame.MethodName, frame.SrcFile, 
						frame.SrcLine);
				}
			}

			/// <summary>
			/// Получает строку исходного кода, которая привела к исключению
			/// </summary>
			public string GetSourceInfo()
			{
				// Lines are counted from 1; if SrcLine is 0, negative or past the end, the loop
				// reads to the end and returns an empty string. A line holding only a closing
				// brace also yields empty, so FormatStackTrace prints no source line for it.
				if (!HasSourceFile)
					return "— source file not found —";

				int curLine = 0;
				int neededLine = frame.SrcLine;
				string foundString = String.Empty;

				StreamReader sr = new StreamReader(frame.SrcFile);

				while (!sr.EndOfStream)
				{
					string srcString = sr.ReadLine();
					curLine++;

					if (curLine == neededLine)
					{
						foundString = srcString.TrimStart(' ', '\t').TrimEnd(' ', '\t');

						if (foundString == "}")
							foundString = String.Empty;

						break;
					}
				}

				sr.Close();

				return foundString;
			}
		}

		#endregion
	}
}

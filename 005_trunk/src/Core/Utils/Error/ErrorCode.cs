/*
 * Serializable error record holding application, client and internal codes, a trace level,
 * messages, a stack trace and its creation time. It can be built from an optional exception. It
 * formats its code as text, writes itself to the trace when the ErrorManagement switch allows its
 * level, and looks up a label for its client code. Because it is serializable, it can travel in
 * the remoting call context between ServerSink and ClientSink.
 */
using System;
using System.Collections;
using System.Diagnostics;
namespace TelbeTro.Suite.Core.Utils.Error
{
	// ErrorCode AA-CCC-IIII
	// AA 2 digits for Application Code
	// CCC 3 digits for Client Code
	// IIII 4 digits for Internal Code
	[Serializable()]
	public class ErrorCode
	{
		private int applicationCode;
		private int clientCode;
		private int internalCode;
		private TraceLevel level;
		private string applicationMessage;
		private string message;
		private string stackTrace;
		private DateTime date;

		/// <summary>
		/// With an exception, the message joins that exception's message with every inner
		/// exception's message, and the stack trace is taken from the outer exception. Without one,
		/// the current stack trace is captured instead.
		/// </summary>
		public ErrorCode(int applicationCode, int clientCode, int internalCode, TraceLevel level, string applicationMessage, Exception exception)
		{
			this.applicationCode = applicationCode;
			this.clientCode = clientCode;
			this.internalCode = internalCode;
			this.level = level;
			this.date = DateTime.Now;
			this.applicationMessage = applicationMessage;
			this.message = "";
			this.stackTrace = "";

			if (exception != null) 
			{
				this.stackTrace = exception.StackTrace;
				this.message = exception.Message;
				// For example, an outer exception "A" wrapping "B" gives the message "A\nB".
				while (exception.InnerException != null)
				{
					exception = exception.InnerException;
					this.message += "\n" + exception.Message;
				}
			}
			else 
			{
				// Passing true asks for file names and line numbers where debug symbols are
				// available.
				System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(true);
				this.stackTrace = trace.ToString();
				
			}
		}
		
		public override string ToString()
		{
			// For example, codes 1, 2 and 15 give "01-002-0015"; a value wider than its format
			// keeps all of its digits.
			return applicationCode.ToString("00") + "-" + clientCode.ToString("000") + "-" + internalCode.ToString("0000");
		}
		public void WriteTrace()
		{
			// Only Verbose, Warning, Info and Error are handled, so TraceLevel.Off writes nothing.
			// Each line is written only when the switch allows this record's level, and empty
			// parts are skipped.
			switch (level)
			{
				case TraceLevel.Verbose:
					Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceVerbose, "Error : " + date.ToString() + ToString());
					if (applicationMessage != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceVerbose, "Error Application Message : " + applicationMessage);
					if (message != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceVerbose, "Error Message : " + message);
					if (stackTrace != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceVerbose, "Error Stack : " + stackTrace);
					break;
				case TraceLevel.Warning:
					Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceWarning, "Error : " + date.ToString() + ToString());
					if (applicationMessage != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceWarning, "Error Application Message : " + applicationMessage);
					if (message != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceWarning, "Error Message : " + message);
					if (stackTrace != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceWarning, "Error Stack : " + stackTrace);
					break;
				case TraceLevel.Info:
					Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceInfo, "Error : " + date.ToString() + ToString());
					if (applicationMessage != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceInfo, "Error Application Message : " + applicationMessage);
					if (message != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceInfo, "Error Message : " + message);
					if (stackTrace != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceInfo, "Error Stack : " + stackTrace);
					break;
				case TraceLevel.Error:
					Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceError, "Error : " + date.ToString() + ToString());
					if (applicationMessage != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceError, "Error Application Message : " + applicationMessage);
					if (message != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceError, "Error Message : " + message);
					if (stackTrace != "")
						Trace.WriteLineIf(ErrorManagement._traceSwitch.TraceError, "Error Stack : " + stackTrace);
					break;
			}
		}

		public int ApplicationCode 
		{
			get { return applicationCode; }
			set { applicationCode = value;}
		}
		public int ClientCode 
		{
			get { return clientCode; }
			set { clientCode = value;}
		}
		public int InternalCode 
		{
			get { return internalCode; }
			set { internalCode = value;}
		}
		public TraceLevel Level
		{
			get { return level; }
			set { level = value; }
		}
		public string ApplicationMessage 
		{
			get { return applicationMessage; }
			set { applicationMessage = value;}
		}
		public DateTime Date 
		{
			get {return date;}
			set {date = value;}
		}
		/// <summary>
		/// Looks up the label table under the two-digit application code, takes the first entry of
		/// that list, indexes it by the three-digit client code and reads its "fr" entry. For
		/// example, application 1 and client 2 look up "01" and then "002". If any step is missing
		/// or has the wrong type, the formatted code is returned instead.
		/// </summary>
		public string LabelClientCode 
		{
			get 
			{
				try
				{
					return ((System.Collections.Hashtable)((System.Collections.Hashtable)((ArrayList) ErrorManagement.LabelError[applicationCode.ToString("00")])[0])[clientCode.ToString("000")])["fr"].ToString();
				}
				catch
				{
					return ToString();
				}
			}
		}
		public string ExceptionMessage 
		{
			get { return message; }
		}
		public string StackTrace 
		{
			get {return stackTrace;}
		}
	}
}

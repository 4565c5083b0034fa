using System;
using System.Diagnostics;
using System.Configuration;
using System.Collections;
using System.Xml;
using TelbeTro.Suite.Core.Utils.Error.Configuration;
namespace TelbeTro.Suite.Core.Utils.Error
{
	public class ErrorManagement
	{
		/// <summary>
		/// Each thread's list of errors, keyed by its id. Errors stay until Reset, including across
		/// later uses of the same thread.
		/// </summary>
		private static System.Collections.Hashtable _threadErrors = new System.Collections.Hashtable();
		private static System.Collections.Hashtable _labelError = new System.Collections.Hashtable();
		internal static readonly TraceSwitch _traceSwitch = new TraceSwitch(Constants.ErrorManagementTraceSwitchName, Constants.ErrorManagementTraceSwitchDescription);	
		/// <summary>
		/// Runs once per AppDomain. A failure here makes every later use of the class throw
		/// TypeInitializationException.
		/// </summary>
		static ErrorManagement()
		{
			Settings settings = (Settings)ConfigurationSettings.GetConfig(Constants.ErrorLabelSection);
			if (settings != null) 
			{
				foreach(string s in settings.Files) 
				{
					LoadLabel(s);
				}
			}
		}
		private static void LoadLabel (string xmlfile)
		{
			Hashtable storeClient = new Hashtable();
			Hashtable storeInternal = new Hashtable();
			string number;

			Hashtable theLang;
			XmlDocument doc = new XmlDocument();
			doc.Load(xmlfile);

			// labels client

			foreach(XmlNode node in doc.SelectNodes("errorcodes/clients/code"))
			{
				// Each code element maps the name of each of its child elements to that child's
				// text. A number repeated within a section throws ArgumentException.
				number = node.Attributes.GetNamedItem("number").Value;
				theLang = new Hashtable();

				foreach(XmlNode sub in node.ChildNodes) 
				{
					theLang.Add(sub.Name,sub.InnerText);
				}
				storeClient.Add(number,theLang);
			}
			// labels internal
			
			foreach(XmlNode node in doc.SelectNodes("errorcodes/internals/code"))
			{
				number = node.Attributes.GetNamedItem("number").Value;
				theLang = new Hashtable();

				foreach(XmlNode sub in node.ChildNodes) 
				{
					theLang.Add(sub.Name,sub.InnerText);
				}
				storeInternal.Add(number,theLang);
			}

			// LabelError maps the application number to this list, with client labels at index 0
			// and internal labels at index 1. An application number repeated across files throws
			// ArgumentException.
			ArrayList list = new ArrayList();
			list.Add(storeClient);
			list.Add(storeInternal);
			
			// store all
			
			_labelError.Add(doc.SelectSingleNode("errorcodes/application").Attributes.GetNamedItem("number").Value, list);
		}
		public ErrorManagement()
		{
		}

		public static void SetLastError(ArrayList errors)
		{
			foreach(ErrorCode ec in errors)
				SetLastError(ec);
		}

		public static void SetLastError(ErrorCode errorCode)
		{
			lock (_threadErrors.SyncRoot)
			{
				// Appends to the current thread's list, creating the list the first time.
				if (_threadErrors.ContainsKey(AppDomain.GetCurrentThreadId()))
					((ArrayList) _threadErrors[AppDomain.GetCurrentThreadId()]).Add(errorCode);
				else
				{
					ArrayList list = new ArrayList();
					list.Add(errorCode);
					_threadErrors.Add(AppDomain.GetCurrentThreadId(), list);
				}
			}
		}

		public static void SetLastError(int applicationCode, int clientCode, int internalCode, TraceLevel level)
		{
			SetLastError(applicationCode, clientCode, internalCode, level, null, null);
		}
		public static void SetLastError(int applicationCode, int clientCode, int internalCode, TraceLevel level, string applicationMessage)
		{
			SetLastError(applicationCode, clientCode, internalCode, level, applicationMessage, null);
		}
		public static void SetLastError(int applicationCode, int clientCode, int internalCode, TraceLevel level, Exception exception)
		{
			SetLastError(applicationCode, clientCode, internalCode, level, null, exception);
		}
		public static void SetLastError(int applicationCode, int clientCode, int internalCode, TraceLevel level, string applicationMessage, Exception exception)
		{
			ErrorCode errorCode = new ErrorCode(applicationCode, clientCode, internalCode, level, applicationMessage, exception);
			// Traced before it is stored, at the given level.
			errorCode.WriteTrace();
			SetLastError(errorCode);
		}
		/// <summary>
		/// The most recently added error of this thread, or null when there is none.
		/// </summary>
		public static ErrorCode GetLastError()
		{
			if (_threadErrors.ContainsKey(AppDomain.GetCurrentThreadId()))
			{
				ArrayList list = (ArrayList) _threadErrors[AppDomain.GetCurrentThreadId()];
				if (list.Count > 0)
					return (ErrorCode)list[list.Count - 1];
			}
			return null;
		}

		/// <summary>
		/// Empties the list but keeps it registered for the thread.
		/// </summary>
		public static void Reset()
		{
			if (_threadErrors.ContainsKey(AppDomain.GetCurrentThreadId()))
				((ArrayList) _threadErrors[AppDomain.GetCurrentThreadId()]).Clear();
		}

		/// <summary>
		/// Returns the thread's stored list itself, so later errors appear in it. A thread with no
		/// list gets a new empty list.
		/// </summary>
		public static ArrayList AllErrors
		{
			get 
			{
				if (_threadErrors.ContainsKey(AppDomain.GetCurrentThreadId()))
					return (ArrayList) _threadErrors[AppDomain.GetCurrentThreadId()];
				return new ArrayList();
			}
		}

		public static Hashtable LabelError
		{
			get { return _labelError; }
		}

		public static bool HasErrors
		{
			get 
			{
				if (_threadErrors.ContainsKey(AppDomain.GetCurrentThreadId()))
					return ((ArrayList) _threadErrors[AppDomain.GetCurrentThreadId()]).Count>0;
				return false;
			}
		}
	}
}

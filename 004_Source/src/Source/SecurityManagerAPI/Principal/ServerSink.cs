/*
 * Server-side channel sink that, for each incoming request, looks for a principal in the call
 * context under "SecurityModulePrincipal". When one is there, it replaces Thread.CurrentPrincipal
 * with the principal the Security Manager returns for that principal's Id, then passes the request
 * to the next sink. Requests without that slot reach the next sink with the thread principal
 * untouched.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using TelbeTro.Suite.Core.Utils.Remoting;
using TelbeTro.Suite.Core.Security.API.Configuration;

namespace TelbeTro.Suite.Core.Security.API.Principal
{
	public class ServerSink : BaseChannelObjectWithProperties, IServerChannelSink
	{
		private IServerChannelSink _next;

		public ServerSink(IServerChannelSink next)
		{
			_next = next;
		}

		/// <summary>
		/// No response-side work is done here: AsyncProcessResponse does nothing and
		/// GetResponseStream returns null.
		/// </summary>
		public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, Object state, IMessage msg, ITransportHeaders headers, Stream stream)
		{
		}

		public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, Object state, IMessage msg, ITransportHeaders headers)
		{
		  return null;
		}

		public ServerProcessing ProcessMessage(
			IServerChannelSinkStack sinkStack, 
			IMessage requestMsg, 
			ITransportHeaders requestHeaders, 
			Stream requestStream, 
			out IMessage responseMsg, 
			out ITransportHeaders responseHeaders, 
			out Stream responseStream)
		{
			LogicalCallContext callContext = (LogicalCallContext)requestMsg.Properties["__CallContext"];
			if (callContext != null &&  callContext.GetData("SecurityModulePrincipal") != null)
			{
				// the caller's principal is only its claim: its roles and permissions come from the Security Manager
				UserPrincipal principal = (UserPrincipal)callContext.GetData("SecurityModulePrincipal");
				// The manager is looked up through ServiceHelper by the service name from
				// Settings; whatever AuthenticateUser returns, including null, becomes the thread
				// principal.
				Thread.CurrentPrincipal = ((ISecurityManager)ServiceHelper._GetManager(Settings._ServiceName)).AuthenticateUser(principal.Id);
			}

			return _next.ProcessMessage(sinkStack, 
				requestMsg, requestHeaders, requestStream, 
				out responseMsg, out responseHeaders, out responseStream);
		}

		public IServerChannelSink NextChannelSink
		{
			get {return _next;}
			set {_next = value;}
		}
	}
}

/*
 * Server-side channel sink that wraps each remoted call with error collection. It resets
 * ErrorManagement, lets the rest of the chain process the call, then stores
 * ErrorManagement.AllErrors in the reply's logical call context under "Errors" for ClientSink to
 * read. Finally it flushes the trace.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace TelbeTro.Suite.Core.Utils.Error
{
	public class ServerSink : BaseChannelObjectWithProperties, 
		IServerChannelSink
	{
		private IServerChannelSink _next;

		public ServerSink(IServerChannelSink next)
		{
			_next = next;
		}//ServerSink ctor


		public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack,
			Object state, IMessage msg, ITransportHeaders headers, Stream stream)
		{
			// Does nothing, so an asynchronous response passes through this sink with no errors
			// attached.
			return;
		}//AsyncProcessResponse
		

		public Stream GetResponseStream(
			IServerResponseChannelSinkStack sinkStack,
			Object state,
			IMessage msg,
			ITransportHeaders headers)
		{
			// Returns null, so this sink supplies no response stream of its own.
			return null;
		}//GetResponseStream
		

		public ServerProcessing ProcessMessage(
			IServerChannelSinkStack sinkStack,
			IMessage requestMsg,
			ITransportHeaders requestHeaders,
			System.IO.Stream requestStream,
			out IMessage responseMsg,
			out ITransportHeaders responseHeaders,
			out System.IO.Stream responseStream)
		{
			// The reset runs before the next sink and the errors are read after it, so the list
			// attached to the reply is collected around this call.
			ErrorManagement.Reset();

			ServerProcessing processing = 
				_next.ProcessMessage(sinkStack, requestMsg, 
				requestHeaders, requestStream, out responseMsg, out 
				responseHeaders, out responseStream);
			// A null reply message leaves no call context, and then no errors are attached.
			LogicalCallContext callContext = responseMsg == null ? null : (LogicalCallContext)responseMsg.Properties["__CallContext"];
			if (callContext != null) 
			{
				ArrayList errors = ErrorManagement.AllErrors;
				callContext.SetData("Errors", errors);
			}
			Trace.Flush();
			return processing;
		}//ProcessMessage
		
	
		public IServerChannelSink NextChannelSink
		{
			get
			{
				return _next;
			}

			set
			{
				_next = value;
			}//set
		}//NextChannelSink
	}//ServerSink
}//namespace

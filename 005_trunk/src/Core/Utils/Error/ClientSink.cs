/*
 * Client-side remoting message sink that picks up the error list a server places in a call's
 * logical call context under "Errors". For a synchronous call it forwards the message first, then
 * writes each returned ErrorCode to the trace, passes the list to ErrorManagement.SetLastError and
 * frees the slot. The channel-sink members throw because this sink works only on whole messages.
 * ClientSinkProvider is the class that places it in the chain.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace TelbeTro.Suite.Core.Utils.Error
{
	public class ClientSink : BaseChannelSinkWithProperties, IClientChannelSink, IMessageSink
	{
		private IMessageSink _nextMessageSink;

		/// <summary>
		/// The next sink is kept only if it is an IMessageSink; ClientSinkProvider passes the sink
		/// built by the next provider.
		/// </summary>
		public ClientSink(Object next)
		{
			if(next is IMessageSink)
				_nextMessageSink = (IMessageSink)next;
		}//ClientSink


		public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
		{
			// The asynchronous path reads the errors from the outgoing call message before
			// forwarding it, not from a reply.
			if(msg is IMethodCallMessage)
			{
				LogicalCallContext callContext = (LogicalCallContext)msg.Properties["__CallContext"];
				if (callContext != null) 
				{
					System.Collections.ArrayList errors = (System.Collections.ArrayList)callContext.GetData("Errors");
					if (errors != null)
					{
						for (int i=0; i< errors.Count; i++)
							((ErrorCode) errors[i]).WriteTrace();
						ErrorManagement.SetLastError(errors);
						// Freeing the slot stops the list from travelling further in this call
						// context.
						callContext.FreeNamedDataSlot("Errors");
					}
				}
				return _nextMessageSink.AsyncProcessMessage(msg, replySink);
			}
			else 
			{
				return _nextMessageSink.AsyncProcessMessage(msg, replySink);
			}
		}//AsyncProcessMessage


		public IMessage SyncProcessMessage(IMessage msg)
		{
			if(msg is IMethodCallMessage)
			{
				// The reply's call context is read because ServerSink stores the errors there
				// after the call has been processed.
				IMessage returnMsg = _nextMessageSink.SyncProcessMessage(msg);
				LogicalCallContext callContext = (LogicalCallContext)returnMsg.Properties["__CallContext"];
				if (callContext != null) 
				{
					System.Collections.ArrayList errors = (System.Collections.ArrayList)callContext.GetData("Errors");
					if (errors != null)
					{
						for (int i=0; i< errors.Count; i++)
							((ErrorCode) errors[i]).WriteTrace();
						ErrorManagement.SetLastError(errors);
						callContext.FreeNamedDataSlot("Errors");
					}
				}
				return returnMsg;
			}
			else
			{
				return _nextMessageSink.SyncProcessMessage(msg);
			}
		}//SyncProcessMessage


		public void AsyncProcessRequest(IClientChannelSinkStack sinkStack,
			IMessage msg, ITransportHeaders headers, Stream stream)
		{
			// This and the other channel-sink members throw because the sink is meant to be driven
			// only through IMessageSink.
			throw new Exception("wrong sequence");
		}//AsyncProcessRequest


		public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack,
			Object state, ITransportHeaders headers, Stream stream)
		{
			throw new Exception("wrong sequence");
		}//AsyncProcessResponse


		public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
		{
			throw new Exception("wrong sequence");
		}//GetRequestStream


		public void ProcessMessage(IMessage msg,
			ITransportHeaders requestHeaders, Stream requestStream,
			out ITransportHeaders responseHeaders, out Stream responseStream)
		{
			throw new Exception("wrong sequence");
		}//ProcessMessage


		public IClientChannelSink NextChannelSink
		{
			get
			{
				throw new Exception("wrong sequence");
			}
		}//NextChannelSink

		public IMessageSink NextSink
		{
			get
			{
				return _nextMessageSink;
			}
		}//NextSink
	}//ClientSink
}//namespace

/*
 * Client-side remoting message sink that copies the calling thread's principal into the outgoing
 * call's logical call context under "SecurityModulePrincipal", where ServerSink reads it. It works
 * only as an IMessageSink: each message is handed to the next message sink, and every
 * IClientChannelSink member throws.
 */
using System;
using System.IO;
using System.Threading;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace TelbeTro.Suite.Core.Security.API.Principal
{
	public class ClientSink : BaseChannelSinkWithProperties, IClientChannelSink, IMessageSink
	{
		private IMessageSink _nextMessageSink;

		/// <summary>
		/// The provider passes the next channel sink; if that object is not also an IMessageSink,
		/// _nextMessageSink stays null.
		/// </summary>
		public ClientSink(Object next)
		{
			if (next is IMessageSink)
				_nextMessageSink = (IMessageSink)next;
		}

		#region IClientChannelSink implementation

		public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
		{
			if (msg is IMethodCallMessage)
			{
				// The principal is attached only when it is a UserPrincipal whose identity's
				// runtime type is exactly UserIdentity; a subclass of UserIdentity fails the
				// GetType() == test.
				if (Thread.CurrentPrincipal is UserPrincipal && Thread.CurrentPrincipal.Identity != null && Thread.CurrentPrincipal.Identity.GetType() == typeof(UserIdentity))
				{
					LogicalCallContext callContext = (LogicalCallContext)msg.Properties["__CallContext"];
					callContext.SetData("SecurityModulePrincipal", Thread.CurrentPrincipal);
				}
				return _nextMessageSink.AsyncProcessMessage(msg, replySink);
			}
			else
			{
				// For messages that are not method calls, the slot is freed rather than set.
				if (Thread.CurrentPrincipal.Identity != null && Thread.CurrentPrincipal.Identity.GetType() == typeof(UserIdentity))
				{
					LogicalCallContext callContext = (LogicalCallContext)msg.Properties["__CallContext"];
					callContext.FreeNamedDataSlot("SecurityModulePrincipal");
				}
				return _nextMessageSink.AsyncProcessMessage(msg, replySink);
			}
		}

		public IMessage SyncProcessMessage(IMessage msg)
		{
			if (msg is IMethodCallMessage)
			{
				IMessage returnMessage;

				// The synchronous path checks only for a UserPrincipal, not the identity type that
				// the asynchronous path also checks.
				if (Thread.CurrentPrincipal != null && Thread.CurrentPrincipal is UserPrincipal)
				{
					LogicalCallContext callContext = (LogicalCallContext)msg.Properties["__CallContext"];
					callContext.SetData("SecurityModulePrincipal", Thread.CurrentPrincipal);
					returnMessage = _nextMessageSink.SyncProcessMessage(msg);
					// After the call returns, the slot is freed from the reply's call context, so
					// the principal is not left in the context the reply carries back.
					callContext = (LogicalCallContext)returnMessage.Properties["__CallContext"];
					callContext.FreeNamedDataSlot("SecurityModulePrincipal");
				}
				else
					returnMessage = _nextMessageSink.SyncProcessMessage(msg);
				return returnMessage;
			}
			else
				return _nextMessageSink.SyncProcessMessage(msg);
		}

		public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
		{
			throw new Exception("wrong sequence");
		}

		public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, Object state, ITransportHeaders headers, Stream stream)
		{
			throw new Exception("wrong sequence");
		}

		public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
		{
			throw new Exception("wrong sequence");
		}

		public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
		{
			throw new Exception("wrong sequence");
		}

		public IClientChannelSink NextChannelSink
		{
			get 
			{
				throw new Exception("wrong sequence");
			}
		}
		#endregion
		#region IMessageSink
		public IMessageSink NextSink
		{
			get {return _nextMessageSink;}
		}
		#endregion
	}
}

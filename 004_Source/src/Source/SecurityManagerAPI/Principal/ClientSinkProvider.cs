/*
 * Builds a ClientSink around the sink created by the next provider in the chain, so the
 * principal-carrying sink sits in front of it. Next must be set before CreateSink is called, and
 * the constructor ignores its configuration arguments.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Channels;

namespace TelbeTro.Suite.Core.Security.API.Principal
{
	public class ClientSinkProvider : IClientChannelSinkProvider
	{
		private IClientChannelSinkProvider _nextProvider;

		public ClientSinkProvider(IDictionary properties, ICollection providerData)
		{}

		public IClientChannelSink CreateSink(IChannelSender channel, String url, Object remoteChannelData)
		{
			IClientChannelSink next = _nextProvider.CreateSink(channel, url, remoteChannelData);
			return new ClientSink(next);
		}

		public IClientChannelSinkProvider Next
		{
			get {return _nextProvider;}
			set {_nextProvider = value;}
		}
	}
}

/*
 * Builds ClientSink instances for a client remoting channel. CreateSink first asks the next
 * provider in the chain for its sink, then wraps that sink. The constructor ignores its
 * configuration, so Next must be set before CreateSink is called.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace TelbeTro.Suite.Core.Utils.Error
{
	public class ClientSinkProvider : IClientChannelSinkProvider
	{
		private IClientChannelSinkProvider _nextProvider;

		public ClientSinkProvider(
			IDictionary properties, 
			ICollection providerData)
		{
		}//ClientSinkProvider ctor


		public IClientChannelSink CreateSink(
			IChannelSender channel,
			string url,
			Object remoteChannelData)
		{
			// _nextProvider is assigned by the remoting chain through the Next setter.
			IClientChannelSink nextSink = 
				_nextProvider.CreateSink(channel, url,	remoteChannelData);			

			return new ClientSink(nextSink);
		}//CreateSink

		public IClientChannelSinkProvider Next
		{
			get
			{
				return _nextProvider;
			}//get

			set
			{
				_nextProvider = value;
			}//set
		}//Next
	}//ClientSinkProvider
}//namespace

/*
 * Inserts a ServerSink into a remoting server channel's sink chain. The runtime sets Next to the
 * following provider. CreateSink gets that provider's sink and passes it to a new ServerSink.
 */
using System.Collections;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;

namespace TelbeTro.Suite.Core.Utils.Error
{
	/// <summary>
	/// Summary description for ServerSinkProvider.
	/// </summary>
	public class ServerSinkProvider : IServerChannelSinkProvider
	{
		IServerChannelSinkProvider next = null;

		public ServerSinkProvider(IDictionary properties, ICollection providerData)
		{
		}

		public IServerChannelSink CreateSink(IChannelReceiver channel)
		{
			// Next must be set before this call, because the next provider's sink has to exist
			// before it can be handed to ServerSink.
			IServerChannelSink nextSink = next.CreateSink(channel);

			return new ServerSink(nextSink);
		}

		public void GetChannelData (IChannelDataStore channelData)
		{
		}
	
		public IServerChannelSinkProvider Next 
		{
			get { return next; }
			set { next = value; }
		}

	}
}

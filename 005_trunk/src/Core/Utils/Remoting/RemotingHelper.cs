using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Permissions;

namespace TelbeTro.Suite.Core.Utils.Remoting
{
	/// <summary>
	/// Summary description for RemotingHelper.
	/// </summary>
	public class RemotingHelper
	{
		/// <summary>
		/// Shared by every instance, so only one TCP channel is registered per process.
		/// </summary>
		private static TcpChannel channel = null;
		private Type type;
		private string url;

		/// <summary>
		/// RemotingHelper
		/// </summary>
		/// <param name="type"></param>
		/// <param name="url"></param>
		public RemotingHelper(Type type, string url)
		{
			this.url = url;
			this.type = type;

			// Each constructor call ensures the shared channel exists before any proxy is
			// requested.
			RegisterChannel();
		}
		/// <summary>
		/// _GetObject
		/// This method gets an Object from a specific URL.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="url"></param>
		/// <returns></returns>

		public static object _GetObject( Type type , string url  )
		{
			// Activator.GetObject only builds a proxy. The remote server is not contacted until a
			// member is called.
			return Activator.GetObject( type, url );
	
		}
		/// <summary>
		/// RegisterChannel
		/// This method registers a TCPChannel
		/// </summary>
		private static void RegisterChannel()
		{
			// The check and the registration must happen together, or two threads could both
			// register a channel.
			lock (typeof(RemotingHelper))
			{
				if ( channel == null )
				{
				    // The parameterless TcpChannel is a client channel and does not listen on a
				    // port.
				    channel = new TcpChannel();
				
				ChannelServices.RegisterChannel( channel );
			    }
			}
		}
		/// <summary>
		/// UnregisterChannel
		///This method unregisters the Channel registered by the RegisterChannel method
		/// </summary>
		public static void  UnregisterChannel()
		{
			ChannelServices.UnregisterChannel( channel  );
			// Cleared so the next RemotingHelper constructor registers a fresh channel.
			channel = null;

		}

	}
}

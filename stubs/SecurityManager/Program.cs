// Stand-in for the Security Manager service, which is not part of SiteNote:
// opens the TCP server channel of its config file and serves one ISecurityManager until stopped.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;

namespace SecurityManager
{
	class Program
	{
		static void Main(string[] args)
		{
			RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
			string uri = RemotingConfiguration.GetRegisteredWellKnownServiceTypes()[0].ObjectUri;
			Console.WriteLine("Security Manager stand-in: " + ((IChannelReceiver)ChannelServices.RegisteredChannels[0]).GetUrlsForUri(uri)[0]);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

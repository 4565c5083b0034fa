/*
 * Unit tests for the utility library the site uses: the cache, a table keyed both by id and by
 * name, the per-thread error store with its labels and settings, the remoting error sink,
 * symmetric encryption and schema validation. Each test builds its own objects. The tests that
 * read the last error call Reset first, since errors stay on the thread until reset.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using TelbeTro.Suite.Core.Utils.Caching;
using TelbeTro.Suite.Core.Utils.Collections;
using TelbeTro.Suite.Core.Utils.Error;
using TelbeTro.Suite.Core.Utils.Security;
using TelbeTro.Suite.Core.Utils.XML;
using Xunit;

namespace SiteNote.Tests
{
	public class CacheTests
	{
		[Fact]
		public void AddReplaceAndRemove()
		{
			// With the true flag, the test expects keys to match regardless of case. Adding "key"
			// after "Key" then replaces the value and still returns true.
			Cache cache = new Cache(true);
			// MinValue is passed for whichever expiry, absolute or sliding, an item does not use.
			Assert.True(cache.Add("Key", "one", DateTime.MinValue, TimeSpan.MinValue));
			Assert.Equal("one", cache.Get("KEY"));
			Assert.True(cache.Add("key", "two", DateTime.MinValue, TimeSpan.MinValue));
			Assert.Equal("two", cache.Get("Key"));
			Assert.True(cache.Remove("key"));
			Assert.False(cache.ContainsKey("key"));
			Assert.Null(cache.Get("key"));
		}

		[Fact]
		public void ExpiredItemsLeaveOnTheTimerPass()
		{
			Cache cache = new Cache(false);
			cache.Add("absolute", 1, DateTime.Now.AddSeconds(1), TimeSpan.MinValue);
			cache.Add("sliding", 2, DateTime.MinValue, TimeSpan.FromSeconds(1));
			cache.Add("kept", 3, DateTime.Now.AddHours(1), TimeSpan.MinValue);
			// Reading the sliding item here happens before the wait. The 32-second sleep must
			// outlast both one-second expiries plus the cache's next expiry pass, while the item
			// kept for an hour stays.
			Assert.Equal(2, cache.Get("sliding"));
			Thread.Sleep(32000);
			Assert.False(cache.ContainsKey("absolute"));
			Assert.False(cache.ContainsKey("sliding"));
			Assert.Equal(3, cache.Get("kept"));
		}
	}

	public class NameIdHashtableTests
	{
		[Fact]
		public void FindsByIdAndNameAndRefusesATakenKey()
		{
			// With the true flag, names are expected to match regardless of case, as the "BLOG"
			// lookup shows. A missing name gives null rather than an exception.
			NameIdHashtable table = new NameIdHashtable(true);
			Guid id = Guid.NewGuid();
			table.Add(id, "Blog", "value");
			Assert.Equal("value", table[id]);
			Assert.Equal("value", table["BLOG"]);
			Assert.Null(table["other"]);
			// A taken name in another case, or a taken id with a new name, is refused with
			// ArgumentException. This shows that both keys are checked independently.
			Assert.Throws<ArgumentException>(() => table.Add(Guid.NewGuid(), "blog", "again"));
			Assert.Throws<ArgumentException>(() => table.Add(id, "other", "again"));
			table.Remove(id, "Blog");
			Assert.False(table.Contains(id, "Blog"));
		}
	}

	public class ErrorManagementTests
	{
		[Fact]
		public void ErrorsAreKeptPerThreadUntilReset()
		{
			ErrorManagement.Reset();
			ErrorManagement.SetLastError(ApplicationCodes.Security, ClientCodes.UserLogin, 3, TraceLevel.Error, "login");
			ErrorCode other = null;
			// The other thread reads its own empty slot, so it sees null although this thread
			// holds an error.
			Thread thread = new Thread(() => other = ErrorManagement.GetLastError());
			thread.Start();
			thread.Join();
			Assert.Null(other);
			Assert.Equal("02-001-0003", ErrorManagement.GetLastError().ToString());
			Assert.True(ErrorManagement.HasErrors);
			ErrorManagement.Reset();
			Assert.False(ErrorManagement.HasErrors);
			Assert.Null(ErrorManagement.GetLastError());
		}

		[Fact]
		public void LabelClientCodeIsReadFromTheErrorLabelFile()
		{
			ErrorCode known = new ErrorCode(ApplicationCodes.Utils, ClientCodes.XMLValidator, 2, TraceLevel.Error, "", null);
			Assert.Equal("Le document XML n'est pas valide.", known.LabelClientCode);
			// The same number under a client code that has no entry in the label file is expected
			// to fall back to the code's text form instead of a label.
			ErrorCode unknown = new ErrorCode(ApplicationCodes.Utils, ClientCodes.UserLogin, 2, TraceLevel.Error, "", null);
			Assert.Equal("07-001-0002", unknown.LabelClientCode);
		}

		[Fact]
		public void TheLabelFilesOfTheSectionSkipItsComments()
		{
			XmlDocument section = new XmlDocument();
			// The comment node comes before the file element. The expected list holds only the
			// directory joined to the file value with '/', so non-element children add nothing.
			section.LoadXml("<errorLabel directory=\"Data\"><!-- the site's labels --><file value=\"ErrorLabels.xml\" /></errorLabel>");
			Assert.Equal(new ArrayList { "Data/ErrorLabels.xml" }, new TelbeTro.Suite.Core.Utils.Error.Configuration.Settings(section.DocumentElement).Files);
		}

		// the next sink of a one-way call, which has no reply
		private class OneWaySink : BaseChannelObjectWithProperties, IServerChannelSink
		{
			/// <summary>
			/// Stands in for the rest of the chain by answering as a one-way call does: no reply
			/// message, headers or stream, and no next sink.
			/// </summary>
			public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream,
				out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
			{
				responseMsg = null;
				responseHeaders = null;
				responseStream = null;
				return ServerProcessing.OneWay;
			}

			public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
			{
			}

			public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
			{
				return null;
			}

			public IServerChannelSink NextChannelSink
			{
				get { return null; }
			}
		}

		[Fact]
		public void TheErrorSinkLetsAOneWayCallThrough()
		{
			IMessage response;
			ITransportHeaders headers;
			Stream stream;
			// All inputs are null, so the wrapping sink must pass the OneWay result through
			// without reading the message or expecting a reply.
			Assert.Equal(ServerProcessing.OneWay, new ServerSink(new OneWaySink()).ProcessMessage(null, null, null, null, out response, out headers, out stream));
		}
	}

	public class EncryptionTests
	{
		[Fact]
		public void DecryptGivesBackWhatEncryptHid()
		{
			// The 'é' makes the round trip cover non-ASCII text.
			string secret = "SiteNote pass-phrase é";
			string cipher = Encryption.Encrypt(secret);
			Assert.NotEqual(secret, cipher);
			Assert.Equal(secret, Encryption.Decrypt(cipher));
			// the key and IV are the installation's own, from its settings
			byte[] bytes = Convert.FromBase64String(cipher);
			// Decrypting by hand checks the format: Base64 text of Triple DES output under the
			// configured key and IV, over the UTF-16 bytes of the string.
			ICryptoTransform decryptor = new TripleDESCryptoServiceProvider().CreateDecryptor(
				Convert.FromBase64String(ConfigurationManager.AppSettings["encryptionKey"]), Convert.FromBase64String(ConfigurationManager.AppSettings["encryptionIV"]));
			Assert.Equal(secret, Encoding.Unicode.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length)));
		}
	}

	public class XmlValidatorTests
	{
		private static XmlSchemaCollection Schemas()
		{
			XmlSchemaCollection schemas = new XmlSchemaCollection();
			// A null namespace makes the collection take the schema's own target namespace.
			schemas.Add(null, "Data/page.xsd");
			return schemas;
		}

		[Fact(Skip = "Mono's XmlValidatingReader loses its schemas once its XmlResolver is null, as CheckValidate sets it; passes on .NET Framework")]
		public void AValidDocumentComesBack()
		{
			Assert.Equal("Home", XmlValidator.CheckValidate("<page xmlns=\"urn:page\"><title>Home</title></page>", Schemas()).DocumentElement.InnerText);
		}

		[Fact]
		public void AnInvalidDocumentGivesNullAndRecordsTheError()
		{
			ErrorManagement.Reset();
			// The document uses a name element where the schema expects title. The validator
			// returns null and leaves the error on this thread for GetLastError.
			Assert.Null(XmlValidator.CheckValidate("<page xmlns=\"urn:page\"><name>Home</name></page>", Schemas()));
			Assert.Equal("07-002-0002", ErrorManagement.GetLastError().ToString());
		}
	}
}

/*
 * Exercises three Suite Core utilities from the command line: a cache read with a differently
 * cased key, an encryption round trip of one text, and schema validation of each document,
 * printing the last recorded error when one fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using TelbeTro.Suite.Core.Utils.Caching;
using TelbeTro.Suite.Core.Utils.Error;
using TelbeTro.Suite.Core.Utils.Security;
using TelbeTro.Suite.Core.Utils.XML;

// Usage: SuiteCoreExample.exe [text] [schema.xsd] [document.xml ...]
// Without arguments it works on the files of its input folder.
class Program
{
	static void Main(string[] args)
	{
		string text = args.Length > 0 ? args[0] : "Welcome to SiteNote";
		string schema = args.Length > 1 ? args[1] : "input/article.xsd";
		// Arguments from the third on are the documents; with two or fewer arguments, the two
		// sample files are used.
		string[] documents = args.Length > 2 ? new ArraySegment<string>(args, 2, args.Length - 2).ToArray() : new[] { "input/article.xml", "input/broken-article.xml" };

		Cache cache = new Cache(true);
		cache.Add("Greeting", text, DateTime.MinValue, TimeSpan.FromMinutes(5));
		Console.WriteLine("Cache.Get(\"GREETING\"): " + cache.Get("GREETING"));

		string cipher = Encryption.Encrypt(text);
		Console.WriteLine("Encryption.Encrypt: " + cipher);
		Console.WriteLine("Encryption.Decrypt: " + Encryption.Decrypt(cipher));

		XmlSchemaCollection schemas = new XmlSchemaCollection();
		// A null namespace makes the collection take the schema's own targetNamespace.
		schemas.Add(null, schema);
		foreach (string document in documents)
		{
			// Cleared per document so a failure reports only this document's error.
			ErrorManagement.Reset();
			XmlDocument doc = XmlValidator.CheckValidate(File.ReadAllText(document), schemas);
			// A null result marks a failure whose reason is read back through GetLastError.
			if (doc != null)
				Console.WriteLine("XmlValidator.CheckValidate(" + document + "): valid, root <" + doc.DocumentElement.LocalName + ">");
			else
			{
				ErrorCode error = ErrorManagement.GetLastError();
				Console.WriteLine("XmlValidator.CheckValidate(" + document + "): null, error " + error + " \"" + error.LabelClientCode + "\" (" + error.ExceptionMessage + ")");
			}
		}
	}
}

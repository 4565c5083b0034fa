/*
 * Checks an XML string against a set of schemas and returns it loaded as an XmlDocument only when
 * it passes; otherwise it returns null. CheckValidate makes a fresh validator for each call. That
 * validator's handler logs each schema error through ErrorManagement and clears isValid, which is
 * checked once the whole input has been read.
 */
using System;
using TelbeTro.Suite.Core.Utils.Error;
using System.Xml;
using System.Xml.Schema;

namespace TelbeTro.Suite.Core.Utils.XML
{
	/// <summary>
	/// Summary description for XmlValidator.
	/// </summary>
	public class XmlValidator
	{
		private bool	isValid;
		public XmlValidator()
		{
			isValid	=	true;
		}

		public static XmlDocument CheckValidate (string xml, XmlSchemaCollection schemas )
		{
            try
            {
                XmlValidator v = new XmlValidator();

                XmlValidatingReader reader =
                    new XmlValidatingReader(xml, XmlNodeType.Document, null);
                // With no resolver, no external resources are fetched during validation; the
                // document load below does the same.
                reader.XmlResolver = null;

                reader.Schemas.Add(schemas);
                reader.ValidationType = ValidationType.Schema;
                reader.ValidationEventHandler +=
                    new ValidationEventHandler(v.MyValidationEventHandler);

                while (reader.Read()) ;
                // Schema errors only reach the handler, so this flag, not an exception, decides
                // the result.
                if (v.isValid)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(xml);
                    return doc;
                }
            }
            catch (Exception ex)
            {

                // Malformed XML and other failures are logged here, and the method returns null.
                ErrorManagement.SetLastError(ApplicationCodes.Utils, ClientCodes.XMLValidator, InternalCodes.XMLValidator,
                    System.Diagnostics.TraceLevel.Verbose, ex);
            }
			return null;
	

		}
		public void MyValidationEventHandler (object sender, ValidationEventArgs args)
		{
            ErrorManagement.SetLastError(ApplicationCodes.Utils, ClientCodes.XMLValidator, InternalCodes.XMLValidator,
                System.Diagnostics.TraceLevel.Verbose, args.Exception);
			isValid = false;
		}
	}//end of class XmlValidator

}//end of namespace TelbeTro.Suite.Core.Utils.XML

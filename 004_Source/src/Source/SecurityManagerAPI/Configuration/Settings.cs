/*
 * Reads the "securityManager" configuration section once, in the static constructor, and exposes
 * its values through read-only static properties. Missing or unparsable flags become false, and
 * the login page is kept only when Active Directory is not used.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.Runtime.Remoting;

namespace TelbeTro.Suite.Core.Security.API.Configuration
{
	public class Settings
	{
		static private String _serviceName;
		static private String _loginPage;
		static private Boolean _bUseActiveDirectory;
		static private Boolean _bSetCulture;

		static Settings()
		{
			NameValueCollection section = (NameValueCollection)ConfigurationSettings.GetConfig("securityManager");
			_serviceName = section["serviceName"];
			try 
			{
				// Boolean.Parse throws on a missing key (null) or on text other than true or
				// false, so either case ends in the catch.
				_bUseActiveDirectory = Boolean.Parse(section["useActiveDirectory"]);
			}
			catch 
			{
				_bUseActiveDirectory = false;
			}
			if (!_bUseActiveDirectory) 
				_loginPage = section["loginPage"];
			else 
				_loginPage = null;

			try 
			{
				_bSetCulture = Boolean.Parse(section["setCulture"]);
			}
			catch 
			{
				_bSetCulture = false;
			}
		}
		static public String _ServiceName
		{get {return _serviceName;}}
		static public Boolean _UseActiveDirectory
		{get {return _bUseActiveDirectory;}}
		static public Boolean _SetCulture
		{get {return _bSetCulture;}}
		static public String _LoginPage
		{get {return _loginPage;}}
	}
}

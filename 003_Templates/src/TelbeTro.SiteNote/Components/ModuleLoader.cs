using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;

namespace TelbeTro.SiteNote.Components
{
	/// <summary>
	/// Loads the SiteNote modules at application start: each assembly that declares
	/// [assembly: SiteNoteModule(Type = typeof(X))] gets X.LoadInterface called with the interface
	/// SiteNote offers ("Init": Action&lt;TimeZoneInfo&gt;), then what it loaded is called with the site's time zone.
	/// </summary>
	public class ModuleLoader : IHttpModule
	{
		/// <summary>
		/// Init runs for every HttpApplication instance the runtime creates. This static flag and
		/// the lock load the modules once per application domain.
		/// </summary>
		private static bool loaded;

		public void Init(HttpApplication context)
		{
			lock (typeof(ModuleLoader))
			{
				if (!loaded)
					Load(BuildManager.GetReferencedAssemblies().Cast<Assembly>());
				// Reached only when Load returns. If Load throws, the next Init retries, and
				// modules loaded before the failure are loaded again.
				loaded = true;
			}
		}

		public static void Load(IEnumerable<Assembly> assemblies)
		{
			foreach (Assembly assembly in assemblies)
				foreach (CustomAttributeData attribute in assembly.GetCustomAttributesData())
				{
					// Matched by name only, so the attribute may be declared in any namespace.
					// GetCustomAttributesData reads it without creating it.
					if (attribute.AttributeType.Name != "SiteNoteModuleAttribute")
						continue;
					foreach (CustomAttributeNamedArgument argument in attribute.NamedArguments)
						if (argument.MemberName == "Type")
							LoadModule((Type)argument.TypedValue.Value);
				}
		}

		/// <summary>
		/// The module type needs a public parameterless constructor and a public instance
		/// LoadInterface taking these two dictionaries. An "Init" entry of another type throws
		/// InvalidCastException.
		/// </summary>
		private static void LoadModule(Type type)
		{
			Dictionary<string, object> loadedInterface = new Dictionary<string, object>();
			Dictionary<string, Type> prototype = new Dictionary<string, Type>();
			prototype.Add("Init", typeof(Action<TimeZoneInfo>));
			type.GetMethod("LoadInterface").Invoke(Activator.CreateInstance(type), new object[] { loadedInterface, prototype });
			object init;
			if (loadedInterface.TryGetValue("Init", out init))
				((Action<TimeZoneInfo>)init)(Settings._settings.TimeZone);
		}

		public void Dispose()
		{
		}
	}
}

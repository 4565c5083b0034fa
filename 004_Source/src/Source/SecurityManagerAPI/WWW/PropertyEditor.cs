/*
 * Abstract base for web controls that edit one property value: IsLabel and IsReadOnly are kept in
 * ViewState, so they survive postbacks, and both read as true until set; subclasses supply Value.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace TelbeTro.Suite.Core.Security.API.WWW
{
	public abstract class PropertyEditor : WebControl, INamingContainer
	{
		public Boolean IsLabel {get {if (ViewState["IsLabel"] == null) return true; else return (Boolean)ViewState["IsLabel"];} set {ViewState["IsLabel"] = value;}}
		public Boolean IsReadOnly {get {if (ViewState["IsReadOnly"] == null) return true; else return (Boolean)ViewState["IsReadOnly"];} set {ViewState["IsReadOnly"] = value;}}
		abstract public String Value {get; set;}
	}
}

// Stand-in for CuteEditor, a commercial HTML editor that is not served here:
// a text area whose Text comes back on post-back, without its script elements when EnableStripScriptTags is set.
using System.Collections;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CuteEditor
{
	public enum URLType
	{
		Default,
		Absolute,
		SiteRelative
	}

	public class Editor : WebControl, IPostBackDataHandler
	{
		private readonly NameValueCollection setting = new NameValueCollection();
		private readonly Hashtable securityMaxSizes = new Hashtable();

		public Editor() : base(HtmlTextWriterTag.Textarea)
		{
		}

		public string Text
		{
			get { return (string)ViewState["Text"] ?? ""; }
			set { ViewState["Text"] = value; }
		}

		public string EditorWysiwygModeCss { get; set; }
		public string ConfigurationPath { get; set; }
		public URLType URLType { get; set; }
		public bool EnableStripScriptTags { get; set; }
		public bool ShowBottomBar { get; set; }

		/// <summary>The editor's settings (gallery paths, file name pattern...).</summary>
		public NameValueCollection Setting
		{
			get { return setting; }
		}

		public void SetSecurityMaxDocumentSize(int size) { securityMaxSizes["Document"] = size; }
		public void SetSecurityMaxFlashSize(int size) { securityMaxSizes["Flash"] = size; }
		public void SetSecurityMaxImageSize(int size) { securityMaxSizes["Image"] = size; }
		public void SetSecurityMaxMediaSize(int size) { securityMaxSizes["Media"] = size; }
		public void SetSecurityMaxTemplateSize(int size) { securityMaxSizes["Template"] = size; }

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
			base.AddAttributesToRender(writer);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.WriteEncodedText(Text);
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			string text = postCollection[postDataKey];
			if (text == null)
				return false;
			if (EnableStripScriptTags)
				text = Regex.Replace(text, @"<script\b[^>]*>[\s\S]*?</script\s*>|<script\b[^>]*/>", "", RegexOptions.IgnoreCase);
			Text = text;
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}
	}
}

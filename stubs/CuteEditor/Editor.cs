// Stand-in for CuteEditor, a commercial HTML editor that is not served here:
// a text area whose Text comes back on post-back, without its script elements when EnableStripScriptTags is set.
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

		// The size limits bound uploads through CuteEditor's own file manager, which the stand-in does not have.
		public void SetSecurityMaxDocumentSize(int size) { }
		public void SetSecurityMaxFlashSize(int size) { }
		public void SetSecurityMaxImageSize(int size) { }
		public void SetSecurityMaxMediaSize(int size) { }
		public void SetSecurityMaxTemplateSize(int size) { }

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

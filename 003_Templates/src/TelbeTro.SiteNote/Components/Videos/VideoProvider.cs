using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TelbeTro.SiteNote.Components.Videos
{
	/// <summary>
	/// The site's videos, kept in one XML data file:
	/// &lt;videos&gt;&lt;video id ytNumero title thumb userName userEmail nbCotation cotation /&gt;&lt;/videos&gt;
	/// </summary>
	public class VideoProvider
	{
		/// <summary>
		/// The XML data file, which is read on every call that gets no document.
		/// </summary>
		private string file;

		public VideoProvider(string file)
		{
			this.file = file;
		}

		/// <summary>The videos document: the one given, or else the data file's.</summary>
		private XmlDocument Data(XmlDocument data)
		{
			if (data != null)
				return data;
			data = new XmlDocument();
			// Loading takes the same lock that AddCotation holds while saving, so a load never
			// overlaps a save. Monitor locks are reentrant, so calling this inside AddCotation's
			// lock is allowed.
			lock (this)
				data.Load(file);
			return data;
		}

		private static Video Read(XmlElement node)
		{
			// A malformed id throws FormatException. Numbers are parsed with the invariant
			// culture, so "4.5" is read the same on any server culture.
			return new Video
			{
				Id = new Guid(node.GetAttribute("id")),
				YtNumero = node.GetAttribute("ytNumero"),
				Title = node.GetAttribute("title"),
				Thumb = node.GetAttribute("thumb"),
				UserName = node.GetAttribute("userName"),
				UserEmail = node.GetAttribute("userEmail"),
				NbCotation = int.Parse(node.GetAttribute("nbCotation"), CultureInfo.InvariantCulture),
				Cotation = double.Parse(node.GetAttribute("cotation"), CultureInfo.InvariantCulture)
			};
		}

		public List<Video> GetVideos(XmlDocument data)
		{
			List<Video> videos = new List<Video>();
			// Returns an empty list when the document has no video elements.
			foreach (XmlElement node in Data(data).SelectNodes("videos/video"))
				videos.Add(Read(node));
			return videos;
		}

		/// <summary>The video with that YouTube number, or null.</summary>
		public Video GetVideoByYtNumero(string ytNumero, XmlDocument data)
		{
			// Returns the first video whose number matches exactly (case-sensitive), or null if
			// none does.
			return GetVideos(data).Find(v => v.YtNumero == ytNumero);
		}

		/// <summary>Adds one rating to a video and saves (when data is null, into the data file).</summary>
		public void AddCotation(Guid id, int rating, XmlDocument data)
		{
			// The lock spans the whole read, increment and save, so two concurrent ratings cannot
			// both start from the same totals.
			lock (this)
			{
				XmlDocument doc = Data(data);
				// Guid.ToString() gives the lowercase hyphenated form, and XPath "=" compares
				// exactly, so a stored id must be in that same form to be found. When no video
				// matches, the call silently does nothing.
				XmlElement node = (XmlElement)doc.SelectSingleNode("videos/video[@id='" + id + "']");
				if (node == null)
					return;
				Video video = Read(node);
				node.SetAttribute("nbCotation", (video.NbCotation + 1).ToString(CultureInfo.InvariantCulture));
				node.SetAttribute("cotation", (video.Cotation + rating).ToString(CultureInfo.InvariantCulture));
				// When a document is passed in, the change stays in that document and saving it is
				// up to the caller.
				if (data == null)
					doc.Save(file);
			}
		}
	}
}

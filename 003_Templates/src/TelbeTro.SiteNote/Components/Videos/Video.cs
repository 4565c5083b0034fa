using System;

namespace TelbeTro.SiteNote.Components.Videos
{
	/// <summary>A video of the site, with its ratings (Cotation is the sum of NbCotation ratings).</summary>
	public class Video
	{
		public Guid Id { get; set; }
		public string YtNumero { get; set; }
		public string Title { get; set; }
		public string Thumb { get; set; }
		public string UserName { get; set; }
		public string UserEmail { get; set; }
		public int NbCotation { get; set; }
		/// <summary>
		/// A rating of 4 on a video with 2 ratings summing 7 gives NbCotation 3 and Cotation 11.
		/// </summary>
		public double Cotation { get; set; }
	}
}

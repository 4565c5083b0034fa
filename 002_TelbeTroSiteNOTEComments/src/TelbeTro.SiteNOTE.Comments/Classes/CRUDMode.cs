using System.Web;
using System.Xml.Xsl;


namespace TelbeTro.SiteNOTE.Comments.Classes
{
    /// <summary>
    /// Enumerator providing the write to read mode.
    /// </summary>
    public enum CRUDMode
    {
        /// <summary>
        /// Values follow declaration order from zero, so reordering changes them.
        /// </summary>
        Create,
        Read,
        Update,
        Delete
    }
}

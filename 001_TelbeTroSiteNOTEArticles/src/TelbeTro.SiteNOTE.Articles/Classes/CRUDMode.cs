/*
 * Enumerates the four create, read, update and delete modes, numbered zero to three.
 */
namespace TelbeTro.SiteNOTE.Articles.Classes
{
    public enum CRUDMode
    {
        Create = 0,
        Read = 1,
        Update = 2,
        Delete = 3
    }
}

/*
 * Names the two article views, the list of posts and a single post's detail, numbered zero and
 * one.
 */
namespace TelbeTro.SiteNOTE.Articles
{
    internal enum ModeViewEnum
    {
        PostsList = 0,
        PostDetail = 1
    }
}

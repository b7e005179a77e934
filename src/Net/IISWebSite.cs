/*
 * Pairs an IIS site's numeric ID with its name; both are set through the constructor and may be
 * changed later.
 */
namespace LorveRel.Net
{
    public class IISWebSite
    {
        public int SiteID
        {
            get;
            set;
        }
        public string SiteName
        {
            get;
            set;
        }

        public IISWebSite(int siteID, string siteName)
        {
            SiteID = siteID;
            SiteName = siteName;
        }
    }
}

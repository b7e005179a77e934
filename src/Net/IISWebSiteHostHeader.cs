/*
 * Describes one binding of an IIS site by IP, port and host header, tagged with the site's ID.
 */
using System;

namespace LorveRel.Net
{
    public class IISWebSiteHostHeader
    {
        public int SiteID
        {
            get;
            set;
        }

        public string IP
        {
            get;
            set;
        }
        public int Port
        {
            get;
            set;
        }
        public string HostHeader
        {
            get;
            set;
        }

        public IISWebSiteHostHeader(int siteID, string ip, int port, string hostHeader)
        {
            SiteID = siteID;
            IP = ip;
            Port = port;
            HostHeader = hostHeader;
        }

        public override bool Equals(object obj)
        {
            if (obj is IISWebSiteHostHeader)
            {
                IISWebSiteHostHeader o = (IISWebSiteHostHeader)obj;
                // SiteID is left out, so the same binding on two sites compares equal.
                if (o.IP == this.IP && o.Port == this.Port && o.HostHeader == this.HostHeader)
                    return true;
                else
                    return false;
            }
            else
                return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the same three members Equals compares, so equal bindings hash
            // alike; IP and HostHeader must not be null here.
            return IP.GetHashCode() + Port.GetHashCode() + HostHeader.GetHashCode();
        }
    }
}

//Stand-in for SharePoint and its user profile service: only the members that WelcomeWebPart calls,
//with the site's title and the profiles read from the web application's App_Data/SharePoint.xml
using System;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public class SPSite : IDisposable
    {
        /// <summary>
        /// Only stores the URL in this stub, while the real SPSite constructor opens the site
        /// collection and throws if none is found there.
        /// </summary>
        public SPSite(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }

        public void Dispose()
        { }
    }

    public class SPWeb
    {
        public string Title
        {
            get { return (string)SPContext.Data.Attribute("title"); }
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class SPContext
    {
        public static readonly SPContext Current = new SPContext();

        public SPWeb Web
        {
            get { return new SPWeb(); }
        }

        internal static XElement Data
        {
            get { return XElement.Load(HttpRuntime.AppDomainAppPath + "App_Data/SharePoint.xml"); }
        }
    }
}

namespace Microsoft.Office.Server
{
    public class ServerContext
    {
        public static ServerContext GetContext(SPSite site)
        {
            return new ServerContext();
        }
    }
}

namespace Microsoft.Office.Server.UserProfiles
{
    public class UserProfileManager
    {
        public UserProfileManager(ServerContext context)
        { }

        public UserProfile GetUserProfile(string accountName)
        {
            foreach (XElement profile in SPContext.Data.Elements("profile"))
            {
                if ((string)profile.Attribute("AccountName") == accountName)
                {
                    return new UserProfile { properties = profile };
                }
            }
            // An unknown account throws ArgumentException here, whereas the real manager throws
            // UserNotFoundException.
            throw new ArgumentException("No user profile found for " + accountName);
        }
    }

    public class UserProfile
    {
        internal XElement properties;

        public UserProfileValueCollection this[string property]
        {
            get { return new UserProfileValueCollection { Value = (string)properties.Attribute(property) }; }
        }

        public SPSite PersonalSite
        {
            get
            {
                string url = (string)properties.Attribute("PersonalSite");
                return url == null ? null : new SPSite(url);
            }
        }
    }

    public class UserProfileValueCollection
    {
        public object Value;
    }
}

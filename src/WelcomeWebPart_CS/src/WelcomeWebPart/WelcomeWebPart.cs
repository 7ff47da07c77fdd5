/*
 * Renders a greeting for the signed-in user from their SharePoint user profile: a time-of-day
 * salutation, their preferred name linked to their personal site, the current web's title, and
 * their picture, title and department. Render fills the string fields from the current web and the
 * profile, then renderWebPartHTML builds the HTML from those fields. Any failure on that path is
 * handed to displayErrorMsg, which replaces the child controls with encoded error text, renders
 * them and logs the exception to the ASP.NET trace.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.Office.Server;
using System.Text;

namespace WelcomeWebPart
{
    public class WelcomeWebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        //Exception for webpart
        private Exception childException = null;

        public WelcomeWebPart()
        { }

        private string sFullName = String.Empty;
        private string sTitle = String.Empty;
        private string sDepartment = String.Empty;
        private string sPictureURL = String.Empty;
        private string sSalutations = String.Empty;
        private string sPortalName = String.Empty;
        private string sPersonalSiteURL;
        private string sDefaultPictureURL = String.Empty;

        //Mono's WebPart leaves Direction unimplemented, and the error message's Render reads it
        public override ContentDirection Direction { get; set; }

        /// <summary>
        /// Shared personalization, editable in the tool pane; Render uses it as the picture when
        /// the profile's PictureURL value is null.
        /// </summary>
        [Personalizable(PersonalizationScope.Shared)]
        [WebBrowsable(true)]
        [WebDisplayName("Default Picture Url")]
        [WebDescription("Set your Default Picture URL here!")]
        [Category("Configuration")]
        public string DefaultPictureURL
        {
            get
            {
                return sDefaultPictureURL;
            }
            set
            {
                sDefaultPictureURL = value;
            }
        }
        protected override void Render(HtmlTextWriter writer)
        {
            SPWeb web = null;
            // When childException is set, its message is written first and the normal rendering
            // below is still attempted.
            if (childException != null)
                displayErrorMsg(writer, childException);

            try
            {
                web = SPContext.Current.Web;
                sPortalName = web.Title; //Get the portal name
                
                // The root web URL gives the site whose ServerContext the profile manager needs;
                // disposing the SPSite when the block ends is safe because the HTML is written
                // inside it.
                using (SPSite site = new SPSite(getRootURL())) //Get a site object from the root web URL
                {
                    ServerContext context = ServerContext.GetContext(site); 
                    UserProfileManager profileManager = new UserProfileManager(context);
                    string loginName = this.Page.User.Identity.Name; 
                    // The ?? fallbacks keep the text fields non-null, since renderWebPartHTML
                    // calls Equals on sTitle and sDepartment.
                    UserProfile profile = profileManager.GetUserProfile(loginName);
                    //Call the user profile properties
                    sFullName = (string)profile["PreferredName"].Value ?? "";
                    sTitle = (string)profile["Title"].Value ?? "";
                    sDepartment = (string)profile["Department"].Value ?? "";
                    sPictureURL = (string)profile["PictureURL"].Value ?? DefaultPictureURL;
                    // If PersonalSite is null, reading Url throws; the catch below then shows the
                    // error instead of the greeting.
                    using (SPSite personalSite = profile.PersonalSite)
                    {
                        sPersonalSiteURL = personalSite.Url;
                    }

                    writer.Write(renderWebPartHTML());
                }
            }
            catch (Exception er)
            {
                displayErrorMsg(writer, er);
            }
        }

        #region custom methods
        private string getRootURL()
        {
            string currentURL = this.Context.Request.Url.GetLeftPart(UriPartial.Authority) 
                                + this.ResolveUrl(this.Context.Request.ApplicationPath);
            return currentURL;
        }

        /// <summary>
        /// Server local hour: 0–11 gives morning, 12–17 afternoon, 18–23 evening, so 17:59 is still
        /// afternoon.
        /// </summary>
        private string getSalutations()
        {
            //Get the time and accordingly wish the user
            if (DateTime.Now.Hour < 12)
            {
                return "Good Morning,";
            }
            else if (DateTime.Now.Hour >= 12 && DateTime.Now.Hour < 18)
            {
                return "Good Afternoon,";
            }
            else
            {
                return "Good Evening,";
            }
        }

        /// <summary>
        /// Every profile and web value is HTML-encoded before insertion. The second row shows
        /// "Title,Department" when both are non-empty, the title alone when only it is set, and an
        /// empty cell otherwise, so a department without a title is not shown.
        /// </summary>
        private string renderWebPartHTML()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<table width=\"100%\" border=\"0\"><tr>");
            
            //Append Image table
            sb.AppendLine("<td align=\"center\"><img alt=\"User Image\" hspace=0 src=\"" + HttpUtility.HtmlAttributeEncode(sPictureURL) + "\" valign=\"top\" border=\"0\" /></td>");

            //Append the welcome message 
            sb.AppendLine("<td>" + getSalutations() + "<b> <a href=\"" + HttpUtility.HtmlAttributeEncode(sPersonalSiteURL) + "\">" + HttpUtility.HtmlEncode(sFullName) + "</a></b> Welcome to " + HttpUtility.HtmlEncode(sPortalName) + "</td></tr><tr>");
            if (!sTitle.Equals("") && !sDepartment.Equals(""))
            { 
                sb.AppendLine( "<td align=\"center\" style=\"font-size: xx-small\"><b>" + HttpUtility.HtmlEncode(sTitle) + "," + HttpUtility.HtmlEncode(sDepartment) + "</b></td>");              
            }
            else if (!sTitle.Equals(""))
            {
                sb.AppendLine("<td align=\"center\" style=\"font-size: xx-small\"><b>" + HttpUtility.HtmlEncode(sTitle) + "</b></td>");
            }
            else
            {
                sb.AppendLine("<td></td>");
            }
            sb.AppendLine("</tr></table>");
            return sb.ToString(); //Return the string
        }
        /// <summary>
        /// Clearing Controls first ensures only the error text is rendered by base.Render; the full
        /// exception, including stack trace, goes to the request trace as a warning.
        /// </summary>
        private void displayErrorMsg(HtmlTextWriter writer, Exception ex)
        { 
            this.Controls.Clear();
            this.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(ex.Message)));
            if (ex.InnerException != null)
            {
                this.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(ex.InnerException.Message)));
            }
            this.Controls.Add(new LiteralControl("<br/>The cause could be anything including invalid personal site URL"));
            base.Render(writer);
            HttpContext currentContext = HttpContext.Current;
            currentContext.Trace.Warn(ex.ToString());
        }
        #endregion
    }
}

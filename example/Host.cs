//Does SharePoint's part for the example: hosts this folder in ASP.NET and prints Default.aspx for the account given
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace WelcomeWebPart.Example
{
    /// <summary>
    /// Called across application domains, so it must marshal by reference.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public static void Main(string[] args)
        {
            // The assembly sits in the application's bin folder; two levels up is its root.
            string folder = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Host).Assembly.Location));
            Host host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", folder);
            host.Process("user=" + HttpUtility.UrlEncode(args[0]));
        }

        public void Process(string query)
        {
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest("Default.aspx", query, Console.Out));
        }
    }
}

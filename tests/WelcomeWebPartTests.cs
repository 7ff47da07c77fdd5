/*
 * Runs the built example host as a separate mono process for each case and checks the HTML it
 * prints for one account. The SharePoint stub reads that account's profile from the example's XML
 * data. The TZ variable sets the host's local time zone, so a test can choose the hour the page
 * greets by.
 */
using System;
using System.Diagnostics;
using Xunit;

namespace WelcomeWebPart.Tests
{
    public class WelcomeWebPartTests
    {
        //Runs the example's host for the account and returns the page's HTML
        private static string Page(string account, string timeZone = "Etc/GMT")
        {
            ProcessStartInfo start = new ProcessStartInfo("mono") { RedirectStandardOutput = true };
            // The path climbs four folders from the test output directory to the example's build
            // output, and the host takes the account as its first argument.
            start.ArgumentList.Add(AppContext.BaseDirectory + "../../../../example/bin/Host.exe");
            start.ArgumentList.Add(account);
            start.Environment["TZ"] = timeZone;
            using (Process host = Process.Start(start))
            {
                // Output is read to the end before waiting, so the host cannot stall on a full
                // output pipe.
                string html = host.StandardOutput.ReadToEnd();
                host.WaitForExit();
                return html;
            }
        }

        [Fact]
        public void GreetsUserWithEveryProperty()
        {
            string html = Page("CONTOSO\\alice");
            Assert.Contains("src=\"/my/alice.jpg\"", html);
            Assert.Contains("<a href=\"http://my.contoso.test/personal/alice\">Alice Smith</a></b> Welcome to Contoso Portal", html);
            Assert.Contains("<b>Engineer,Research</b>", html);
        }

        [Theory]
        [InlineData(9, "Good Morning,")]
        [InlineData(15, "Good Afternoon,")]
        [InlineData(21, "Good Evening,")]
        public void SalutesByLocalHour(int hour, string salutation)
        {
            //Etc/GMT-N is N hours ahead of UTC
            int offset = (hour - DateTime.UtcNow.Hour + 36) % 24 - 12;
            // Adding 36 keeps the remainder non-negative, which gives offsets from -12 to 11. For
            // example, hour 9 at 20 UTC gives (9-20+36)%24-12 = -11, so the zone is Etc/GMT+11,
            // where it is 9.
            Assert.Contains(salutation, Page("CONTOSO\\alice", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset)));
        }

        [Theory]
        [InlineData("CONTOSO\\bob", "<b>Manager</b></td>", "src=\"/images/person.png\"")]
        [InlineData("CONTOSO\\carol", "<tr>\n<td></td>", ">Carol &lt;C&amp;D&gt;</a>")]
        public void ShowsWhatTheProfileHas(string account, string line, string fragment)
        {
            string html = Page(account);
            Assert.Contains(line, html);
            Assert.Contains(fragment, html);
        }

        [Theory]
        [InlineData("CONTOSO\\nobody", "No user profile found for CONTOSO\\nobody")]
        [InlineData("CONTOSO\\dave", "Object reference not set to an instance of an object")]
        public void ShowsWhyTheProfileCannotBeRead(string account, string message)
        {
            string html = Page(account);
            // The error text and its fixed suffix must appear with no table, so the page shows
            // only the error.
            Assert.Contains(message + "<br/>The cause could be anything including invalid personal site URL", html);
            Assert.DoesNotContain("<table", html);
        }
    }
}

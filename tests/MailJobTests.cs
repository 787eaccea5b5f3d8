using System.IO;
using System.Linq;
using Xunit;

namespace NorreRen.Tests
{
    public class MailJobTests
    {
        [Fact]
        public void EmlWritesOneFilePerMessage()
        {
            string dir = Session.Temp();
            using (Session s = new Session(false, Session.MailStore(dir)))
            {
                string dest = s.Choose(3, dir);
                s.Run();
                string inbox = Path.Combine(dest, "a.pst", "Sub-folder", "Inbox");
                Assert.True(File.Exists(Path.Combine(inbox, "Report one_5_3_2024.eml")), string.Join(";", Directory.GetFiles(dest, "*", SearchOption.AllDirectories)));
                Assert.Contains("All Emails Exported", s.Messages[s.Messages.Count - 1]);
            }
        }
    }
}

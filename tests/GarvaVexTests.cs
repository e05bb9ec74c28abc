using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarvaVex;
using Xunit;

namespace Tests
{
    /// <summary>The start, as GarvaVex.exe runs it: the sample database converted and exported through SelectedExportProgress.</summary>
    public class GarvaVexTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        private string[] Export(params string[] rest)
        {
            Program.Main(new[] { Sample.Path }.Concat(rest).ToArray());
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        }

        private string Read(string name) => File.ReadAllText(Path.Combine(folder, name));

        [Theory]
        [InlineData("eml")]
        [InlineData("emlx")]
        [InlineData("html")]
        [InlineData("mhtml")]
        public void FileFormats_ShowSubjectSenderDateBodyAndAttachment(string format)
        {
            Assert.Contains("Quarterly report." + format, Export(format, folder, "Subject"));

            string file = Read("Quarterly report." + format);
            Assert.Contains("Quarterly report", file);
            Assert.Contains("ann@acme.example", file);
            Assert.Contains("2026", file);
            Assert.Contains("attached", file);
            Assert.Contains("report.csv", file);
        }

        [Fact]
        public void Rtf_HoldsTheBody()
        {
            Export("rtf", folder, "Subject");

            Assert.Equal(@"{\rtf1\ansi The report is attached.}", Read("Quarterly report.rtf"));
        }

        [Fact]
        public void Pst_HoldsTheStoreTheFolderAndEveryMessage()
        {
            string pst = Assert.Single(Export("pst", folder));

            string file = Read(pst);
            Assert.StartsWith("Store: MSG Files", file);
            Assert.Contains("Folder: Inbox", file);
            Assert.Equal(8, file.Split('\n').Count(l => l.StartsWith("Message: Inbox")));
            Assert.Contains("Subject: Lunch on Friday", file);
        }

        [Fact]
        public void Office_AppendsEveryMessageToTheSolmeFenFolder()
        {
            Program.Main(new[] { Sample.Path, "office", folder, "user@acme.example", "secret" });

            string[] messages = Directory.GetFiles(Path.Combine(folder, "SolmeFen"), "*.eml");
            Assert.Equal(8, messages.Length);
            Assert.Contains(messages, m => File.ReadAllText(m).Contains("Subject: Budget review"));
        }

        [Theory]
        [InlineData("Subject", "Quarterly report")]
        [InlineData("Subject+Date(YYYY-MM-DD)", "Quarterly report (2026-12-01)")]
        [InlineData("Subject+Date(DD-MM-YYYY)", "Quarterly report (01-12-2026)")]
        [InlineData("Date(YYYY-MM-DD)+Subject", " (2026-12-01) Quarterly report")]
        [InlineData("From+Subject+Date(DD-MM-YYYY)", "Ann Smith-Quarterly report (01-12-2026)")]
        [InlineData("From+Subject+Date(YYYY-MM-DD)", "Ann Smith-Quarterly report (2026-12-01)")]
        [InlineData("Date(DD-MM-YYYY)+From+Subject", " (01-12-2026) Ann Smith-Quarterly report")]
        [InlineData("Date(YYYY-MM-DD)+From+Subject", " (2026-12-01) Ann Smith-Quarterly report")]
        [InlineData("", "Quarterly report ({d})")]
        public void NamingConventions(string convention, string name)
        {
            string shortDate = Sample.Local(12, 1, 9, 30).ToString("d").Replace('/', '-');

            Assert.Equal(new[] { name.Replace("{d}", shortDate) + ".eml" }, Export("eml", folder, convention, "2026-12-01", "2026-12-01"));
        }

        [Fact]
        public void ExportingAgain_NumbersTheFile_AndAMessageWithoutSubjectIsNamedSo()
        {
            Export("eml", folder, "Subject", "2026-12-01", "2026-12-01");
            Export("eml", folder, "Subject", "2026-12-01", "2026-12-01");

            Assert.Equal(new[] { "(no subject) (1).eml", "(no subject) (2).eml", "(no subject).eml", "Quarterly report (1).eml", "Quarterly report (2).eml", "Quarterly report.eml" },
                Export("eml", folder, "Subject").Where(f => f.StartsWith("(no") || f.StartsWith("Quarterly")).ToArray());
        }

        [Fact]
        public void ExportingAgain_ANameEndingInACount_CountsOn()
        {
            string database = Sample.Write(Sample.Item("Form", "<text>Memo</text>") + Sample.Item("Subject", "<text>Report (2)</text>"));
            Program.Main(new[] { database, "eml", folder, "Subject" });
            Program.Main(new[] { database, "eml", folder, "Subject" });

            Assert.True(File.Exists(Path.Combine(folder, "Report (3).eml")));
        }

        [Fact]
        public void DateFilter_KeepsBothEndDays()
        {
            Assert.Equal(new[] { "Team standup (1).eml", "Team standup.eml" }, Export("eml", folder, "Subject", "2026-12-07", "2026-12-09"));
        }

        [Fact]
        public void ActivateByMachine_IsRefusedAndShowsTheKeyBox()
        {
            using (ActivateNow form = new ActivateNow())
            {
                form.Show();
                form.TextBox1.Visible = false;
                Button activate = (Button)form.Controls.Find("btnActivate", true).Single();

                activate.PerformClick();
                for (int i = 0; i < 500 && !form.TextBox1.Visible; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }

                Assert.True(form.TextBox1.Visible);
                Assert.True(activate.Enabled);
            }
        }
    }
}

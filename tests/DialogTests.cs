/*
 * Drives obsarixInfo and its dialogs end to end. Each test builds a Harness with a review mode
 * ("0" for none, "1" for review) and "key=reply" answers for the review server's messages that
 * start with key. It registers what to do when a form of a given type appears, runs the dialog for
 * a patient, and checks both the result and the messages received. Controls are found by name, so
 * renaming any of them breaks these tests.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace PrideNex.Tests
{
    /// <summary>What the dialog does, run from the example against the stand-ins.</summary>
    public class DialogTests
    {
        /// <summary>
        /// Control names of the back and ask buttons on obsarixInfo.
        /// </summary>
        const string Back = "btnBack", Ask = "btnCheck";

        /// <summary>
        /// Reads the warnings shown in the Pan_Naire panel as one string per UserControl2, with its
        /// six fields joined by '/' in the same order as the InlineData rows.
        /// </summary>
        static string[] Rows(obsarixInfo form)
        {
            return Harness.Find(form, "Pan_Naire").Controls.OfType<UserControl2>()
                .Select(u => u.drugname + "/" + u.ModuleName + "/" + u.Severity + "/" + u.SlCode + "/" + u.Warning + "/" + u.Abstract).ToArray();
        }

        /// <summary>
        /// Patient 1001 with no clinic number lists two warnings; patient 2002 in clinic MZ2002,
        /// visit 9, type 2 lists one. Either way, Back ends the run with Cancel.
        /// </summary>
        [Theory]
        [InlineData("1001", "", "1", "1", "阿司匹林肠溶片/相互作用/严重/A1/与华法林合用增加出血风险/合用需监测INR", 2)]
        [InlineData("2002", "MZ2002", "9", "2", "头孢曲松/过敏/禁忌/A0/患者对头孢类过敏/禁止使用", 1)]
        public void ListsScreeningWarningsAndDropsMalformedProperty(string patient, string clinic, string visit, string type, string row, int count)
        {
            string[] rows = null;
            using (Harness h = new Harness("0"))
            {
                h.On<obsarixInfo>(f => { rows = Rows(f); Harness.Click(f, Back); });
                Assert.Equal("Cancel", h.Run(patient, clinic, visit, type, "0101"));
            }
            Assert.Equal(count, rows.Length);
            Assert.Contains(row, rows);
        }

        [Fact]
        public void EmptyPatientIdShowsNoDataAndListsNothing()
        {
            string message = null;
            string[] rows = null;
            using (Harness h = new Harness("0"))
            {
                // Mono's message box draws its text, which it keeps in msgbox_text.
                h.On<Form>(f => { message = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f); f.Close(); }, f => !(f is obsarixInfo));
                h.On<obsarixInfo>(f => { rows = Rows(f); Harness.Click(f, Back); });
                h.Run("", "", "1", "1", "0101");
            }
            // rows must have been filled, so obsarixInfo still opens after the message and shows
            // an empty list.
            Assert.Equal("没有数据", message);
            Assert.Empty(rows);
        }

        [Fact]
        public void WithoutReviewBackHidesAskAndWithdraws()
        {
            bool askVisible = true;
            using (Harness h = new Harness("0"))
            {
                // In mode "0", no 104 is sent, Ask is hidden, and Back withdraws with 102|22|.
                h.On<obsarixInfo>(f => { askVisible = Harness.Find(f, Ask).Visible; Harness.Click(f, Back); });
                Assert.Equal("Cancel", h.Run("1001", "", "1", "1", "0101"));
                Assert.True(h.Received("102|22|"));
                Assert.False(h.Received("104|"));
            }
            Assert.False(askVisible);
        }

        [Fact]
        public void SingleModeReviewGoesOnAfter104Pass()
        {
            // The fourth field of the 101 reply, 30 here, is the review time: with 1 the time
            // counts down, and with 0 Ask is hidden.
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|30|"))
            {
                h.On<obsarixInfo>(f => Harness.Click(f, Back));
                Assert.Equal("Cancel", h.Run("1001", "", "1", "1", "0101"));
                // The 104 message carries the patient JSON in its third field and the warnings
                // JSON, opening with key "1", in its fourth. The 101 message carries zy and
                // department 0101.
                Assert.True(h.Received("104||{\"patient_id\":\"1001\",\"visit_id\":\"1\"}|{\"1\":[{\"DrugName\":"));
                Assert.True(h.Received("101|zy|0101|$"));
                Assert.True(h.Received("102|22|"));
            }
        }

        /// <summary>
        /// With OK, the reply's fields after "104|0|" go back in order, followed by the entered
        /// text and '$'. For example, 104|0|a|b|c|d| with 理由 gives 105|a|b|c|d|理由$. Cancel
        /// withdraws with 102|22|.
        /// </summary>
        [Theory]
        [InlineData("104|0|a|b|c|d|", "btnOK", "OK", "105|a|b|c|d|理由$")]
        [InlineData("104|0|a|b|c|d|", "btnCancel", "Cancel", "102|22|")]
        // A reply too short for a 105 message fails, which passes, and nothing is withdrawn.
        [InlineData("104|0|a", "btnOK", "OK", "104||")]
        public void Other104ReplyAsksTheDoctor(string reply, string button, string result, string message)
        {
            using (Harness h = new Harness("1", "104=" + reply))
            {
                h.On<obsarixAutomatic>(f => { Harness.Find(f, "txtValue").Text = "理由"; Harness.Click(f, button); });
                Assert.Equal(result, h.Run("1001", "", "1", "1", "0101"));
                Assert.True(h.Received(message));
            }
        }

        [Fact]
        public void UnreachableReviewServerCancels()
        {
            // Disposing the harness before the run leaves the review server unreachable, and the
            // run must then end with Cancel.
            Harness h = new Harness("1");
            h.Dispose();
            Assert.Equal("Cancel", h.Run("1001", "", "1", "1", "0101"));
        }

        [Fact]
        public void NextDialogStartsItsReviewAfresh()
        {
            // A review time of 0 makes Back pass with OK here.
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|0|"))
            {
                h.On<obsarixInfo>(f => Harness.Click(f, Back));
                Assert.Equal("OK", h.Run("1001", "", "1", "1", "0101"));
            }
            // A reply without 104 ends the next dialog, whose patient has no warnings to send.
            using (Harness h = new Harness("1", "104=忙"))
            {
                Assert.Equal("Cancel", h.Run("3003", "MZ3003", "1", "1", "0101"));
                Assert.True(h.Received("104||||$"));
                Assert.True(h.Received("102|22|||$"));
            }
        }

        /// <summary>
        /// Each focus entry is a code:name pair. The name of the matching entry appears in the
        /// title, and the 101 message uses zy for type 1 and mz for other types.
        /// </summary>
        [Theory]
        [InlineData("1", "0101:内科", "", "", "审方:本科室-内科为重点关注科室,需要药师审核")]
        [InlineData("2", "", "D02:李医生", "", "审方:本医生-李医生为重点关注医师,需要药师审核")]
        [InlineData("1", "", "", "Y001:阿司匹林", "审方:本药品-阿司匹林为重点关注药品,需要药品审核")]
        public void FocusListEntryPutsItsNameInTitleAndReviewGoesOn(string type, string depts, string doctors, string drugs, string title)
        {
            string shown = null;
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|30|"))
            {
                h.On<obsarixInfo>(f => { shown = Harness.Find(f, "lbtitle").Text; Harness.Click(f, Back); });
                h.Run("3003", "MZ3003", "1", type, "0101", depts, doctors, drugs);
                Assert.True(h.Received("101|" + (type == "1" ? "zy" : "mz") + "|0101|$"));
            }
            Assert.Equal(title, shown);
        }

        [Fact]
        public void NoFocusListEntryClosesAsOk()
        {
            // None of these entries matches, and no handler is registered, so the run must return
            // OK without anyone acting on a dialog.
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|30|"))
            {
                Assert.Equal("OK", h.Run("3003", "MZ3003", "1", "2", "0101", "0101:内科", "D01:张医生", "Y001:阿司匹林"));
            }
        }

        [Fact]
        public void ReviewTimeCountsDownAndPassesWhenItRunsOut()
        {
            string shown = null;
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|1|"))
            {
                // The second argument limits the handler to the moment lbTime has text. With a
                // review time of 1, that text is 0秒, and the dialog then passes by itself, logging
                // 超时通过.
                h.On<obsarixInfo>(f => shown = Harness.Find(f, "lbTime").Text, f => Harness.Find(f, "lbTime").Text != "");
                Assert.Equal("OK", h.Run("1001", "", "1", "1", "0101"));
            }
            Assert.Equal("0秒", shown);
            Assert.Contains("超时通过", Harness.Log());
        }

        [Fact]
        public void NoReviewTimeHidesAskAndBackPasses()
        {
            bool askVisible = true;
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|0|"))
            {
                h.On<obsarixInfo>(f => { askVisible = Harness.Find(f, Ask).Visible; Harness.Click(f, Back); });
                Assert.Equal("OK", h.Run("1001", "", "1", "1", "0101"));
                Assert.False(h.Received("102|22|"));
            }
            Assert.False(askVisible);
        }

        [Theory]
        [InlineData("102|1", null, "OK", "102|11|")]
        [InlineData("102|0|剂量过大", "btnAppeal", "OK", "103|1|已知晓||$")]
        [InlineData("102|0|剂量过大", "btnSign", "OK", "103|0|已知晓||$")]
        [InlineData("102|0|剂量过大", "btnCancel", "Cancel", "102|22|")]
        public void AskForReview(string reply, string answer, string result, string message)
        {
            string said = "剂量过大";
            // 102|11 is the ask. A reply of 102|1 passes at once, while 102|0 with a reason opens
            // obsarixDisagree. The appeal 103|1 is answered 102|1, which also passes. said starts
            // as the expected reason, so the case with no disagreement still meets the final
            // check.
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|30|", "102|11=" + reply, "103|1=102|1"))
            {
                h.On<obsarixInfo>(f => Harness.Click(f, Ask));
                if (answer != null)
                    h.On<obsarixDisagree>(f => { said = Harness.Find(f, "txtReply").Text; Harness.Find(f, "txtAnswer").Text = "已知晓"; Harness.Click(f, answer); });
                Assert.Equal(result, h.Run("1001", "", "1", "1", "0101"));
                Assert.True(h.Received(message));
            }
            Assert.Equal("剂量过大", said);
        }

        [Fact]
        public void NoReplyWithinReviewTimePasses()
        {
            using (Harness h = new Harness("1", "104=104|1", "101=101|zy|0101|1|"))
            {
                // No reply to 102|11 is set, so the one-second review time runs out and the order
                // passes.
                h.On<obsarixInfo>(f => Harness.Click(f, Ask));
                Assert.Equal("OK", h.Run("1001", "", "1", "1", "0101"));
                Assert.True(h.Received("102|11|"));
            }
        }
    }
}

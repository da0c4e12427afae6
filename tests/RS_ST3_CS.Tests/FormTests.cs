/*
 * Tests frmMainForm by linking it to one end of a socat pseudo-terminal pair and playing the
 * printer at the other end. xUnit builds a fresh form and a fresh socat process for each test, and
 * Dispose ends both. Print connects, picks the label source and starts the Printer reader before
 * clicking the label button. It then blocks on the reader's result, so each test can check both
 * the bytes the form wrote and the status text it set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace RS_ST3_CS.Tests
{
    // Drives frmMainForm as Program runs it; the form opens COM9 and the test plays the printer at
    // PRN9, the other end of a socat pair in a new working directory.
    public class FormTests : IDisposable
    {
        /// <summary>
        /// The fixture files sato.bmp and Label.txt are read from here, because each test changes
        /// the working directory to an empty temp folder.
        /// </summary>
        static readonly string exeDir = Path.GetDirectoryName(typeof(frmMainForm).Assembly.Location);
        /// <summary>
        /// Code page 28591 maps each byte 0–255 to the char of the same value, so files compare one
        /// char per byte with what Printer builds from ReadByte.
        /// </summary>
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        readonly Process socat;
        readonly frmMainForm form = new frmMainForm();

        public FormTests()
        {
            // The relative links COM9 and PRN9 land in this new folder, so runs don't share them.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // socat creates the links on its own schedule, so the loop below waits until both
            // exist before anything opens them.
            socat = Process.Start("socat", "pty,raw,echo=0,link=COM9 pty,raw,echo=0,link=PRN9");
            while (!File.Exists("COM9") || !File.Exists("PRN9")) Thread.Sleep(20);
            form.Show();
            // ConnectWithoutDeviceFails replaces this with 8, which has no link in the folder.
            form.txtRscPort.Text = "9";
        }

        public void Dispose()
        {
            form.Dispose();
            socat.Kill();
        }

        // Reads at PRN9 until what came ends with `end`, then answers, or clicks 中断 when there
        // is no answer.
        Task<string> Printer(string end, byte? answer)
        {
            // A buffer size of 1 makes each ReadByte and WriteByte go straight to the
            // pseudo-terminal. Opening the stream here, before Task.Run, means PRN9 is already
            // open when the caller clicks.
            FileStream prn = new FileStream("PRN9", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            return Task.Run(() =>
            {
                using (prn)
                {
                    StringBuilder got = new StringBuilder();
                    while (!got.ToString().EndsWith(end, StringComparison.Ordinal)) got.Append((char)prn.ReadByte());
                    // BeginInvoke posts the click to the form's thread without blocking this task.
                    if (answer == null) form.BeginInvoke((Action)form.btn_stop.PerformClick);
                    else prn.WriteByte(answer.Value);
                    return got.ToString();
                }
            });
        }

        string Print(bool fromFile, string end, byte? answer)
        {
            form.btn_open.PerformClick();
            form.rdbPrnType2.Checked = fromFile;
            // The reader must be running before the click, because the click returns only once the
            // exchange has ended.
            Task<string> printer = Printer(end, answer);
            form.btn_label.PerformClick();
            // Blocks until the reader has seen `end`, then returns every byte read, the end marker
            // included.
            return printer.Result;
        }

        [Fact]
        public void ConnectSetsTheLine()
        {
            ((ComboBox)form.Controls.Find("cmbRscBaudrate", true)[0]).SelectedIndex = 2;
            ((ComboBox)form.Controls.Find("cmbRscParity", true)[0]).SelectedIndex = 1;
            // The baud and parity picks above must be set before connecting. stty then reads the
            // resulting line settings back from COM9.
            form.btn_open.PerformClick();
            Assert.Equal("接続成功", form.txtStatus.Text);
            Process stty = Process.Start(new ProcessStartInfo("stty", "-F COM9 -a") { UseShellExecute = false, RedirectStandardOutput = true });
            string line = stty.StandardOutput.ReadToEnd();
            Assert.Contains("speed 38400 baud", line);
            // A pseudo-terminal drops parenb but keeps parodd.
            Assert.Matches(new Regex(@"(^|\s)parodd"), line);
        }

        [Fact]
        public void ConnectWithoutDeviceFails()
        {
            form.txtRscPort.Text = "8";
            form.btn_open.PerformClick();
            Assert.Equal("接続失敗", form.txtStatus.Text);
        }

        [Fact]
        public void DisconnectAfterConnect()
        {
            form.btn_open.PerformClick();
            form.btn_close.PerformClick();
            Assert.Equal("切断成功", form.txtStatus.Text);
        }

        [Fact]
        public void KanjiConvGivesJisCodesUpToASpace()
        {
            Assert.Equal("3021", frmMainForm.KanjiConv("亜"));
            Assert.Equal("3021", frmMainForm.KanjiConv("亜 亜"));
        }

        [Fact]
        public void FixedLabelEmbedsTheBitmap()
        {
            // The GM header gives the image length as five digits; for example, a 1078-byte file
            // gives "01078".
            string bmp = Latin1.GetString(File.ReadAllBytes(Path.Combine(exeDir, "sato.bmp")));
            string got = Print(false, "\x1bQ1\x1bZ\x03", 0x06);
            Assert.StartsWith("\x02\u001bA", got);
            Assert.EndsWith("\x1bGM" + bmp.Length.ToString("00000") + "," + bmp + "\x1bQ1\x1bZ\x03", got);
            Assert.Equal("ラベル印刷完了(ACK)", form.txtStatus.Text);
        }

        [Fact]
        public void FileLabelSendsLabelTxt()
        {
            // Label.txt must arrive byte for byte, and the NAK answer must show in the status
            // text.
            string got = Print(true, "\x1bZ\x03", 0x15);
            Assert.Equal(Latin1.GetString(File.ReadAllBytes(Path.Combine(exeDir, "Label.txt"))), got);
            Assert.Equal("ラベル印刷完了(NAK)", form.txtStatus.Text);
        }

        [Fact]
        public void StopWhileWaitingForAnswer()
        {
            // A null answer makes Printer click the stop button instead of replying.
            Print(true, "\x1bZ\x03", null);
            Assert.Equal("ラベル印刷中止", form.txtStatus.Text);
        }

        [Fact]
        public void CancelIsAcknowledged()
        {
            form.btn_open.PerformClick();
            // The reader stops after the single CAN byte and acknowledges it.
            Task<string> printer = Printer("\x18", 0x06);
            form.btn_cancel.PerformClick();
            Assert.Equal("\x18", printer.Result);
            Assert.Equal("キャンセル完了", form.txtStatus.Text);
        }
    }
}

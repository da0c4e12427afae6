/*
 * Runs a serial-port label printing form around one PtRs232c instance: the user sets a COM port
 * number, baud rate and parity, connects, sends a label and disconnects. Sending builds one of two
 * payloads and hands it to outputLabel, then shows the result code as status text. The first
 * payload is a fixed command stream with an embedded bitmap, built by SbplData. The second is the
 * raw bytes of Label.txt beside the executable. A timer that polls getOutputStatus is enabled only
 * around that call. Button Enabled flags enforce the order connect, then print or cancel, then
 * disconnect, and each handler resets them from the library's return value.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using sato.pt;

namespace RS_ST3_CS
{
    public class frmMainForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The one connection shared by every handler; because the field has the same name as its
        /// type, calls such as PtRs232c.open inside this class go to this instance.
        /// </summary>
        PtRs232c PtRs232c = new PtRs232c();
        private MainMenu mnmMain;
        /// <summary>
        /// Enabled only around the outputLabel call in btn_label_Click; each tick writes the
        /// printer's current output status to txtStatus.
        /// </summary>
        private System.Windows.Forms.Timer tmrOutputResult;
        private System.Windows.Forms.Label Label1;
        internal RadioButton rdbPrnType1;
        internal RadioButton rdbPrnType2;
        internal System.Windows.Forms.Button btn_end;
        internal System.Windows.Forms.Button btn_cancel;
        internal System.Windows.Forms.Button btn_stop;
        internal System.Windows.Forms.Button btn_close;
        internal System.Windows.Forms.Button btn_label;
        internal System.Windows.Forms.Button btn_open;
        private System.Windows.Forms.Panel pnlRs232c;
        internal System.Windows.Forms.TextBox txtRscPort;
        /// <summary>
        /// Display-only: read-only and never read by btn_open_Click, so the data and stop bits
        /// shown here do not reach the open parameters.
        /// </summary>
        private System.Windows.Forms.TextBox txtRscStopbit;
        private System.Windows.Forms.TextBox txtRscDatabit;
        private System.Windows.Forms.Label lblRscStopbit;
        private System.Windows.Forms.Label lblRscDatabit;
        private System.Windows.Forms.ComboBox cmbRscParity;
        private System.Windows.Forms.ComboBox cmbRscBaudrate;
        private System.Windows.Forms.Label lblRscBaudrate;
        private System.Windows.Forms.Label lblRscPort;
        private System.Windows.Forms.Label lblRscParity;
        internal System.Windows.Forms.Label txtStatus;
        private System.Windows.Forms.Label lbl_status;
        /// <summary>
        /// Disposes the designer container, which owns the menu and the timer, before the base form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the controls in their start state: only connect and exit enabled, status showing
        /// not connected, the fixed-data radio checked, and port text "1", which btn_open_Click
        /// turns into COM1. The timer is created off, with no Interval set. ControlBox is false, so
        /// the window shows no close box.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mnmMain = new System.Windows.Forms.MainMenu(this.components);
            this.tmrOutputResult = new System.Windows.Forms.Timer(this.components);
            this.Label1 = new System.Windows.Forms.Label();
            this.rdbPrnType1 = new System.Windows.Forms.RadioButton();
            this.rdbPrnType2 = new System.Windows.Forms.RadioButton();
            this.btn_end = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.btn_stop = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.btn_label = new System.Windows.Forms.Button();
            this.btn_open = new System.Windows.Forms.Button();
            this.pnlRs232c = new System.Windows.Forms.Panel();
            this.txtRscPort = new System.Windows.Forms.TextBox();
            this.txtRscStopbit = new System.Windows.Forms.TextBox();
            this.txtRscDatabit = new System.Windows.Forms.TextBox();
            this.lblRscStopbit = new System.Windows.Forms.Label();
            this.lblRscDatabit = new System.Windows.Forms.Label();
            this.cmbRscParity = new System.Windows.Forms.ComboBox();
            this.cmbRscBaudrate = new System.Windows.Forms.ComboBox();
            this.lblRscBaudrate = new System.Windows.Forms.Label();
            this.lblRscPort = new System.Windows.Forms.Label();
            this.lblRscParity = new System.Windows.Forms.Label();
            this.txtStatus = new System.Windows.Forms.Label();
            this.lbl_status = new System.Windows.Forms.Label();
            this.pnlRs232c.SuspendLayout();
            this.SuspendLayout();
            this.tmrOutputResult.Tick += new System.EventHandler(this.tmrOutputResult_Tick);
            this.Label1.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.Label1.Location = new System.Drawing.Point(21, 178);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(114, 29);
            this.Label1.TabIndex = 41;
            this.Label1.Text = "発行データ";
            this.Label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdbPrnType1.AutoSize = true;
            this.rdbPrnType1.Checked = true;
            this.rdbPrnType1.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdbPrnType1.Location = new System.Drawing.Point(149, 182);
            this.rdbPrnType1.Name = "rdbPrnType1";
            this.rdbPrnType1.Size = new System.Drawing.Size(138, 25);
            this.rdbPrnType1.TabIndex = 4;
            this.rdbPrnType1.TabStop = true;
            this.rdbPrnType1.Text = "固定データ";
            this.rdbPrnType1.UseVisualStyleBackColor = true;
            this.rdbPrnType2.AutoSize = true;
            this.rdbPrnType2.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.rdbPrnType2.Location = new System.Drawing.Point(149, 216);
            this.rdbPrnType2.Name = "rdbPrnType2";
            this.rdbPrnType2.Size = new System.Drawing.Size(160, 25);
            this.rdbPrnType2.TabIndex = 5;
            this.rdbPrnType2.Text = "ファイル読込";
            this.rdbPrnType2.UseVisualStyleBackColor = true;
            this.btn_end.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_end.ForeColor = System.Drawing.Color.Blue;
            this.btn_end.Location = new System.Drawing.Point(261, 293);
            this.btn_end.Name = "btn_end";
            this.btn_end.Size = new System.Drawing.Size(117, 43);
            this.btn_end.TabIndex = 11;
            this.btn_end.Text = "終了";
            this.btn_end.UseVisualStyleBackColor = true;
            this.btn_end.Click += new System.EventHandler(this.btn_end_Click);
            this.btn_cancel.Enabled = false;
            this.btn_cancel.Font = new System.Drawing.Font("ＭＳ ゴシック", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_cancel.ForeColor = System.Drawing.Color.Blue;
            this.btn_cancel.Location = new System.Drawing.Point(261, 342);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(117, 43);
            this.btn_cancel.TabIndex = 9;
            this.btn_cancel.Text = "キャンセル送信";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            this.btn_stop.Enabled = false;
            this.btn_stop.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_stop.ForeColor = System.Drawing.Color.Blue;
            this.btn_stop.Location = new System.Drawing.Point(138, 344);
            this.btn_stop.Name = "btn_stop";
            this.btn_stop.Size = new System.Drawing.Size(117, 43);
            this.btn_stop.TabIndex = 8;
            this.btn_stop.Text = "中断";
            this.btn_stop.UseVisualStyleBackColor = true;
            this.btn_stop.Click += new System.EventHandler(this.btn_stop_Click);
            this.btn_close.Enabled = false;
            this.btn_close.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_close.ForeColor = System.Drawing.Color.Blue;
            this.btn_close.Location = new System.Drawing.Point(138, 293);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(117, 43);
            this.btn_close.TabIndex = 10;
            this.btn_close.Text = "切断";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            this.btn_label.Enabled = false;
            this.btn_label.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_label.ForeColor = System.Drawing.Color.Blue;
            this.btn_label.Location = new System.Drawing.Point(15, 342);
            this.btn_label.Name = "btn_label";
            this.btn_label.Size = new System.Drawing.Size(117, 43);
            this.btn_label.TabIndex = 7;
            this.btn_label.Text = "発行";
            this.btn_label.UseVisualStyleBackColor = true;
            this.btn_label.Click += new System.EventHandler(this.btn_label_Click);
            this.btn_open.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.btn_open.ForeColor = System.Drawing.Color.Blue;
            this.btn_open.Location = new System.Drawing.Point(15, 293);
            this.btn_open.Name = "btn_open";
            this.btn_open.Size = new System.Drawing.Size(117, 43);
            this.btn_open.TabIndex = 6;
            this.btn_open.Text = "接続";
            this.btn_open.UseVisualStyleBackColor = true;
            this.btn_open.Click += new System.EventHandler(this.btn_open_Click);
            this.pnlRs232c.BackColor = System.Drawing.SystemColors.Control;
            this.pnlRs232c.Controls.Add(this.txtRscPort);
            this.pnlRs232c.Controls.Add(this.txtRscStopbit);
            this.pnlRs232c.Controls.Add(this.txtRscDatabit);
            this.pnlRs232c.Controls.Add(this.lblRscStopbit);
            this.pnlRs232c.Controls.Add(this.lblRscDatabit);
            this.pnlRs232c.Controls.Add(this.cmbRscParity);
            this.pnlRs232c.Controls.Add(this.cmbRscBaudrate);
            this.pnlRs232c.Controls.Add(this.lblRscBaudrate);
            this.pnlRs232c.Controls.Add(this.lblRscPort);
            this.pnlRs232c.Controls.Add(this.lblRscParity);
            this.pnlRs232c.Location = new System.Drawing.Point(16, 11);
            this.pnlRs232c.Name = "pnlRs232c";
            this.pnlRs232c.Size = new System.Drawing.Size(362, 161);
            this.pnlRs232c.TabIndex = 1;
            this.pnlRs232c.TabStop = true;
            this.txtRscPort.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtRscPort.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.txtRscPort.Location = new System.Drawing.Point(214, 7);
            this.txtRscPort.Name = "txtRscPort";
            this.txtRscPort.Size = new System.Drawing.Size(25, 26);
            this.txtRscPort.TabIndex = 1;
            this.txtRscPort.Text = "1";
            this.txtRscStopbit.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtRscStopbit.Location = new System.Drawing.Point(213, 131);
            this.txtRscStopbit.Name = "txtRscStopbit";
            this.txtRscStopbit.ReadOnly = true;
            this.txtRscStopbit.Size = new System.Drawing.Size(17, 26);
            this.txtRscStopbit.TabIndex = 5;
            this.txtRscStopbit.TabStop = false;
            this.txtRscStopbit.Text = "1";
            this.txtRscStopbit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtRscDatabit.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtRscDatabit.Location = new System.Drawing.Point(213, 99);
            this.txtRscDatabit.Name = "txtRscDatabit";
            this.txtRscDatabit.ReadOnly = true;
            this.txtRscDatabit.Size = new System.Drawing.Size(17, 26);
            this.txtRscDatabit.TabIndex = 4;
            this.txtRscDatabit.TabStop = false;
            this.txtRscDatabit.Text = "8";
            this.txtRscDatabit.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.lblRscStopbit.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblRscStopbit.Location = new System.Drawing.Point(3, 136);
            this.lblRscStopbit.Name = "lblRscStopbit";
            this.lblRscStopbit.Size = new System.Drawing.Size(156, 21);
            this.lblRscStopbit.TabIndex = 6;
            this.lblRscStopbit.Text = "ストップビット";
            this.lblRscStopbit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblRscDatabit.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblRscDatabit.Location = new System.Drawing.Point(1, 104);
            this.lblRscDatabit.Name = "lblRscDatabit";
            this.lblRscDatabit.Size = new System.Drawing.Size(147, 21);
            this.lblRscDatabit.TabIndex = 7;
            this.lblRscDatabit.Text = "データビット";
            this.lblRscDatabit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cmbRscParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRscParity.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbRscParity.Items.AddRange(new object[] {
            "無し",
            "奇数",
            "偶数"});
            this.cmbRscParity.Location = new System.Drawing.Point(213, 66);
            this.cmbRscParity.Name = "cmbRscParity";
            this.cmbRscParity.Size = new System.Drawing.Size(121, 27);
            this.cmbRscParity.TabIndex = 3;
            this.cmbRscBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRscBaudrate.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.cmbRscBaudrate.Items.AddRange(new object[] {
            "9600bps",
            "19200bps",
            "38400bps",
            "57600bps"});
            this.cmbRscBaudrate.Location = new System.Drawing.Point(213, 36);
            this.cmbRscBaudrate.Name = "cmbRscBaudrate";
            this.cmbRscBaudrate.Size = new System.Drawing.Size(121, 27);
            this.cmbRscBaudrate.TabIndex = 2;
            this.lblRscBaudrate.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblRscBaudrate.Location = new System.Drawing.Point(4, 38);
            this.lblRscBaudrate.Name = "lblRscBaudrate";
            this.lblRscBaudrate.Size = new System.Drawing.Size(127, 21);
            this.lblRscBaudrate.TabIndex = 8;
            this.lblRscBaudrate.Text = "ボーレート";
            this.lblRscBaudrate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblRscPort.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblRscPort.Location = new System.Drawing.Point(3, 5);
            this.lblRscPort.Name = "lblRscPort";
            this.lblRscPort.Size = new System.Drawing.Size(128, 21);
            this.lblRscPort.TabIndex = 9;
            this.lblRscPort.Text = "ポート";
            this.lblRscPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblRscParity.Font = new System.Drawing.Font("ＭＳ ゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblRscParity.Location = new System.Drawing.Point(4, 71);
            this.lblRscParity.Name = "lblRscParity";
            this.lblRscParity.Size = new System.Drawing.Size(128, 21);
            this.lblRscParity.TabIndex = 10;
            this.lblRscParity.Text = "パリティ";
            this.lblRscParity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.txtStatus.BackColor = System.Drawing.Color.White;
            this.txtStatus.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.txtStatus.ForeColor = System.Drawing.Color.Black;
            this.txtStatus.Location = new System.Drawing.Point(94, 251);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.Size = new System.Drawing.Size(259, 28);
            this.txtStatus.TabIndex = 37;
            this.txtStatus.Text = "未接続";
            this.txtStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbl_status.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbl_status.Location = new System.Drawing.Point(17, 251);
            this.lbl_status.Name = "lbl_status";
            this.lbl_status.Size = new System.Drawing.Size(71, 28);
            this.lbl_status.TabIndex = 38;
            this.lbl_status.Text = "状況";
            this.lbl_status.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(393, 398);
            this.ControlBox = false;
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.rdbPrnType1);
            this.Controls.Add(this.rdbPrnType2);
            this.Controls.Add(this.btn_end);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_stop);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.btn_label);
            this.Controls.Add(this.btn_open);
            this.Controls.Add(this.pnlRs232c);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.lbl_status);
            this.KeyPreview = true;
            this.Menu = this.mnmMain;
            this.Name = "frmMainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RS232C_STATUS3";
            this.Load += new System.EventHandler(this.frmMainForm_Load);
            this.pnlRs232c.ResumeLayout(false);
            this.pnlRs232c.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        public frmMainForm()
        {
            this.InitializeComponent();
        }
        private void btn_end_Click(object sender, System.EventArgs e)
        {
            Application.Exit();
        }
        private void btn_open_Click(object sender, System.EventArgs e)
        {
            Int32 ret = 0;
            // Locks the connection controls and repaints at once, because the UI thread is then
            // held by the open call and would not repaint on its own.
            btn_open.Enabled = false;
            btn_label.Enabled = false;
            btn_close.Enabled = false;
            btn_end.Enabled = false;
            pnlRs232c.Enabled = false;
            this.Refresh();
            PtRs232cParam param;
            // The text box holds only the number, so "3" becomes "COM3"; the text is passed on
            // unchecked.
            param.ComPort = "COM" + txtRscPort.Text;
            // Maps the combo index to the library's baud code: index 0 to 3 (9600 to 57600bps)
            // becomes 1 to 4, and no selection (-1) falls back to 1. With the load default index 1
            // (19200bps) the code is 2.
            switch (cmbRscBaudrate.SelectedIndex)
            {
                case 0 :
                    param.Baudrate = 1;
                    break;
                case 1 :
                    param.Baudrate = 2;
                    break;
                case 2 :
                    param.Baudrate = 3;
                    break;
                case 3 :
                    param.Baudrate = 4;
                    break;
                default :
                    param.Baudrate = 1;
                    break;
            }
            // Parity index maps straight to 0, 1, 2 in list order (none, odd, even); no selection
            // falls back to 0.
            switch (cmbRscParity.SelectedIndex)
            {
                case 0 :
                    param.Parity = 0;
                    break;
                case 1 :
                    param.Parity = 1;
                    break;
                case 2 :
                    param.Parity = 2;
                    break;
                default :
                    param.Parity = 0;
                    break;
            }
            param.Timeout = 30000;
            ret = PtRs232c.open(param);
            // 0 is success, -1 connection failure and -2 bad parameters, matching the status
            // texts. On success, print, cancel and disconnect open up while connect and exit stay
            // locked until a disconnect.
            if (ret == 0)
            {
                txtStatus.Text = "接続成功";
            btn_open.Enabled = false;
            btn_label.Enabled = true;
                btn_cancel.Enabled = true;
            btn_close.Enabled = true;
            btn_end.Enabled = false;
            }
            else if (ret == -1)
            {
                // Both failure branches return the form to its pre-connect state, settings panel
                // included.
                txtStatus.Text = "接続失敗";
            btn_open.Enabled = true;
           btn_label.Enabled = false;
            btn_close.Enabled = false;
           btn_end.Enabled = true;
                pnlRs232c.Enabled = true;
            }
            else if (ret == -2)
            {
                txtStatus.Text = "パラメータエラー";
            btn_open.Enabled = true;
            btn_label.Enabled = false;
            btn_close.Enabled = false;
            btn_end.Enabled = true;
                pnlRs232c.Enabled = true;
            }
            // Refresh shows the final state at once, and Activate and Focus bring the form forward
            // again after the blocking call.
            this.Refresh();
            Activate();
            this.Focus();
        }
        private void btn_label_Click(object sender, System.EventArgs e)
        {
            // The folder of the running assembly; both input files are looked up there, not in the
            // working directory.
            string exeDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            byte[] sendData;        
            PtOutputResult outputResult;
            // Checks the input file for the chosen mode before any button changes, so a missing
            // file leaves the form as it was.
            if (rdbPrnType1.Checked == true)
            {
                if(File.Exists(exeDir + "\\sato.bmp") == false)
                {
                    MessageBox.Show("ラベル印刷用グラフィックファイルが存在しません。", "", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            else
            {
                if(File.Exists(exeDir + "\\Label.txt") == false)
                {
                    MessageBox.Show("ラベル印刷用ファイルが存在しません。", "", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    return;
                }
            }
            // From here until the result, stop is the only send control enabled, and the status
            // timer runs for the length of the outputLabel call.
            btn_label.Enabled = false;
            btn_close.Enabled = false;
            btn_stop.Enabled = true;
            btn_cancel.Enabled = false;
            tmrOutputResult.Enabled = true;
            outputResult.Ret = 255;
            if (rdbPrnType1.Checked == true)
            {
                sendData = SbplData();
            }
            else
            {
                // File mode sends Label.txt byte for byte, with no encoding or framing added, so
                // any control characters must already be in the file.
                FileStream fs = new FileStream(exeDir + "\\Label.txt", FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fs);
                sendData = br.ReadBytes((int)fs.Length);
                fs.Close();
                br.Close();
            }
            outputResult = PtRs232c.outputLabel(sendData);
            tmrOutputResult.Enabled = false;
            // Ret codes: 1 processing, 6 and 21 finished with ACK or NAK, 253 stopped, 254 timeout
            // (the text asks for a disconnect), 255 system error, 252 not connected. Any other
            // value leaves the last status text in place.
            switch (outputResult.Ret)
            {
                case 1:
                    txtStatus.Text = "印刷処理中";
                    break;
                case 6:
                    txtStatus.Text = "ラベル印刷完了(ACK)";
                    break;
                case 21:
                    txtStatus.Text = "ラベル印刷完了(NAK)";
                    break;
                case 253:
                    txtStatus.Text = "ラベル印刷中止";
                    break;
                case 254:
                    txtStatus.Text = "タイムアウトエラー(要切断)";
                    break;
                case 255:
                    txtStatus.Text = "システムエラー";
                    break;
                case 252:
                    txtStatus.Text = "未接続";
                    break;
            }
            // Restores the connected state whatever the result, including after a timeout.
            btn_label.Enabled = true;
            btn_close.Enabled = true;
            btn_cancel.Enabled = true;
            btn_stop.Enabled = false;
            this.Refresh();
            Activate();
            this.Focus();
        }
        /// <summary>
        /// Builds the fixed sample label as one byte array in three parts: a Shift_JIS command
        /// header opened by STX, the raw bytes of sato.bmp, and a trailer ending in ETX. The header
        /// ends with ESC GM, the bitmap length padded to five digits and a comma, so a 1234-byte
        /// file gives "GM01234," and the bitmap bytes must follow it directly. The three Array.Copy
        /// calls place the parts back to back at offsets 0, byteData1.Length and their sum.
        /// </summary>
        private byte[] SbplData()
        {
            string SBPL_Cmd = string.Empty;
            string BMP_Path;
            string STXctrl = "\x02";
            string ESCctrl = "\x1b";
            string ETXctrl = "\x03";
            string exeDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            BMP_Path = exeDir + "\\sato.bmp";
            SBPL_Cmd = STXctrl;
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "A";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "A1V00424H0400";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "KC1";

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "V0030" + ESCctrl + "H0010";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "FW0202V0389H0389";

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "V0140" + ESCctrl + "H0040" + ESCctrl + "P00" + ESCctrl + "L0102";
            // The kanji text in these commands is why the header goes through the Shift_JIS
            // encoding below.
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "K9B文字コード";

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "V0140" + ESCctrl + "H0240" + ESCctrl + "P00" + ESCctrl + "L0102";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "X22,SAT123";

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "V0200" + ESCctrl + "H0040" + ESCctrl + "P00" + ESCctrl + "L0102";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "K9B商品名";

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "V0200" + ESCctrl + "H0240" + ESCctrl + "P00" + ESCctrl + "L0102";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "X22,SG408R";

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "V0284" + ESCctrl + "H0100";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "D102080*SAT123*";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "%0" + ESCctrl + "V0370" + ESCctrl + "H0100" + ESCctrl + "P00" + ESCctrl + "L0101";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "X22,*SAT123*";

            System.IO.FileInfo cFileInfo = new System.IO.FileInfo(BMP_Path);
            var nFileLen = cFileInfo.Length;

            SBPL_Cmd = SBPL_Cmd + ESCctrl + "%0" + ESCctrl + "V0060" + ESCctrl + "H0080";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "GM" + String.Format("{0:00000}", nFileLen) + ",";

            byte[] byteData1 = Encoding.GetEncoding("Shift_JIS").GetBytes(SBPL_Cmd);
            System.IO.FileStream fs
            = new System.IO.FileStream(BMP_Path, System.IO.FileMode.Open,
            System.IO.FileAccess.Read);
            byte[] byteData2 = new byte[fs.Length];
            fs.Read(byteData2, 0, byteData2.Length);
            fs.Close();

            // SBPL_Cmd is reused for the trailer after the header has been encoded, so this
            // assignment starts it afresh.
            SBPL_Cmd = ESCctrl + "Q1";
            SBPL_Cmd = SBPL_Cmd + ESCctrl + "Z";
            SBPL_Cmd = SBPL_Cmd + ETXctrl;

            byte[] byteData3 = Encoding.GetEncoding("Shift_JIS").GetBytes(SBPL_Cmd);

            byte[] postDataBuffer = new byte[byteData1.Length + byteData2.Length
            + byteData3.Length];
            System.Array.Copy(byteData1, 0, postDataBuffer, 0, byteData1.Length);
            System.Array.Copy(byteData2, 0, postDataBuffer,
            byteData1.Length, byteData2.Length);
            System.Array.Copy(byteData3, 0, postDataBuffer,
            byteData1.Length + byteData2.Length, byteData3.Length);
            return postDataBuffer;
        }
        /// <summary>
        /// Converts each Shift_JIS character to four hex digits of its two-byte JIS code and joins
        /// them, stopping at the first single space. Example: bytes 0x88 0x9F give iStart
        /// (136-129)*2+33 = 47; iEnd 159 drops to 158, which is at least 0x9E, so iStart becomes 48
        /// and iEnd 158-125 = 33, giving "3021".
        /// </summary>
        public static string KanjiConv(string strShiftJis)
        {

            Encoding cShiftJis = Encoding.GetEncoding("Shift_JIS");
            string strResult;
            int iChan;
            int iStart;
            int iEnd;

            strResult = "";
            for (iChan = 0; iChan < strShiftJis.Length; iChan++)
            {
                var cchar = strShiftJis.Substring(iChan, 1);
                var cByte = cShiftJis.GetBytes(cchar);
                string cNon = BitConverter.ToString(cByte);

                // BitConverter.ToString of a lone space's byte is "20", so a space ends the
                // conversion.
                if (cNon == "20")
                {
                    break;
                }

                iStart = cByte[0];
                iEnd = cByte[1];
                // Lead bytes from 0xE0 up are shifted down by 0x40 so they continue the 0x81 to
                // 0x9F range before the row formula.
                if (iStart >= 0xE0) iStart -= 0x40;

                iStart = (iStart - 129) * 2 + 33;

                // Trail bytes above 127 lose one to close the gap at 0x7F; 0x9E and up select the
                // second, even-numbered row of the odd/even pair.
                if (iEnd > 127) iEnd--;
                if (iEnd >= 0x9E)
                {
                    iStart++;
                    iEnd -= 0x7D;
                }
                else
                {
                    iEnd -= 0x1F;
                }

                // GetBytes on an int is little-endian on little-endian machines, so the first two
                // hex digits of "30-00-00-00" are the low byte; this holds for values below 256.
                strResult += BitConverter.ToString(BitConverter.GetBytes(iStart)).Substring(0, 2);
                strResult += BitConverter.ToString(BitConverter.GetBytes(iEnd)).Substring(0, 2);
            }

            return strResult;
        }
        private void btn_close_Click(object sender, System.EventArgs e)
        {
            // Locks the send controls before close so none can be pressed while it runs.
            btn_label.Enabled = false;
            btn_cancel.Enabled = false;
            btn_stop.Enabled = false;
            btn_close.Enabled = false;
            bool boolRet = false;
            boolRet = PtRs232c.close();
            // On success the form returns to its start state; on failure the send buttons, stop
            // included, are re-enabled while connect and exit stay locked.
            if (boolRet == true)
            {
                txtStatus.Text = "切断成功";
                btn_open.Enabled = true;
            btn_label.Enabled = false;
                btn_cancel.Enabled = false;
            btn_stop.Enabled = false;
            btn_close.Enabled = false;
            btn_end.Enabled = true;
                pnlRs232c.Enabled = true;
            }
            else if (boolRet == false)
            {
                txtStatus.Text = "切断失敗";
                btn_label.Enabled = true;
                btn_cancel.Enabled = true;
                btn_stop.Enabled = true;
                btn_close.Enabled = true;
            }
            this.Refresh();
            Activate();
            this.Focus();
        }
        /// <summary>
        /// Values 0 to 3 are progress stages and negative values are printer faults: offline, head
        /// open, paper end, ribbon end, sensor error and cover open. Any other value leaves the
        /// text as it was.
        /// </summary>
        private void tmrOutputResult_Tick(System.Object sender, System.EventArgs e)
        {
            Int32 OutputStatus = 0;
            OutputStatus = PtRs232c.getOutputStatus();
            switch (OutputStatus)
            {
                case 0:
                    txtStatus.Text = "印刷受付無し";
                    break;
                case 1:
                    txtStatus.Text = "印刷処理中";
                    break;
                case 2:
                    txtStatus.Text = "ラベルデータ送信中";
                    break;
                case 3:
                    txtStatus.Text = "完了待ち";
                    break;
                case -1:
                    txtStatus.Text = "オフライン";
                    break;
                case -2:
                    txtStatus.Text = "ヘッドオープン";
                    break;
                case -3:
                    txtStatus.Text = "ペーパーエンド";
                    break;
                case -4:
                    txtStatus.Text = "リボンエンド";
                    break;
                case -5:
                    txtStatus.Text = "センサエラー";
                    break;
                case -6:
                    txtStatus.Text = "カバーオープン";
                    break;
            }
        }
        private void btn_stop_Click(object sender, System.EventArgs e)
        {
            // Only asks the library to stop; the button states are reset by the send or cancel
            // handler once its own call returns.
            PtRs232c.stop();
        }
        private void btn_cancel_Click(object sender, System.EventArgs e)
        {
            // Same locking pattern as sending: stop stays on while sendCancel runs, then print,
            // cancel and disconnect are re-enabled whatever the result.
            btn_label.Enabled = false;
            btn_cancel.Enabled = false;
            btn_stop.Enabled = true;
            btn_close.Enabled = false;
            PtReceiveData receiveData;
            receiveData.Ret = 255;
            receiveData = PtRs232c.sendCancel();
            // 0 means the cancel completed; 252 to 255 carry the same meanings as in the send
            // handler (not connected, stopped, timeout, system error).
            switch (receiveData.Ret)
            {
                case 0:
                    txtStatus.Text = "キャンセル完了";
                    break;
                case 252:
                    txtStatus.Text = "未接続";
                    break;
                case 253:
                    txtStatus.Text = "中止";
                    break;
                case 254:
                    txtStatus.Text = "タイムアウトエラー(要切断)";
                    break;
                case 255:
                    txtStatus.Text = "システムエラー";
                    break;
            }
            btn_label.Enabled = true;
            btn_cancel.Enabled = true;
            btn_stop.Enabled = false;
            btn_close.Enabled = true;
        }
        private void frmMainForm_Load(System.Object sender, System.EventArgs e)
        {
            // Start-up defaults: index 1 is 19200bps and index 0 is no parity, so a connect with
            // untouched settings sends baud code 2 and parity 0.
            cmbRscBaudrate.SelectedIndex = 1;
            cmbRscParity.SelectedIndex = 0;
        }
    }
}

/*
 * Runs the update wizard as the program's entry point. On load it asks AppUpdater for the server
 * list and fills the list view with the files that CheckForUpdate selects. Next starts a
 * background thread that ends the running entry program and downloads each listed file into the
 * Temp folder, showing progress. Once every file succeeds, the finish page appears, and Finish
 * copies the files into place and starts the program named by the PrjName app setting. The fields
 * copied from AppUpdater on load carry the Url, the Temp folder and the server list between these
 * steps.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace AutoUpdate
{
  public class FrmUpdate : Form
  {
    /// <summary>
    /// Replaced on load by the table from CheckForUpdate, with keys 0 to n-1, each a string[4] of
    /// name, version, path and progress.
    /// </summary>
    private Hashtable htUpdateFile = new Hashtable();
    private string localXmlFile = Application.StartupPath + "\\UpdateList.xml";
    private string updateUrl = string.Empty;
    private string tempUpdatePath = string.Empty;
    private AppUpdater appupdater = new AppUpdater();
    private string serverXmlFile = string.Empty;
    private bool isRun = true;
    public string mainAppExe = "";
    private PictureBox pic;
    private Panel panel1;
    private GroupBox groupBox1;
    private ColumnHeader chFileName;
    private ColumnHeader chVersion;
    private ColumnHeader chProgress;
    private GroupBox groupBox2;
    private ListView lvUpdateList;
    private Label label1;
    private Button btnNext;
    private Button btnCancel;
    private Label lbState;
    private ProgressBar pbDownFile;
    private Panel panel2;
    private Label label2;
    private GroupBox groupBox3;
    private GroupBox groupBox4;
    private Button btnFinish;
    private ColumnHeader chPath;
    private Label lbverinfo;
    private Label verinfo;
    private XmlFiles updaterXmlFiles;
    /// <summary>
    /// Holds the count from CheckForUpdate; -1 or 0 makes Next show a message instead of
    /// downloading.
    /// </summary>
    private int availableUpdate;
    private TextBox txbverinfo;
    private IContainer components;

    public FrmUpdate()
    {
      this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (FrmUpdate));
      this.pic = new PictureBox();
      this.panel1 = new Panel();
      this.label1 = new Label();
      this.groupBox2 = new GroupBox();
      this.lvUpdateList = new ListView();
      this.chFileName = new ColumnHeader();
      this.chVersion = new ColumnHeader();
      this.chPath = new ColumnHeader();
      this.chProgress = new ColumnHeader();
      this.pbDownFile = new ProgressBar();
      this.lbState = new Label();
      this.groupBox1 = new GroupBox();
      this.btnNext = new Button();
      this.btnCancel = new Button();
      this.panel2 = new Panel();
      this.txbverinfo = new TextBox();
      this.verinfo = new Label();
      this.lbverinfo = new Label();
      this.label2 = new Label();
      this.groupBox3 = new GroupBox();
      this.groupBox4 = new GroupBox();
      this.btnFinish = new Button();
      ((ISupportInitialize) this.pic).BeginInit();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();
      this.pic.BorderStyle = BorderStyle.Fixed3D;
      this.pic.Image = (Image) componentResourceManager.GetObject("pic.Image");
      this.pic.Location = new Point(8, 9);
      this.pic.Name = "pic";
      this.pic.Size = new Size(96, 240);
      this.pic.TabIndex = 1;
      this.pic.TabStop = false;
      this.panel1.Controls.Add(this.lvUpdateList);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.groupBox2);
      this.panel1.Controls.Add(this.pbDownFile);
      this.panel1.Controls.Add(this.lbState);
      this.panel1.Controls.Add(this.groupBox1);
      this.panel1.Location = new Point(110, 8);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(346, 247);
      this.panel1.TabIndex = 2;
      this.label1.Location = new Point(9, 14);
      this.label1.Name = "label1";
      this.label1.Size = new Size(136, 16);
      this.label1.TabIndex = 9;
      this.label1.Text = "更新文件列表";
      this.groupBox2.Dock = DockStyle.Bottom;
      this.groupBox2.Location = new Point(0, 245);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new Size(346, 2);
      this.groupBox2.TabIndex = 7;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "groupBox2";
      this.lvUpdateList.Columns.AddRange(new ColumnHeader[4]
      {
        this.chFileName,
        this.chVersion,
        this.chPath,
        this.chProgress
      });
      this.lvUpdateList.Location = new Point(3, 45);
      this.lvUpdateList.Name = "lvUpdateList";
      this.lvUpdateList.Size = new Size(332, 145);
      this.lvUpdateList.TabIndex = 6;
      this.lvUpdateList.UseCompatibleStateImageBehavior = false;
      this.lvUpdateList.View = View.Details;
      this.chFileName.Text = "组件名";
      this.chFileName.Width = 150;
      this.chVersion.Text = "版本号";
      this.chVersion.Width = 120;
      this.chPath.Text = "更新路径";
      this.chPath.Width = 0;
      this.chProgress.Text = "进度";
      this.chProgress.Width = 55;
      this.pbDownFile.Location = new Point(3, 219);
      this.pbDownFile.Name = "pbDownFile";
      this.pbDownFile.Size = new Size(332, 17);
      this.pbDownFile.TabIndex = 5;
      this.lbState.Location = new Point(3, 198);
      this.lbState.Name = "lbState";
      this.lbState.Size = new Size(240, 16);
      this.lbState.TabIndex = 4;
      this.lbState.Text = "点击“下一步”开始更新文件";
      this.groupBox1.Location = new Point(0, 30);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new Size(365, 8);
      this.groupBox1.TabIndex = 1;
      this.groupBox1.TabStop = false;
      this.btnNext.Location = new Point(175, 265);
      this.btnNext.Name = "btnNext";
      this.btnNext.Size = new Size(80, 24);
      this.btnNext.TabIndex = 3;
      this.btnNext.Text = "下一步(&N)>";
      this.btnNext.Click += new EventHandler(this.btnNext_Click);
      this.btnCancel.Location = new Point(365, 265);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new Size(80, 24);
      this.btnCancel.TabIndex = 4;
      this.btnCancel.Text = "取消(&C)";
      this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
      this.panel2.Controls.Add(this.txbverinfo);
      this.panel2.Controls.Add(this.verinfo);
      this.panel2.Controls.Add(this.lbverinfo);
      this.panel2.Controls.Add(this.label2);
      this.panel2.Controls.Add(this.groupBox3);
      this.panel2.Controls.Add(this.groupBox4);
      this.panel2.Location = new Point(39, 8);
      this.panel2.Name = "panel2";
      this.panel2.Size = new Size(346, 240);
      this.panel2.TabIndex = 5;
      this.txbverinfo.BackColor = Color.White;
      this.txbverinfo.Location = new Point(20, 105);
      this.txbverinfo.Multiline = true;
      this.txbverinfo.Name = "txbverinfo";
      this.txbverinfo.ReadOnly = true;
      this.txbverinfo.ScrollBars = ScrollBars.Horizontal;
      this.txbverinfo.Size = new Size(311, 127);
      this.txbverinfo.TabIndex = 13;
      this.verinfo.AutoSize = true;
      this.verinfo.Location = new Point(18, 118);
      this.verinfo.Name = "verinfo";
      this.verinfo.Size = new Size(0, 12);
      this.verinfo.TabIndex = 12;
      this.lbverinfo.AutoSize = true;
      this.lbverinfo.Location = new Point(18, 89);
      this.lbverinfo.Name = "lbverinfo";
      this.lbverinfo.Size = new Size(113, 12);
      this.lbverinfo.TabIndex = 11;
      this.lbverinfo.Text = "本次升级主要内容：";
      this.label2.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte) 134);
      this.label2.Location = new Point(18, 56);
      this.label2.Name = "label2";
      this.label2.Size = new Size(313, 33);
      this.label2.TabIndex = 10;
      this.label2.Text = "     程序更新完成,如果程序更新期间被关闭,点击\"完成\"自动更新程序会自动重新启动系统。";
      this.groupBox3.Dock = DockStyle.Bottom;
      this.groupBox3.Location = new Point(0, 238);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.Size = new Size(346, 2);
      this.groupBox3.TabIndex = 7;
      this.groupBox3.TabStop = false;
      this.groupBox3.Text = "groupBox2";
      this.groupBox4.Location = new Point(0, 32);
      this.groupBox4.Name = "groupBox4";
      this.groupBox4.Size = new Size(346, 8);
      this.groupBox4.TabIndex = 1;
      this.groupBox4.TabStop = false;
      this.btnFinish.Location = new Point(261, 265);
      this.btnFinish.Name = "btnFinish";
      this.btnFinish.Size = new Size(80, 24);
      this.btnFinish.TabIndex = 3;
      this.btnFinish.Text = "完成(&F)";
      this.btnFinish.Click += new EventHandler(this.btnFinish_Click);
      this.AutoScaleBaseSize = new Size(6, 14);
      this.ClientSize = new Size(463, 300);
      this.ControlBox = false;
      this.Controls.Add(this.pic);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.btnNext);
      this.Controls.Add(this.btnFinish);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.panel2);
      this.FormBorderStyle = FormBorderStyle.FixedSingle;
      this.Icon = (Icon) componentResourceManager.GetObject("$this.Icon");
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FrmUpdate";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "自动更新";
      this.Load += new EventHandler(this.FrmUpdate_Load);
      ((ISupportInitialize) this.pic).EndInit();
      this.panel1.ResumeLayout(false);
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      this.ResumeLayout(false);
    }

    [STAThread]
    private static void Main()
    {
      Application.Run(new FrmUpdate());
    }

    private void FrmUpdate_Load(object sender, EventArgs e)
    {
      // Turns off the WinForms cross-thread access check for the whole process.
      Control.CheckForIllegalCrossThreadCalls = false;
      this.panel2.Visible = false;
      this.btnFinish.Visible = false;
      string updateInfo = this.appupdater.GetUpdateInfo(this.localXmlFile);
      if (updateInfo == "0")
      {
        this.serverXmlFile = this.appupdater.serverXmlFile;
        // This is now the server list, so VerInfo here and EntryPoint later both come from the
        // server.
        this.updaterXmlFiles = this.appupdater.updaterXmlFiles;
        this.htUpdateFile = this.appupdater.htUpdateFile;
        this.updateUrl = this.appupdater.updateUrl;
        this.tempUpdatePath = this.appupdater.tempUpdatePath;
        this.txbverinfo.Text = this.updaterXmlFiles.GetNodeValue("//VerInfo");
        // No update, or a missing list file, leaves the list view empty.
        if ((this.availableUpdate = this.appupdater.CheckForUpdate(this.serverXmlFile, this.localXmlFile, out this.htUpdateFile)) <= 0)
          return;
        for (int index = 0; index < this.htUpdateFile.Count; ++index)
        {
          string[] fileInfo = (string[]) this.htUpdateFile[index];
          this.lvUpdateList.Items.Add(new ListViewItem(fileInfo));
        }
      }
      else if (updateInfo == "1")
      {
        MessageBox.Show("升级服务器连接成功，下载配置文件失败.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        this.Close();
      }
      else if (updateInfo == "2")
      {
        MessageBox.Show("连接升级服务器失败.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        this.Close();
      }
      else if (updateInfo == "3")
      {
        MessageBox.Show("配置文件不存在.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        this.Close();
      }
      else
      {
        MessageBox.Show("配置文件下载成功，读取配置文件失败.", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        this.Close();
      }
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
      this.Close();
      Application.ExitThread();
      Application.Exit();
    }

    private void btnNext_Click(object sender, EventArgs e)
    {
      if (this.availableUpdate > 0)
      {
        this.btnNext.Enabled = false;
        // A background thread keeps the window responsive and does not keep the process alive on
        // exit.
        Thread thread = new Thread(new ThreadStart(this.DownUpdateFile));
        thread.IsBackground = true;
        thread.Start();
      }
      else
        MessageBox.Show("没有可用的更新!", "自动更新", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    private void DownUpdateFile()
    {
      this.Invoke((MethodInvoker) (() => this.Cursor = Cursors.WaitCursor));
      // A process matches when its name plus ".exe" equals EntryPoint ignoring case, for example
      // process "app" for "App.exe". Each match is killed before downloading starts.
      this.mainAppExe = this.updaterXmlFiles.GetNodeValue("//EntryPoint");
      foreach (Process process in Process.GetProcesses())
      {
        if (process.ProcessName.ToLower() + ".exe" == this.mainAppExe.ToLower())
        {
          for (int index = 0; index < process.Threads.Count; ++index)
            process.Threads[index].Dispose();
          process.Kill();
          this.isRun = true;
        }
      }
      for (int itemIndex = 0; itemIndex < this.lvUpdateList.Items.Count; ++itemIndex)
      {
        string fileName = this.lvUpdateList.Items[itemIndex].Text.Trim();
        // Names that would resolve outside the Temp folder are skipped.
        if (!FrmUpdate.IsUnderFolder(this.tempUpdatePath, this.tempUpdatePath + fileName))
          continue;
        // The name is appended to the Url text as it stands, with no separator added.
        string fileUrl = this.updateUrl + this.lvUpdateList.Items[itemIndex].Text.Trim();
        WebResponse response = null;
        FileStream fileStream = null;
        try
        {
          response = WebRequest.Create(fileUrl).GetResponse();
          long contentLength = response.ContentLength;
          this.Invoke((MethodInvoker) (() =>
          {
            this.lbState.Text = "正在下载更新文件,请稍后...";
            this.pbDownFile.Value = 0;
            // An unknown length of -1 is clamped to 0 here and for the buffer, so the read loop is
            // skipped.
            this.pbDownFile.Maximum = (int) Math.Max(contentLength, 0L);
          }));
          Stream responseStream = response.GetResponseStream();
          StreamReader streamReader = new StreamReader(responseStream);
          byte[] buffer = new byte[Math.Max(contentLength, 0L)];
          int remaining = buffer.Length;
          int offset = 0;
          // Reads until the announced length has arrived. A read of 0 ends the loop early and is
          // caught by the remaining check below.
          while (contentLength > 0L)
          {
            Application.DoEvents();
            int read = responseStream.Read(buffer, offset, remaining);
            if (read == 0)
              break;
            offset += read;
            remaining -= read;
            this.Invoke((MethodInvoker) (() =>
            {
              this.pbDownFile.Value += read;
              float downloadedKb = offset / 1024f;
              float totalKb = buffer.Length / 1024f;
              // Example: 512 KB read of a 1024 KB file shows 50%. totalKb is never zero here,
              // because the loop runs only for a positive length.
              int percent = Convert.ToInt32(downloadedKb / totalKb * 100f);
              this.lvUpdateList.Items[itemIndex].SubItems[3].Text = percent.ToString() + "%";
            }));
          }
          // The stream ended before the announced length: the file is incomplete.
          if (remaining > 0)
            throw new EndOfStreamException();
          // No announced length (-1): the file is the whole stream.
          if (contentLength < 0L)
          {
            MemoryStream whole = new MemoryStream();
            responseStream.CopyTo(whole);
            buffer = whole.ToArray();
          }
          string downloadPath = this.tempUpdatePath + fileName;
          // Creates any missing folders on the target path before the file is written.
          this.appupdater.CreateDirtory(downloadPath);
          fileStream = new FileStream(downloadPath, FileMode.Create, FileAccess.Write);
          fileStream.Write(buffer, 0, buffer.Length);
          responseStream.Close();
          streamReader.Close();
          fileStream.Close();
        }
        catch (Exception ex)
        {
          // A failed file stops the update before the finish page; "Next" tries again. After
          // "Cancel" the window is gone and there is nothing to tell.
          if (this.IsDisposed)
            return;
          this.Invoke((MethodInvoker) (() =>
          {
            MessageBox.Show("更新文件下载失败！" + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.btnNext.Enabled = true;
            this.Cursor = Cursors.Default;
          }));
          return;
        }
        finally
        {
          // Runs on success and failure alike, so the response is always released.
          if (fileStream != null)
            fileStream.Close();
          if (response != null)
            response.Close();
        }
      }
      // Reached only when no file failed; switches to the finish page.
      this.Invoke((MethodInvoker) (() =>
      {
        this.InvalidateControl();
        this.Cursor = Cursors.Default;
      }));
    }

    /// <summary>
    /// Same containment test as in AppUpdater. The root gets one trailing separator so C:\tmp does
    /// not accept C:\tmp2\x, case is ignored, and an unparseable path counts as outside.
    /// </summary>
    private static bool IsUnderFolder(string folder, string path)
    {
      try
      {
        string root = Path.GetFullPath(folder.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path.Replace('\\', Path.DirectorySeparatorChar)).StartsWith(root, StringComparison.OrdinalIgnoreCase);
      }
      catch
      {
        return false;
      }
    }

    /// <summary>
    /// The form is closed and disposed before UpdateFile copies from the Temp folder. The PrjName
    /// path is resolved against the current directory and started only if it exists.
    /// </summary>
    private void btnFinish_Click(object sender, EventArgs e)
    {
      this.Close();
      this.Dispose();
      this.appupdater.UpdateFile(this.htUpdateFile, this.tempUpdatePath);
      string prjName = System.Configuration.ConfigurationManager.AppSettings["PrjName"];
      if (File.Exists(prjName))
        Process.Start(prjName);
      Application.Exit();
    }

    /// <summary>
    /// Swaps the file-list page for the finish page at the same bounds and puts Finish where Cancel
    /// was.
    /// </summary>
    private void InvalidateControl()
    {
      this.panel2.Location = this.panel1.Location;
      this.panel2.Size = this.panel1.Size;
      this.panel1.Visible = false;
      this.panel2.Visible = true;
      this.btnNext.Visible = false;
      this.btnCancel.Visible = false;
      this.btnFinish.Location = this.btnCancel.Location;
      this.btnFinish.Visible = true;
    }

    private void button1_Click(object sender, EventArgs e)
    {
      if (!IsConnect.CheckServerState("http://www.update-server.example", 80))
        return;
      MessageBox.Show("Connect", "提示");
    }
  }
}

/*
 * A WinForms window for entering a sheet's IDs and picking image files, one saved scan row per
 * sheet. Saving stores a row in the batch with the next scan number and the current upload round.
 * Upload sends the client report and then each pending row's images. Re-upload starts a new round,
 * resets the batch's rows that did not finish, and uploads again. Every button action goes through
 * Run, which shows a store ArgumentNullException and then refreshes the list of rows not yet
 * uploaded.
 */
using AliOSS;
using DataAccess;
using Model;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Utils.ClientLog;

namespace view
{
    /// <summary>
    /// The main window: the sheet's ids, its images (files picked from disk stand for a scan),
    /// and the batch's rows still to upload.
    /// </summary>
    public class Shell : Form
    {
        /// <summary>
        /// The store and the client report helper. Both are reused by every button action.
        /// </summary>
        private readonly LocalServices localServices = new LocalServices();
        private readonly HardwareInfo hardwareInfo = new HardwareInfo();
        // The upload round: a new time-stamped value per run of the window and per re-upload.
        private string uploadRound = NewRound();
        private TextBox txtTeacher;
        private TextBox txtSchool;
        private TextBox txtClass;
        private TextBox txtExam;
        private TextBox txtPaper;
        private TextBox txtAnswer;
        private TextBox txtBatch;
        private ListBox lstImages;
        private Button btnAdd;
        private Button btnSave;
        private Button btnUpload;
        private Button btnReUpload;
        private ListView lvPending;
        private Label lbState;

        public Shell()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds seven labelled text boxes 30 pixels apart, named "txt0" to "txt6", whose order
        /// matches the fields below. It also adds the image list, the pending list with scan-number
        /// and image-count columns, four buttons wired to their handlers, and a status label.
        /// </summary>
        private void InitializeComponent()
        {
            string[] names = { "教师", "学校", "班级", "考试", "试卷", "答题卡", "批次" };
            TextBox[] fields = new TextBox[names.Length];
            for (int index = 0; index < names.Length; ++index)
            {
                this.Controls.Add(new Label { Text = names[index], Location = new Point(12, 15 + index * 30), Size = new Size(60, 20) });
                fields[index] = new TextBox { Name = "txt" + index, Location = new Point(75, 12 + index * 30), Size = new Size(180, 21) };
                this.Controls.Add(fields[index]);
            }
            this.txtTeacher = fields[0];
            this.txtSchool = fields[1];
            this.txtClass = fields[2];
            this.txtExam = fields[3];
            this.txtPaper = fields[4];
            this.txtAnswer = fields[5];
            this.txtBatch = fields[6];
            this.lstImages = new ListBox { Name = "lstImages", Location = new Point(270, 12), Size = new Size(330, 170) };
            this.lvPending = new ListView { Name = "lvPending", Location = new Point(270, 222), Size = new Size(330, 140), View = View.Details };
            this.lvPending.Columns.Add("扫描序号", 120);
            this.lvPending.Columns.Add("图像数", 120);
            this.btnAdd = new Button { Name = "btnAdd", Text = "添加图像…", Location = new Point(270, 188), Size = new Size(100, 26) };
            this.btnSave = new Button { Name = "btnSave", Text = "保存", Location = new Point(12, 230), Size = new Size(75, 26) };
            this.btnUpload = new Button { Name = "btnUpload", Text = "上传", Location = new Point(95, 230), Size = new Size(75, 26) };
            this.btnReUpload = new Button { Name = "btnReUpload", Text = "重新上传", Location = new Point(178, 230), Size = new Size(77, 26) };
            this.lbState = new Label { Name = "lbState", Location = new Point(12, 370), Size = new Size(588, 40) };
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.btnUpload.Click += new EventHandler(this.btnUpload_Click);
            this.btnReUpload.Click += new EventHandler(this.btnReUpload_Click);
            this.Controls.AddRange(new Control[] { this.lstImages, this.lvPending, this.btnAdd, this.btnSave, this.btnUpload, this.btnReUpload, this.lbState });
            this.ClientSize = new Size(612, 420);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Shell";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "答题卡扫描";
            this.Load += new EventHandler(this.Shell_Load);
        }

        private void Shell_Load(object sender, EventArgs e)
        {
            // The store tables must exist before RefreshPending queries them.
            if (CheckUpgradeInfo.checkIsUpgrade())
                CheckUpgradeInfo.upgradeDataBase();
            this.RefreshPending();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true, Filter = "图像|*.jpg;*.jpeg;*.png;*.bmp;*.tif;*.tiff|所有文件|*.*" })
            {
                // The chosen paths are added to what is already listed, and duplicates are kept.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    this.lstImages.Items.AddRange(dialog.FileNames);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            this.Run(() =>
            {
                // The scan number is one past the batch's highest saved number. A new batch starts
                // at 1, because GetScanNumByBatch returns 0 when the batch has no rows.
                ScanImageData sheet = new ScanImageData
                {
                    ClassId = this.txtClass.Text,
                    TeacherId = this.txtTeacher.Text,
                    ImageName = this.lstImages.Items.Cast<string>().ToList(),
                    Batch = this.txtBatch.Text,
                    ScanNum = this.localServices.GetScanNumByBatch(this.txtBatch.Text) + 1,
                    Answerid = this.txtAnswer.Text,
                    Examid = this.txtExam.Text,
                    Mode = this.uploadRound
                };
                // The paper and school IDs are passed next to the sheet, not inside it.
                this.localServices.SaveScanImageData(this.txtPaper.Text, this.txtSchool.Text, sheet);
                // If the save throws, this line is skipped and the picked images stay listed.
                this.lstImages.Items.Clear();
            });
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            this.Run(this.Upload);
        }

        private void btnReUpload_Click(object sender, EventArgs e)
        {
            this.Run(() =>
            {
                // The new round is made before the reset so that the reset rows carry it and the
                // final count reports this round.
                this.uploadRound = NewRound();
                // The result is not checked; Upload runs either way.
                this.localServices.reUploadupdate(this.txtBatch.Text, this.uploadRound);
                this.Upload();
            });
        }

        private static string NewRound()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        /// <summary>
        /// Sends the client information, then each pending row's images; a row is marked uploaded
        /// when all of its images went up.
        /// </summary>
        private void Upload()
        {
            string batch = this.txtBatch.Text;
            string error = string.Empty;
            // The client report is sent on every upload, before any image.
            this.hardwareInfo.upgradeInfo(this.txtTeacher.Text);
            AliYunOSS oss = new AliYunOSS();
            foreach (ScanImageData row in this.localServices.GetScanImageData(batch))
            {
                // Once marked, a row whose images fail stays out of GetScanImageData until a
                // re-upload resets it.
                this.localServices.UpDateuploadstate(row.Id);
                // All stops at the first image that fails, so later images of that row are not
                // sent.
                if (row.ImageName.All(image => oss.putAnswerSheetToOSS(image, row.TeacherId, row.Examid)))
                {
                    this.localServices.SetScanImageIsUpload(row.Id, 1);
                }
                else
                {
                    // Only the last failing row's message is shown.
                    error = oss.ErrMsg;
                    Log.Error(new Exception(oss.ErrMsg));
                }
            }
            // The count covers every row of the batch uploaded in the current round, including
            // rows from earlier clicks in the same round.
            this.lbState.Text = "本轮已上传 " + this.localServices.GetUploadImagData(batch, this.uploadRound) + " 份。" + error;
        }

        /// <summary>
        /// Runs an action; the store's ArgumentNullException (an empty batch) is shown, and the
        /// batch's rows not yet uploaded are listed again.
        /// </summary>
        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (ArgumentNullException ex)
            {
                // Only ArgumentNullException is caught. Any other exception escapes, and the
                // refresh below does not run.
                MessageBox.Show(ex.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            this.RefreshPending();
        }

        private void RefreshPending()
        {
            this.lvPending.Items.Clear();
            // Lists rows not yet uploaded, including ones marked in progress whose upload failed.
            foreach (ScanImageData row in this.localServices.GetScanImageInfo(this.txtBatch.Text))
                this.lvPending.Items.Add(new ListViewItem(new[] { row.ScanNum.ToString(), row.ImageName.Count.ToString() }));
        }
    }
}

using System;
using System.Windows.Forms;

namespace BRISATIX.ECAD.DAL
{
    public class DProgressBar : System.Windows.Forms.Form
    {
        // An instance of the class
        private static DProgressBar _progressbar_Instance;
        // A constructor of the class.
        public DProgressBar()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returns an instance of the progressBar.
        /// </summary>
        public static DProgressBar GetInstance()
        {
            //Check to see if the instance hasn't already been instantiated.
            if (_progressbar_Instance == null)
            {
                // if not, then instantiate a new object of the class.
                _progressbar_Instance = new DProgressBar();
            }
            // Return the instance of the object
            return _progressbar_Instance;
        }
        /// <summary>
        /// Destroys the instance.  To be called when the class is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _progressbar_Instance = null;
        }

        private void InitializeComponent()
        {
            this._progressBarCtrl = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // _progressBarCtrl
            // 
            this._progressBarCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._progressBarCtrl.Location = new System.Drawing.Point(0, 0);
            this._progressBarCtrl.Name = "_progressBarCtrl";
            this._progressBarCtrl.Size = new System.Drawing.Size(594, 34);
            this._progressBarCtrl.TabIndex = 0;
            // 
            // ProgressBar
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(594, 34);
            this.ControlBox = false;
            this.Controls.Add(this._progressBarCtrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBar";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Progress...";
            this.TopMost = true;
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Shows the given text as the window caption
        /// </summary>
        /// <param name="newInfo">Text to show</param>
        public void ShowProgressText(string newInfo)
        {
            this.Text = newInfo;
        }
        /// <summary>
        /// Shows the current progress in % as a blue bar on the control
        /// </summary>
        /// <param name="iProgVal">Integer between 0 and 100</param>
        public void UpdateProgress(int iProgVal)
        {
            _progressBarCtrl.Value = iProgVal;
        }
        private System.Windows.Forms.ProgressBar _progressBarCtrl;

    }
}

using System.Linq;
using System.Windows.Forms;
using ObraZo.Units;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    /// <summary>
    /// A dialog for generating tide boundaries.
    /// </summary>
    public class TideGenerationDialog : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TideGenerationControl tideGenerationControl1;

        /// <summary>
        /// Initializes a new instance of the <see cref="TideGenerationDialog"/> class.
        /// </summary>
        public TideGenerationDialog()
        {
            InitializeComponent();
            CancelButton = tideGenerationControl1.CancelButton;
        }

        /// <summary>
        /// Gets the times.
        /// </summary>
        /// <value>The times.</value>
        public double[] Times
        {
            get { return tideGenerationControl1.Times.ToArray(); }
        }

        /// <summary>
        /// Gets the levels.
        /// </summary>
        /// <value>The levels.</value>
        public double[] Levels
        {
            get { return tideGenerationControl1.Levels.ToArray(); }
        }

        /// <summary>
        /// Gets the generation control.
        /// </summary>
        /// <value>The generation control.</value>
        public TideGenerationControl GenerationControl
        {
            get { return tideGenerationControl1; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var xBeachGravelElapsedSecondsFormatProvider1 = new XBeachGravelElapsedSecondsFormatProvider();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(TideGenerationDialog));
            this.tideGenerationControl1 = new DalreNix.Plugins.XBeach.Common.Gui.Forms.TideGenerationControl();
            this.SuspendLayout();
            // 
            // xBeachGravelElapsedSecondsFormatProvider1
            // 
            xBeachGravelElapsedSecondsFormatProvider1.CustomDateTimeFormatInfo = ((System.Globalization.DateTimeFormatInfo)(resources.GetObject("xBeachGravelElapsedSecondsFormatProvider1.CustomDateTimeFormatInfo")));
            xBeachGravelElapsedSecondsFormatProvider1.ShowRangeLabel = true;
            xBeachGravelElapsedSecondsFormatProvider1.ShowUnits = true;
            // 
            // tideGenerationControl1
            // 
            this.tideGenerationControl1.CustomDateTimeFormatProvider = xBeachGravelElapsedSecondsFormatProvider1;
            this.tideGenerationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tideGenerationControl1.Location = new System.Drawing.Point(0, 0);
            this.tideGenerationControl1.MaximumSize = new System.Drawing.Size(590, 250);
            this.tideGenerationControl1.MinimumSize = new System.Drawing.Size(590, 250);
            this.tideGenerationControl1.Name = "tideGenerationControl1";
            this.tideGenerationControl1.Size = new System.Drawing.Size(590, 250);
            this.tideGenerationControl1.TabIndex = 0;
            // 
            // TideGenerationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(592, 247);
            this.Controls.Add(this.tideGenerationControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(608, 285);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(608, 285);
            this.Name = "TideGenerationDialog";
            this.Text = "Generate tide...";
            this.ResumeLayout(false);

        }
        #endregion
    }
}

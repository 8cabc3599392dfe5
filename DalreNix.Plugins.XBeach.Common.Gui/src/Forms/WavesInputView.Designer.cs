namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
	partial class WavesInputView
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnRegisterEvents();
			}
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.chartView1 = new ObraZo.Controls.Swf.Charting.ChartView();
			this.tableView1 = new ObraZo.Controls.Swf.Table.TableView();
			this.checkBoxDirection = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tableView1)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.chartView1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.tableView1);
			this.splitContainer1.Panel2.Controls.Add(this.checkBoxDirection);
			this.splitContainer1.Size = new System.Drawing.Size(827, 502);
			this.splitContainer1.SplitterDistance = 336;
			this.splitContainer1.TabIndex = 0;
			// 
			// chartView1
			// 
			this.chartView1.AllowPanning = true;
			this.chartView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chartView1.Image = null;
			this.chartView1.Location = new System.Drawing.Point(0, 0);
			this.chartView1.Name = "chartView1";
			this.chartView1.SelectedPointIndex = -1;
			this.chartView1.Size = new System.Drawing.Size(827, 336);
			this.chartView1.TabIndex = 0;
			this.chartView1.Title = "";
			this.chartView1.WheelZoom = true;
			// 
			// tableView1
			// 
			this.tableView1.AllowAddNewRow = true;
			this.tableView1.AllowColumnFiltering = false;
			this.tableView1.AllowColumnPinning = true;
			this.tableView1.AllowColumnSorting = true;
			this.tableView1.AllowDeleteRow = true;
			this.tableView1.AutoGenerateColumns = true;
			this.tableView1.ColumnAutoWidth = false;
			this.tableView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableView1.EditButtons = true;
			this.tableView1.HeaderHeigth = -1;
			this.tableView1.IncludeHeadersOnCopy = false;
			this.tableView1.InvalidCellBackgroundColor = System.Drawing.Color.Tomato;
			this.tableView1.IsEndEditOnEnterKey = true;
			this.tableView1.Location = new System.Drawing.Point(0, 17);
			this.tableView1.MultipleCellEdit = true;
			this.tableView1.MultiSelect = true;
			this.tableView1.Name = "tableView1";
			this.tableView1.ReadOnly = false;
			this.tableView1.ReadOnlyCellBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(244)))), ((int)(((byte)(244)))));
			this.tableView1.ReadOnlyCellForeColor = System.Drawing.Color.Black;
			this.tableView1.RowHeight = -1;
			this.tableView1.RowSelect = false;
			this.tableView1.RowValidator = null;
			this.tableView1.ShowImportExportToolbar = false;
			this.tableView1.ShowRowNumbers = false;
			this.tableView1.Size = new System.Drawing.Size(827, 145);
			this.tableView1.TabIndex = 0;
			this.tableView1.UseCenteredHeaderText = false;
			this.tableView1.ViewInfo = null;
			// 
			// checkBoxDirection
			// 
			this.checkBoxDirection.AutoSize = true;
			this.checkBoxDirection.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkBoxDirection.Location = new System.Drawing.Point(0, 0);
			this.checkBoxDirection.Name = "checkBoxDirection";
			this.checkBoxDirection.Size = new System.Drawing.Size(827, 17);
			this.checkBoxDirection.TabIndex = 1;
			this.checkBoxDirection.Text = "Specify oblique waves";
			this.checkBoxDirection.UseVisualStyleBackColor = true;
			this.checkBoxDirection.Visible = false;
			// 
			// WavesInputView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.Name = "WavesInputView";
			this.Size = new System.Drawing.Size(827, 502);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tableView1)).EndInit();
			this.ResumeLayout(false);

		}

		bool ObraZo.Controls.IView.Visible
		{
			get { return Visible; }
		}
		
		private System.Windows.Forms.SplitContainer splitContainer1;
		private ObraZo.Controls.Swf.Table.TableView tableView1;
		private ObraZo.Controls.Swf.Charting.ChartView chartView1;
		private System.Windows.Forms.CheckBox checkBoxDirection;
		#endregion
	}
}

namespace EvsaLia
{
    partial class NetIxmelorLibraryFilesForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetIxmelorLibraryFilesForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.downloadButon = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.arrayLabel = new System.Windows.Forms.Label();
            this.overallProgressBar = new System.Windows.Forms.ProgressBar();
            this.fileProgressBar = new System.Windows.Forms.ProgressBar();
            this.abortButton = new System.Windows.Forms.Button();
            this.libFilesListView = new System.Windows.Forms.ListView();
            this.arrayHeader = new System.Windows.Forms.ColumnHeader();
            this.installHeader = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(275, 4);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // downloadButon
            // 
            this.downloadButon.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.downloadButon.Enabled = false;
            this.downloadButon.Location = new System.Drawing.Point(194, 4);
            this.downloadButon.Name = "downloadButon";
            this.downloadButon.Size = new System.Drawing.Size(75, 23);
            this.downloadButon.TabIndex = 1;
            this.downloadButon.Text = "Download";
            this.downloadButon.UseVisualStyleBackColor = true;
            this.downloadButon.Click += new System.EventHandler(this.downloadButon_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.Location = new System.Drawing.Point(3, 5);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(347, 15);
            this.label1.TabIndex = 2;
            this.label1.Text = "Select the library files to download";
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.buttonPanel, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.libFilesListView, 0, 1);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(353, 409);
            this.tableLayoutPanel.TabIndex = 0;
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.arrayLabel);
            this.buttonPanel.Controls.Add(this.overallProgressBar);
            this.buttonPanel.Controls.Add(this.fileProgressBar);
            this.buttonPanel.Controls.Add(this.abortButton);
            this.buttonPanel.Controls.Add(this.downloadButon);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonPanel.Location = new System.Drawing.Point(0, 354);
            this.buttonPanel.Margin = new System.Windows.Forms.Padding(0);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(353, 55);
            this.buttonPanel.TabIndex = 5;
            // 
            // arrayLabel
            // 
            this.arrayLabel.AutoSize = true;
            this.arrayLabel.Location = new System.Drawing.Point(3, 9);
            this.arrayLabel.Name = "arrayLabel";
            this.arrayLabel.Size = new System.Drawing.Size(0, 13);
            this.arrayLabel.TabIndex = 5;
            this.arrayLabel.Visible = false;
            // 
            // overallProgressBar
            // 
            this.overallProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.overallProgressBar.Location = new System.Drawing.Point(3, 42);
            this.overallProgressBar.Name = "overallProgressBar";
            this.overallProgressBar.Size = new System.Drawing.Size(347, 10);
            this.overallProgressBar.Step = 1;
            this.overallProgressBar.TabIndex = 4;
            this.overallProgressBar.Visible = false;
            // 
            // fileProgressBar
            // 
            this.fileProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fileProgressBar.Location = new System.Drawing.Point(3, 30);
            this.fileProgressBar.Name = "fileProgressBar";
            this.fileProgressBar.Size = new System.Drawing.Size(347, 10);
            this.fileProgressBar.Step = 1;
            this.fileProgressBar.TabIndex = 3;
            this.fileProgressBar.Visible = false;
            // 
            // abortButton
            // 
            this.abortButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.abortButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.abortButton.Location = new System.Drawing.Point(113, 4);
            this.abortButton.Name = "abortButton";
            this.abortButton.Size = new System.Drawing.Size(75, 23);
            this.abortButton.TabIndex = 0;
            this.abortButton.Text = "Abort";
            this.abortButton.UseVisualStyleBackColor = true;
            this.abortButton.Visible = false;
            this.abortButton.Click += new System.EventHandler(this.abortButton_Click);
            // 
            // libFilesListView
            // 
            this.libFilesListView.CheckBoxes = true;
            this.libFilesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.arrayHeader,
            this.installHeader});
            this.libFilesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libFilesListView.FullRowSelect = true;
            this.libFilesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.libFilesListView.Location = new System.Drawing.Point(3, 23);
            this.libFilesListView.Name = "libFilesListView";
            this.libFilesListView.Size = new System.Drawing.Size(347, 328);
            this.libFilesListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.libFilesListView.TabIndex = 1;
            this.libFilesListView.UseCompatibleStateImageBehavior = false;
            this.libFilesListView.View = System.Windows.Forms.View.Details;
            this.libFilesListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.libFilesListView_ItemChecked);
            // 
            // arrayHeader
            // 
            this.arrayHeader.Text = "Array";
            // 
            // installHeader
            // 
            this.installHeader.Text = "Installed";
            // 
            // NetIxmelorLibraryFilesForm
            // 
            this.AcceptButton = this.downloadButon;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(353, 409);
            this.Controls.Add(this.tableLayoutPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetIxmelorLibraryFilesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "NetIxmelor Library Files";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NetIxmelorLibraryFilesForm_FormClosing);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.buttonPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button downloadButon;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.ListView libFilesListView;
        private System.Windows.Forms.ColumnHeader arrayHeader;
        private System.Windows.Forms.Button abortButton;
        private System.Windows.Forms.ProgressBar fileProgressBar;
        private System.Windows.Forms.Panel buttonPanel;
        private System.Windows.Forms.ProgressBar overallProgressBar;
        private System.Windows.Forms.Label arrayLabel;
        private System.Windows.Forms.ColumnHeader installHeader;
    }
}

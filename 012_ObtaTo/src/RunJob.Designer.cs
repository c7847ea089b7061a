namespace ObtaTo
{
    partial class RunJob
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
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunJob));
            this.dgJobs = new System.Windows.Forms.DataGridView();
            this.btnRunJob = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgJobs)).BeginInit();
            this.SuspendLayout();
            // 
            // dgJobs
            // 
            this.dgJobs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgJobs.Location = new System.Drawing.Point(0, 0);
            this.dgJobs.MultiSelect = false;
            this.dgJobs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgJobs.Name = "dgJobs";
            this.dgJobs.Size = new System.Drawing.Size(694, 272);
            this.dgJobs.TabIndex = 0;
            // 
            // btnRunJob
            // 
            this.btnRunJob.Location = new System.Drawing.Point(298, 278);
            this.btnRunJob.Name = "btnRunJob";
            this.btnRunJob.Size = new System.Drawing.Size(106, 23);
            this.btnRunJob.TabIndex = 1;
            this.btnRunJob.Text = "Execute Package";
            this.btnRunJob.UseVisualStyleBackColor = true;
            this.btnRunJob.Click += new System.EventHandler(this.BtnRunJobClick);
            // 
            // RunJob
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.Honeydew;
            this.ClientSize = new System.Drawing.Size(698, 304);
            this.Controls.Add(this.btnRunJob);
            this.Controls.Add(this.dgJobs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "RunJob";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Execute Package";
            this.Load += new System.EventHandler(this.RunJob_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgJobs)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView dgJobs;
        private System.Windows.Forms.Button btnRunJob;
    }
}

/*
 * Shows a borderless, centered, fixed-size message dialog styled from AppSettingsBase colors,
 * which closes and disposes itself when OK is clicked.
 */
using System;
using System.Drawing;
using System.Resources;

namespace RENTADEX.Windows.Forms
{
    public  class MessageBoxForm : System.Windows.Forms.Form
    {
        public string Message
        {
            get
            {
                return this.zz_Message;
            }
            set
            {
                this.zz_Message = value;
            }
        }
        private string zz_Message = string.Empty;

        public MessageBoxForm(string message)
        {
            // Message must be set before InitializeComponent, which copies it into the label once;
            // later changes to Message don't update the label.
            this.Message = message;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.button_OK = new Controls.Button();
            this.label_Message = new System.Windows.Forms.Label();
            
            // 
            // button_OK
            // 
            this.button_OK.FlatStyle=System.Windows.Forms.FlatStyle.Flat;
            this.button_OK.Location = new System.Drawing.Point(109, 179);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(75, 23);
            this.button_OK.TabIndex = 0;
            this.button_OK.Text = "OK";
            this.button_OK.UseVisualStyleBackColor = true;
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);

            // Button Colors (not really a part of the designer file, but hey,
            // might as well provide some standardization
            this.button_OK.BackColor = AppSettingsBase.ButtonBackColor;
            this.button_OK.ForeColor = AppSettingsBase.ButtonForeColor;
            this.button_OK.FlatAppearance.BorderColor = AppSettingsBase.ButtonBorderColor;
            this.button_OK.FlatAppearance.MouseDownBackColor = AppSettingsBase.ButtonMouseDownBackColor;
            this.button_OK.FlatAppearance.MouseOverBackColor = AppSettingsBase.ButtonMouseOverBackColor;

            // 
            // label
            // 
            this.label_Message.Location = new System.Drawing.Point(32, 46);
            this.label_Message.Name = "label_Message";
            this.label_Message.Size = new System.Drawing.Size(229, 107);
            this.label_Message.TabIndex = 1;
            this.label_Message.ForeColor = AppSettingsBase.MenuForeColor;

            // 
            // form
            // 
            this.ClientSize = new System.Drawing.Size(292, 214);
            this.Controls.Add(this.label_Message);
            this.Controls.Add(this.button_OK);
            this.Name = "MessageBoxForm";
            this.label_Message.Text = this.Message;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = AppSettingsBase.MenuBackColor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.CenterToScreen();
            this.ResumeLayout();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            this.Close();
            this.Dispose();
        }

        private Controls.Button button_OK;
        private System.Windows.Forms.Label label_Message;
    }
}

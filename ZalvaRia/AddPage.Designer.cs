namespace ZalvaRia
{
    partial class AddPage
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
            this.pagelist = new System.Windows.Forms.CheckedListBox();
            this.save = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pagelist
            // 
            this.pagelist.CheckOnClick = true;
            this.pagelist.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pagelist.Name = "pagelist";
            this.pagelist.TabIndex = 0;
            // 
            // save
            // 
            this.save.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.save.Name = "save";
            this.save.Size = new System.Drawing.Size(400, 30);
            this.save.TabIndex = 1;
            this.save.Text = "Add the ticked pages";
            this.save.Click += new System.EventHandler(this.save_Click);
            // 
            // AddPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 300);
            this.Controls.Add(this.pagelist);
            this.Controls.Add(this.save);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddPage";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add Facebook Pages";
            this.Shown += new System.EventHandler(this.AddPage_Shown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckedListBox pagelist;
        private System.Windows.Forms.Button save;
    }
}

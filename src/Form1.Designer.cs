namespace CADView {
	partial class Form1 {
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose (bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent () {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.titlePanel = new System.Windows.Forms.Panel();
			this.closeBtn = new System.Windows.Forms.PictureBox();
			this.titleLab = new System.Windows.Forms.Label();
			this.logoPic = new System.Windows.Forms.PictureBox();
			this.pageUpBtn = new System.Windows.Forms.Button();
			this.pageDownBtn = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.pageTxt = new System.Windows.Forms.Label();
			this.cadPanel = new System.Windows.Forms.Panel();
			this.loadGif = new System.Windows.Forms.Label();
			this.titlePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.closeBtn)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.logoPic)).BeginInit();
			this.panel1.SuspendLayout();
			this.cadPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// titlePanel
			// 
			this.titlePanel.BackColor = System.Drawing.Color.White;
			this.titlePanel.BackgroundImage = global::CADView.Properties.Resources.bg;
			this.titlePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.titlePanel.Controls.Add(this.closeBtn);
			this.titlePanel.Controls.Add(this.titleLab);
			this.titlePanel.Controls.Add(this.logoPic);
			this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.titlePanel.Location = new System.Drawing.Point(1, 1);
			this.titlePanel.Name = "titlePanel";
			this.titlePanel.Size = new System.Drawing.Size(698, 30);
			this.titlePanel.TabIndex = 0;
			this.titlePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.titlePanel_MouseDown);
			// 
			// closeBtn
			// 
			this.closeBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.closeBtn.BackColor = System.Drawing.Color.Transparent;
			this.closeBtn.BackgroundImage = global::CADView.Properties.Resources.closebtn2_n;
			this.closeBtn.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.closeBtn.Cursor = System.Windows.Forms.Cursors.Hand;
			this.closeBtn.Location = new System.Drawing.Point(675, 4);
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.Size = new System.Drawing.Size(20, 20);
			this.closeBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.closeBtn.TabIndex = 2;
			this.closeBtn.TabStop = false;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			this.closeBtn.MouseLeave += new System.EventHandler(this.closeBtn_MouseLeave);
			this.closeBtn.MouseHover += new System.EventHandler(this.closeBtn_MouseHover);
			// 
			// titleLab
			// 
			this.titleLab.AutoSize = true;
			this.titleLab.BackColor = System.Drawing.Color.Transparent;
			this.titleLab.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.titleLab.ForeColor = System.Drawing.SystemColors.ControlLightLight;
			this.titleLab.Location = new System.Drawing.Point(36, 6);
			this.titleLab.Name = "titleLab";
			this.titleLab.Size = new System.Drawing.Size(56, 16);
			this.titleLab.TabIndex = 1;
			this.titleLab.Text = "label1";
			// 
			// logoPic
			// 
			this.logoPic.BackColor = System.Drawing.Color.Transparent;
			this.logoPic.BackgroundImage = global::CADView.Properties.Resources.s2logo;
			this.logoPic.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.logoPic.Dock = System.Windows.Forms.DockStyle.Left;
			this.logoPic.Location = new System.Drawing.Point(0, 0);
			this.logoPic.Name = "logoPic";
			this.logoPic.Size = new System.Drawing.Size(30, 30);
			this.logoPic.TabIndex = 0;
			this.logoPic.TabStop = false;
			// 
			// pageUpBtn
			// 
			this.pageUpBtn.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pageUpBtn.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pageUpBtn.Enabled = false;
			this.pageUpBtn.Location = new System.Drawing.Point(20, 226);
			this.pageUpBtn.Name = "pageUpBtn";
			this.pageUpBtn.Size = new System.Drawing.Size(30, 30);
			this.pageUpBtn.TabIndex = 1;
			this.pageUpBtn.Text = "<";
			this.pageUpBtn.UseVisualStyleBackColor = true;
			this.pageUpBtn.Click += new System.EventHandler(this.pageUpBtn_Click);
			// 
			// pageDownBtn
			// 
			this.pageDownBtn.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.pageDownBtn.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pageDownBtn.Enabled = false;
			this.pageDownBtn.Location = new System.Drawing.Point(650, 226);
			this.pageDownBtn.Name = "pageDownBtn";
			this.pageDownBtn.Size = new System.Drawing.Size(30, 30);
			this.pageDownBtn.TabIndex = 2;
			this.pageDownBtn.Text = ">";
			this.pageDownBtn.UseVisualStyleBackColor = true;
			this.pageDownBtn.Click += new System.EventHandler(this.pageDownBtn_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.White;
			this.panel1.Controls.Add(this.pageTxt);
			this.panel1.Controls.Add(this.cadPanel);
			this.panel1.Controls.Add(this.pageDownBtn);
			this.panel1.Controls.Add(this.pageUpBtn);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(1, 31);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(698, 468);
			this.panel1.TabIndex = 1;
			// 
			// pageTxt
			// 
			this.pageTxt.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pageTxt.Font = new System.Drawing.Font("宋体", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.pageTxt.Location = new System.Drawing.Point(0, 438);
			this.pageTxt.Name = "pageTxt";
			this.pageTxt.Size = new System.Drawing.Size(698, 30);
			this.pageTxt.TabIndex = 4;
			this.pageTxt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cadPanel
			// 
			this.cadPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cadPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.cadPanel.Controls.Add(this.loadGif);
			this.cadPanel.Location = new System.Drawing.Point(75, 20);
			this.cadPanel.Name = "cadPanel";
			this.cadPanel.Size = new System.Drawing.Size(550, 400);
			this.cadPanel.TabIndex = 3;
			this.cadPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cadView_mouseDown);
			this.cadPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.cadView_mouseMove);
			this.cadPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.cadView_mouseUp);
			this.cadPanel.Resize += new System.EventHandler(this.cadPanel_Resize);
			// 
			// loadGif
			// 
			this.loadGif.Dock = System.Windows.Forms.DockStyle.Fill;
			this.loadGif.Image = global::CADView.Properties.Resources.load;
			this.loadGif.Location = new System.Drawing.Point(0, 0);
			this.loadGif.Name = "loadGif";
			this.loadGif.Size = new System.Drawing.Size(550, 400);
			this.loadGif.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(700, 500);
			this.ControlBox = false;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.titlePanel);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(500, 300);
			this.Name = "Form1";
			this.Padding = new System.Windows.Forms.Padding(1);
			this.ShowInTaskbar = false;
			this.Text = "CADView";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form_Paint);
			this.titlePanel.ResumeLayout(false);
			this.titlePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.closeBtn)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.logoPic)).EndInit();
			this.panel1.ResumeLayout(false);
			this.cadPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Panel titlePanel;
		private System.Windows.Forms.PictureBox logoPic;
		private System.Windows.Forms.Label titleLab;
		private System.Windows.Forms.PictureBox closeBtn;
		private System.Windows.Forms.Button pageUpBtn;
		private System.Windows.Forms.Button pageDownBtn;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel cadPanel;
		private System.Windows.Forms.Label loadGif;
		private System.Windows.Forms.Label pageTxt;
	}
}

namespace Thimphu
{
    partial class ThimphuForm
    {
        private System.ComponentModel.Container components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThimphuForm));
            this.m_buttonSearch = new System.Windows.Forms.Button();
            this.m_listView = new System.Windows.Forms.ListView();
            this.m_colHeadCheck = new System.Windows.Forms.ColumnHeader();
            this.m_colHeadAnd = new System.Windows.Forms.ColumnHeader();
            this.m_colHeadOr = new System.Windows.Forms.ColumnHeader();
            this.m_colHeadNot = new System.Windows.Forms.ColumnHeader();
            this.m_colHeadCategories = new System.Windows.Forms.ColumnHeader();
            this.m_btnSettingAdd = new System.Windows.Forms.Button();
            this.m_btnSettingEdit = new System.Windows.Forms.Button();
            this.m_btnSettingDelete = new System.Windows.Forms.Button();
            this.menuStripFile = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileNewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileOpenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fileSaveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.appExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpIndexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpAboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thimphuLogo = new System.Windows.Forms.PictureBox();
            this.yahooLogo = new System.Windows.Forms.PictureBox();
            this.menuStripFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.thimphuLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.yahooLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // m_buttonSearch
            // 
            this.m_buttonSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_buttonSearch.Location = new System.Drawing.Point(12, 333);
            this.m_buttonSearch.Name = "m_buttonSearch";
            this.m_buttonSearch.Size = new System.Drawing.Size(112, 23);
            this.m_buttonSearch.TabIndex = 5;
            this.m_buttonSearch.Text = "IEで検索開始...";
            this.m_buttonSearch.UseVisualStyleBackColor = true;
            this.m_buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // m_listView
            // 
            this.m_listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_listView.CheckBoxes = true;
            this.m_listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_colHeadCheck,
            this.m_colHeadAnd,
            this.m_colHeadOr,
            this.m_colHeadNot,
            this.m_colHeadCategories});
            this.m_listView.FullRowSelect = true;
            this.m_listView.HideSelection = false;
            this.m_listView.Location = new System.Drawing.Point(13, 101);
            this.m_listView.Name = "m_listView";
            this.m_listView.Size = new System.Drawing.Size(558, 219);
            this.m_listView.TabIndex = 8;
            this.m_listView.UseCompatibleStateImageBehavior = false;
            this.m_listView.View = System.Windows.Forms.View.Details;
            // 
            // m_colHeadCheck
            // 
            this.m_colHeadCheck.Text = "検索対象";
            // 
            // m_colHeadAnd
            // 
            this.m_colHeadAnd.Text = "全てを含む";
            // 
            // m_colHeadOr
            // 
            this.m_colHeadOr.Text = "いずれかを含む";
            // 
            // m_colHeadNot
            // 
            this.m_colHeadNot.Text = "含まない";
            // 
            // m_colHeadCategories
            // 
            this.m_colHeadCategories.Text = "カテゴリー";
            // 
            // m_btnSettingAdd
            // 
            this.m_btnSettingAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnSettingAdd.Location = new System.Drawing.Point(259, 333);
            this.m_btnSettingAdd.Name = "m_btnSettingAdd";
            this.m_btnSettingAdd.Size = new System.Drawing.Size(100, 23);
            this.m_btnSettingAdd.TabIndex = 9;
            this.m_btnSettingAdd.Text = "検索条件追加...";
            this.m_btnSettingAdd.UseVisualStyleBackColor = true;
            this.m_btnSettingAdd.Click += new System.EventHandler(this.onBtnSettingAdd_Click);
            // 
            // m_btnSettingEdit
            // 
            this.m_btnSettingEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnSettingEdit.Location = new System.Drawing.Point(365, 333);
            this.m_btnSettingEdit.Name = "m_btnSettingEdit";
            this.m_btnSettingEdit.Size = new System.Drawing.Size(100, 23);
            this.m_btnSettingEdit.TabIndex = 9;
            this.m_btnSettingEdit.Text = "検索条件編集...";
            this.m_btnSettingEdit.UseVisualStyleBackColor = true;
            this.m_btnSettingEdit.Click += new System.EventHandler(this.onBtnSettingEdit_Click);
            // 
            // m_btnSettingDelete
            // 
            this.m_btnSettingDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnSettingDelete.Location = new System.Drawing.Point(471, 333);
            this.m_btnSettingDelete.Name = "m_btnSettingDelete";
            this.m_btnSettingDelete.Size = new System.Drawing.Size(100, 23);
            this.m_btnSettingDelete.TabIndex = 9;
            this.m_btnSettingDelete.Text = "検索条件削除";
            this.m_btnSettingDelete.UseVisualStyleBackColor = true;
            this.m_btnSettingDelete.Click += new System.EventHandler(this.onBtnSettingDelete_Click);
            // 
            // menuStripFile
            // 
            this.menuStripFile.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStripFile.Location = new System.Drawing.Point(0, 0);
            this.menuStripFile.Name = "menuStripFile";
            this.menuStripFile.Size = new System.Drawing.Size(583, 24);
            this.menuStripFile.TabIndex = 10;
            this.menuStripFile.Text = "menuStripFile";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileNewToolStripMenuItem,
            this.fileOpenToolStripMenuItem,
            this.fileSaveToolStripMenuItem,
            this.fileSaveAsToolStripMenuItem,
            this.appExitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(66, 20);
            this.fileToolStripMenuItem.Text = "ファイル(&F)";
            // 
            // fileNewToolStripMenuItem
            // 
            this.fileNewToolStripMenuItem.Name = "fileNewToolStripMenuItem";
            this.fileNewToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.fileNewToolStripMenuItem.Text = "新規(&N)";
            this.fileNewToolStripMenuItem.Click += new System.EventHandler(this.fileNewToolStripMenuItem_Click);
            // 
            // fileOpenToolStripMenuItem
            // 
            this.fileOpenToolStripMenuItem.Name = "fileOpenToolStripMenuItem";
            this.fileOpenToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.fileOpenToolStripMenuItem.Text = "開く(&O)";
            this.fileOpenToolStripMenuItem.Click += new System.EventHandler(this.fileOpenToolStripMenuItem_Click);
            // 
            // fileSaveToolStripMenuItem
            // 
            this.fileSaveToolStripMenuItem.Name = "fileSaveToolStripMenuItem";
            this.fileSaveToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.fileSaveToolStripMenuItem.Text = "保存(&S)";
            this.fileSaveToolStripMenuItem.Click += new System.EventHandler(this.fileSaveToolStripMenuItem_Click);
            // 
            // fileSaveAsToolStripMenuItem
            // 
            this.fileSaveAsToolStripMenuItem.Name = "fileSaveAsToolStripMenuItem";
            this.fileSaveAsToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.fileSaveAsToolStripMenuItem.Text = "名前を付けて保存(&A)";
            this.fileSaveAsToolStripMenuItem.Click += new System.EventHandler(this.fileSaveAsToolStripMenuItem_Click);
            // 
            // appExitToolStripMenuItem
            // 
            this.appExitToolStripMenuItem.Name = "appExitToolStripMenuItem";
            this.appExitToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
            this.appExitToolStripMenuItem.Text = "プログラムの終了(&X)";
            this.appExitToolStripMenuItem.Click += new System.EventHandler(this.appExitToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpIndexToolStripMenuItem,
            this.helpAboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(62, 20);
            this.helpToolStripMenuItem.Text = "ヘルプ(&H)";
            // 
            // helpIndexToolStripMenuItem
            // 
            this.helpIndexToolStripMenuItem.Name = "helpIndexToolStripMenuItem";
            this.helpIndexToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.helpIndexToolStripMenuItem.Text = "ヘルプ(&H)...";
            this.helpIndexToolStripMenuItem.Click += new System.EventHandler(this.helpIndexToolStripMenuItem_Click);
            // 
            // helpAboutToolStripMenuItem
            // 
            this.helpAboutToolStripMenuItem.Name = "helpAboutToolStripMenuItem";
            this.helpAboutToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.helpAboutToolStripMenuItem.Text = "バージョン情報(&A)...";
            this.helpAboutToolStripMenuItem.Click += new System.EventHandler(this.helpAboutToolStripMenuItem_Click);
            // 
            // thimphuLogo
            // 
            this.thimphuLogo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.thimphuLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.thimphuLogo.Image = ((System.Drawing.Image)(resources.GetObject("thimphuLogo.Image")));
            this.thimphuLogo.Location = new System.Drawing.Point(13, 24);
            this.thimphuLogo.Margin = new System.Windows.Forms.Padding(0);
            this.thimphuLogo.Name = "thimphuLogo";
            this.thimphuLogo.Size = new System.Drawing.Size(559, 68);
            this.thimphuLogo.TabIndex = 11;
            this.thimphuLogo.TabStop = false;
            this.thimphuLogo.Click += new System.EventHandler(this.onThimphuLogo_Click);
            // 
            // yahooLogo
            // 
            this.yahooLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.yahooLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.yahooLogo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.yahooLogo.ImageLocation = "http://i.yimg.jp/images/yjdn/yjdn_attbtn2_105_17.gif";
            this.yahooLogo.Location = new System.Drawing.Point(139, 337);
            this.yahooLogo.Name = "yahooLogo";
            this.yahooLogo.Size = new System.Drawing.Size(105, 17);
            this.yahooLogo.TabIndex = 12;
            this.yahooLogo.TabStop = false;
            this.yahooLogo.Click += new System.EventHandler(this.onYahooLogo_Click);
            // 
            // ThimphuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(583, 368);
            this.Controls.Add(this.yahooLogo);
            this.Controls.Add(this.thimphuLogo);
            this.Controls.Add(this.m_btnSettingAdd);
            this.Controls.Add(this.m_btnSettingEdit);
            this.Controls.Add(this.m_btnSettingDelete);
            this.Controls.Add(this.m_listView);
            this.Controls.Add(this.m_buttonSearch);
            this.Controls.Add(this.menuStripFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStripFile;
            this.MinimumSize = new System.Drawing.Size(590, 300);
            this.Name = "ThimphuForm";
            this.Text = "Thimphu";
            this.menuStripFile.ResumeLayout(false);
            this.menuStripFile.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.thimphuLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.yahooLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button m_buttonSearch;
        private System.Windows.Forms.ListView m_listView;
        private System.Windows.Forms.ColumnHeader m_colHeadAnd;
        private System.Windows.Forms.ColumnHeader m_colHeadOr;
        private System.Windows.Forms.ColumnHeader m_colHeadNot;
        private System.Windows.Forms.ColumnHeader m_colHeadCategories;
        private System.Windows.Forms.ColumnHeader m_colHeadCheck;
        private System.Windows.Forms.Button m_btnSettingAdd;
        private System.Windows.Forms.Button m_btnSettingEdit;
        private System.Windows.Forms.Button m_btnSettingDelete;
        private System.Windows.Forms.MenuStrip menuStripFile;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileNewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileOpenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileSaveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fileSaveAsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem appExitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpAboutToolStripMenuItem;
        private System.Windows.Forms.PictureBox thimphuLogo;
        private System.Windows.Forms.ToolStripMenuItem helpIndexToolStripMenuItem;
        private System.Windows.Forms.PictureBox yahooLogo;
    }
}

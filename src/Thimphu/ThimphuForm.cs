/*
 * Runs the main window, which edits a list of search settings shown in a checkbox list view
 * through CSearchList and saves that list to a binary file. m_strDocFileName and m_bModified track
 * the current document, and saveModified runs before New, Open and closing so unsaved edits are
 * offered for saving first. The search button writes an HTML page for the checked settings to a
 * temporary file and opens it in a new browser window. The registry object restores window
 * position, column widths and the last file on load, and stores them again when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Thimphu
{
    public partial class ThimphuForm : Form
    {
        protected CMyRegistry m_pRegistry;
        protected CSearchList m_pSearchList;
        protected WebBrowser m_pWebBrowser;
        /// <summary>
        /// Empty means the document has no file yet; the title then shows the placeholder and Save
        /// asks for a name.
        /// </summary>
        protected String m_strDocFileName;
        /// <summary>
        /// Set by add, edit and delete; cleared by New, a successful save and Open.
        /// </summary>
        protected bool m_bModified;
        /// <summary>
        /// Supplies the temporary HTML file names for searches; it is disposed and nulled once
        /// closing goes ahead.
        /// </summary>
        protected CTempFolderKeeper m_pTempFolder;

        public ThimphuForm()
        {
            // Fields start null so that a throw partway through leaves the form in a known state;
            // the catch disposes it and rethrows the original exception.
            m_pRegistry = null;
            m_pSearchList = null;
            m_pWebBrowser = null;
            m_strDocFileName = "";
            m_bModified = false;
            m_pTempFolder = null;
            try
            {
                String strOrganization = "Thimphu";
                m_pRegistry = new CMyRegistry(strOrganization, strOrganization);
                InitializeComponent();
                // Handlers are attached after InitializeComponent because m_listView exists only
                // from then on.
                this.Closing += new CancelEventHandler(onForm_Closing);
                this.Load += new EventHandler(onForm_Load);
                this.m_listView.SelectedIndexChanged += new EventHandler(onSelectedIndexChanged);
                this.m_listView.ItemChecked += new ItemCheckedEventHandler(onItemChecked);
                m_pWebBrowser = new WebBrowser();
                m_pSearchList = new CSearchList(m_listView);
                m_pTempFolder = new CTempFolderKeeper("Thimphu");
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        private void onForm_Load(object sender, EventArgs args)
        {
            Size size = new Size(800, 600);
            m_pRegistry.LoadFormPosition("MainWindow", this, size);
            m_pRegistry.LoadListViewColumnWidth("MainWindow", m_listView);
            // Key "1" under RecentFileList holds the last document, and the default is the empty
            // name, so a first run opens nothing. Because nothing is modified yet, doOpenFile
            // skips its save prompt and, given a non-empty name, also skips the file dialog.
            String strFileName = m_pRegistry.GetProfileString("RecentFileList", "1", m_strDocFileName);
            m_strDocFileName = strFileName;
            if (0 < strFileName.Length)
                doOpenFile(m_strDocFileName);
            updateControlState();
            onChangeDocFileName();
        }

        private void onForm_Closing(object sender, CancelEventArgs args)
        {
            // saveModified returns false on Cancel or on a save that was cancelled or failed, and
            // the close is then cancelled; otherwise layout and the current file name are stored,
            // an empty name included.
            if (!saveModified())
            {
                args.Cancel = true;
            }
            else
            {
                m_pRegistry.SaveFormPosition("MainWindow", this);
                m_pRegistry.SaveListViewColumnWidth("MainWindow", m_listView);
                m_pRegistry.WriteProfileString("RecentFileList", "1", m_strDocFileName);

                if (null != m_pTempFolder) m_pTempFolder.Dispose();
                m_pTempFolder = null;
            }
        }

        private void buttonSearch_Click(object sender, EventArgs args)
        {
            List<CSearchSetting> listCheckedSearch = new List<CSearchSetting>();
            m_pSearchList.GetCheckedSearchLists(listCheckedSearch);
            if (0 == listCheckedSearch.Count)
                return;
            // Each search writes a fresh temporary .html page built from the checked settings and
            // opens it with Navigate's second argument true, which asks for a new browser window.
            String strFileName = m_pTempFolder.CreateTempFileName(".html");
            using (FileStream writer = new FileStream(strFileName, FileMode.Create))
            {
                CHtmlBuilder.BuildSearchPortal(writer, listCheckedSearch);
                writer.Close();
            }
            m_pWebBrowser.Navigate(strFileName, true);
        }

        private void onBtnSettingAdd_Click(object sender, EventArgs args)
        {
            // A null setting opens the dialog empty; only OK appends the result and marks the
            // document modified.
            using (SearchSettingForm dlg = new SearchSettingForm(m_pRegistry, null))
            {
                dlg.ShowDialog(this);
                if (System.Windows.Forms.DialogResult.OK == dlg.DialogResult)
                {
                    m_pSearchList.AddSearchSetting(dlg.GetResult());
                    m_bModified = true;
                }
            }
        }

        private void onBtnSettingEdit_Click(object sender, EventArgs args)
        {
            // A negative index stops here with a message; otherwise the dialog starts from the
            // setting at that index and OK writes the result back to the same index.
            int oldSel = m_pSearchList.GetSelectedOneIndex();
            if (0 > oldSel)
            {
                System.Windows.Forms.MessageBox.Show("変更したい設定をひとつ選択してください。");
                return;
            }
            using (SearchSettingForm dlg = new SearchSettingForm(m_pRegistry, m_pSearchList.GetSearchSetting(oldSel)))
            {
                dlg.ShowDialog(this);
                if (System.Windows.Forms.DialogResult.OK == dlg.DialogResult)
                {
                    m_pSearchList.SetSearchSetting(oldSel, dlg.GetResult());
                    m_bModified = true;
                }
            }
        }

        private void onBtnSettingDelete_Click(object sender, EventArgs args)
        {
            // Asks for a Yes/No confirmation, captioned with the window title, before removing the
            // selection.
            if (0 > m_pSearchList.GetSelectedOneIndex())
            {
                System.Windows.Forms.MessageBox.Show("削除設定を選択してください。");
                return;
            }
            if (System.Windows.Forms.DialogResult.Yes
                == System.Windows.Forms.MessageBox.Show("選択した検索条件を削除します。\nよろしいですか？",
                                                      this.Text,
                                                      System.Windows.Forms.MessageBoxButtons.YesNo,
                                                      System.Windows.Forms.MessageBoxIcon.Question))
            {
                m_pSearchList.DeleteSelectedItems();
                m_bModified = true;
            }
        }

        private void onSelectedIndexChanged(object sender, EventArgs args)
        {
            updateControlState();
        }

        private void onItemChecked(object sender, ItemCheckedEventArgs args)
        {
            // The list handles the check change first, and then the search button follows the new
            // checked count.
            m_pSearchList.OnChangeItemChecked();
            updateControlState();
        }

        private void onThimphuLogo_Click(object sender, EventArgs args)
        {
        }

        private void onYahooLogo_Click(object sender, EventArgs args)
        {
            m_pWebBrowser.Navigate("http://developer.yahoo.co.jp/about", true);
        }

        private void fileNewToolStripMenuItem_Click(object sender, EventArgs args)
        {
            // Clears the list only when saveModified lets it proceed; the empty name makes the
            // title show the placeholder.
            if (saveModified())
            {
                m_pSearchList.ResetSearchList();
                m_strDocFileName = "";
                onChangeDocFileName();
                m_bModified = false;
            }
        }

        private void fileOpenToolStripMenuItem_Click(object sender, EventArgs args)
        {
            doOpenFile("");
        }

        private void fileSaveToolStripMenuItem_Click(object sender, EventArgs args)
        {
            // With no current file name this behaves like Save As and asks for a name.
            doSaveFile(m_strDocFileName);
        }

        private void fileSaveAsToolStripMenuItem_Click(object sender, EventArgs args)
        {
            doSaveFile("");
        }

        private void appExitToolStripMenuItem_Click(object sender, EventArgs args)
        {
            this.Close();
        }

        private void helpAboutToolStripMenuItem_Click(object sender, EventArgs args)
        {
            using (DlgAbout about = new DlgAbout())
            {
                about.ShowDialog(this);
            }
        }

        private void helpIndexToolStripMenuItem_Click(object sender, EventArgs args)
        {
            using (WebBrowser webHelp = new WebBrowser())
            {
                webHelp.Navigate("http://www.tool-help.example/thimphu/index.html", true);
            }
        }

        private bool doSaveFile(String strFileName)
        {
            // An empty name asks for one, and cancelling returns false with nothing changed. The
            // chosen name and title are set before writing, and m_bModified is cleared only after
            // the write succeeds, so a write error shows its message and returns false with the
            // flag still set.
            if (0 == strFileName.Length)
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.AddExtension = true;
                    dlg.DefaultExt = "thp";
                    dlg.FileName = strFileName;
                    dlg.Filter = "Thimphuファイル(*.thp)|*.thp|全てのファイル(*.*)|*.*||";
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return false;
                    strFileName = dlg.FileName;
                }
            }
            m_strDocFileName = strFileName;
            onChangeDocFileName();

            try
            {
                using (BinaryWriter writer = new BinaryWriter(File.Open(m_strDocFileName, FileMode.Create)))
                {
                    m_pSearchList.SaveToTheFile(writer);
                    writer.Close();
                }
            }
            catch (System.Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
                return false;
            }
            m_bModified = false;
            return true;
        }

        private bool doOpenFile(String strFileName)
        {
            // Unsaved changes are offered for saving first, and Cancel there aborts the open. With
            // no name given, the dialog starts at the current document's name.
            if (!saveModified())
                return false;
            if (0 == strFileName.Length)
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.AddExtension = true;
                    dlg.DefaultExt = "thp";
                    dlg.FileName = m_strDocFileName;
                    dlg.Filter = "Thimphuファイル(*.thp)|*.thp|全てのファイル(*.*)|*.*||";
                    if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return false;
                    strFileName = dlg.FileName;
                }
            }
            m_strDocFileName = strFileName;
            onChangeDocFileName();
            // The flag is cleared before reading, so it is also false after a failed load.
            m_bModified = false;

            try
            {
                // FileMode.Open throws when the file is gone, such as a moved recent file. The
                // catch reports it and returns false. A file that fails to load does not stay the
                // document, so a save asks for a name instead of overwriting it.
                using (BinaryReader reader = new BinaryReader(File.Open(m_strDocFileName, FileMode.Open)))
                {
                    // A load that returns false clears the name but still reports true to the
                    // caller.
                    if (!m_pSearchList.LoadFromTheFile(reader))
                        m_strDocFileName = "";
                    reader.Close();
                }
            }
            catch (System.Exception e)
            {
                m_strDocFileName = "";
                System.Windows.Forms.MessageBox.Show(e.Message);
                return false;
            }
            finally
            {
                // Runs on every path so the title matches the name, showing the placeholder
                // whenever the name was cleared.
                onChangeDocFileName();
            }
            return true;
        }

        private void updateControlState()
        {
            // Edit and Delete are enabled whenever any row is selected; Search needs at least one
            // checked row.
            System.Windows.Forms.ListView.SelectedListViewItemCollection listSelected = m_listView.SelectedItems;
            bool bEditEnable = 0 < listSelected.Count;
            m_btnSettingEdit.Enabled = bEditEnable;
            bool bDeleteEnable = 0 < listSelected.Count;
            m_btnSettingDelete.Enabled = bDeleteEnable;
            System.Windows.Forms.ListView.CheckedListViewItemCollection listChecked = m_listView.CheckedItems;
            bool bSearchEnable = 0 < listChecked.Count;
            m_buttonSearch.Enabled = bSearchEnable;
        }

        private bool saveModified()
        {
            // Returns true when the caller may go on: nothing is modified, the user answers No, or
            // the user answers Yes and the save succeeds. Cancel, or Yes followed by a cancelled
            // or failed save, returns false.
            if (!m_bModified)
                return true;
            System.Windows.Forms.DialogResult dr =
                System.Windows.Forms.MessageBox.Show("データが変更されています。\n保存しますか？",
                                                       this.Text,
                                                       System.Windows.Forms.MessageBoxButtons.YesNoCancel,
                                                       System.Windows.Forms.MessageBoxIcon.Question);
            if (dr == System.Windows.Forms.DialogResult.No)
                return true;
            if (dr == System.Windows.Forms.DialogResult.Yes && doSaveFile(m_strDocFileName))
                return true;
            return false;
        }
        private void onChangeDocFileName()
        {
            // For example, a name ending in \data\list.thp sets the title to Thimphu - list.thp; a
            // name without a separator is shown whole, and an empty one as 新規.
            String strText = m_strDocFileName;
            if (0 == strText.Length)
            {
                strText = "新規";
            }
            else
            {
                int n = strText.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (0 <= n)
                    strText = strText.Substring(n + 1);
            }
            this.Text = String.Format("Thimphu - {0}", strText);
        }
    }
}

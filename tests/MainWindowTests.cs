/*
 * Checks the main window's parts one class at a time. The registry wrapper keeps window layout,
 * column widths and recent files. CSearchList mirrors CSearchSetting objects as rows of a
 * checkable list view and writes and reads them as the document file. The temporary folder holds
 * the generated search page. The tests also cover the refusal of foreign or cut files and the
 * about box. Each test builds its own registry and list, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Xunit;

// Jobs 1 to 8: the main window's list, search page, document file and settings, through the
// classes the window joins.
public class MainWindowTests
{
    /// <summary>
    /// Sets only the AND keywords and the categories; AddNewCategory runs in argument order, and
    /// that is the order the categories column lists them in.
    /// </summary>
    static CSearchSetting Setting(string strAnd, params CYahooCategory[] aryCategories)
    {
        CSearchSetting pSetting = new CSearchSetting();
        pSetting.SetKeywordsAnd(strAnd);
        foreach (CYahooCategory pCategory in aryCategories)
            pSetting.AddNewCategory(pCategory);
        return pSetting;
    }

    // The list view on a window of its own, as in the main window: selection and checks need it.
    static ListView NewListView()
    {
        Form form = new Form();
        ListView listView = new ListView();
        listView.CheckBoxes = true;
        listView.View = View.Details;
        form.Controls.Add(listView);
        form.Show();
        return listView;
    }

    static CYahooCategory Camera()
    {
        // Category 21 under the path "オークション > 家電"; these tests attach it to most of their
        // conditions.
        return TestSupport.Category(21, "カメラ", "オークション > 家電");
    }

    [Fact]
    public void WindowLayoutAndRecentFileSurviveARestart()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        using (Form form = new Form())
        using (ListView listView = new ListView())
        {
            form.Size = new Size(300, 200);
            // Nothing is saved yet: the empty default keeps the designed 300×200, while the next
            // call applies the 800×600 default.
            pRegistry.LoadFormPosition("MainWindow", form, new Size(0, 0));
            Assert.Equal(new Size(300, 200), form.Size);
            pRegistry.LoadFormPosition("MainWindow", form, new Size(800, 600));
            Assert.Equal(new Size(800, 600), form.Size);

            // The window is in the Normal state, so SaveFormPosition writes these bounds rather
            // than RestoreBounds.
            form.Bounds = new Rectangle(40, 50, 640, 480);
            listView.Columns.Add("a", 60);
            listView.Columns.Add("b", 60);
            // Only column 1 is widened, so after the restart its width must come from the saved
            // 150, not the 60 it is created with.
            listView.Columns[1].Width = 150;
            pRegistry.SaveFormPosition("MainWindow", form);
            pRegistry.SaveListViewColumnWidth("MainWindow", listView);
            pRegistry.WriteProfileString("RecentFileList", "1", "/tmp/a.thp");
        }

        using (Form form = new Form())
        using (ListView listView = new ListView())
        {
            listView.Columns.Add("a", 60);
            listView.Columns.Add("b", 60);
            // Left and Top are saved this time, so the window gets a manual start position and its
            // location back as well as its size; the 800×600 default is not used.
            pRegistry.LoadFormPosition("MainWindow", form, new Size(800, 600));
            pRegistry.LoadListViewColumnWidth("MainWindow", listView);
            Assert.Equal(new Rectangle(40, 50, 640, 480), form.Bounds);
            Assert.Equal(150, listView.Columns[1].Width);
            Assert.Equal("/tmp/a.thp", pRegistry.GetProfileString("RecentFileList", "1", ""));
            // A value that was never written returns the caller's default, here 7.
            Assert.Equal(7, pRegistry.GetProfileInt("RecentFileList", "missing", 7));
        }
    }

    [Fact]
    public void AddedConditionBecomesACheckableRowOfItsOwn()
    {
        ListView listView = NewListView();
        CSearchList list = new CSearchList(listView);
        CSearchSetting pDialogResult = Setting("nikon", Camera());
        // The list must keep its own copy: the later change to pDialogResult must not reach the
        // row, which still shows "nikon".
        list.AddSearchSetting(pDialogResult);
        pDialogResult.SetKeywordsAnd("changed later");

        // Column 1 holds the AND keywords, column 3 the NOT keywords and column 4 the categories
        // in corner brackets; column 0 stays blank.
        Assert.Equal(new[] { "", "nikon", "", "", "「カメラ」" },
                     Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, n => listView.Items[0].SubItems[n].Text));

        listView.Items[0].Checked = true;
        // OnChangeItemChecked carries the row's check into its condition, which IsChecked then
        // reports.
        list.OnChangeItemChecked();
        List<CSearchSetting> aryChecked = new List<CSearchSetting>();
        // GetCheckedSearchLists fills the given list and returns how many conditions it added.
        Assert.Equal(1, list.GetCheckedSearchLists(aryChecked));
        Assert.Equal("nikon", aryChecked[0].GetKeywordsAnd());
        Assert.True(aryChecked[0].IsChecked());
    }

    [Fact]
    public void EditUpdatesTheSelectedRowAndNothingSelectedIsRefused()
    {
        ListView listView = NewListView();
        CSearchList list = new CSearchList(listView);
        list.AddSearchSetting(Setting("a", Camera()));
        list.AddSearchSetting(Setting("b", Camera()));
        // With no row selected, GetSelectedOneIndex gives -1.
        Assert.Equal(-1, list.GetSelectedOneIndex());

        listView.Items[1].Selected = true;
        int nIndex = list.GetSelectedOneIndex();
        Assert.Equal(1, nIndex);
        CSearchSetting pEdited = new CSearchSetting();
        // The edit works on a copy; SetSearchSetting writes it back to both the row and the stored
        // condition.
        list.GetSearchSetting(nIndex).CopyTo(pEdited);
        pEdited.SetKeywordsNot("junk");
        list.SetSearchSetting(nIndex, pEdited);

        Assert.Equal("junk", listView.Items[1].SubItems[3].Text);
        Assert.Equal("junk", list.GetSearchSetting(1).GetKeywordsNot());
        // Row 0 keeps its blank NOT column, so only the given index changes.
        Assert.Equal("", listView.Items[0].SubItems[3].Text);
    }

    [Fact]
    public void DeleteRemovesEverySelectedRow()
    {
        ListView listView = NewListView();
        CSearchList list = new CSearchList(listView);
        foreach (string strKeyword in new[] { "a", "b", "c", "d" })
            list.AddSearchSetting(Setting(strKeyword, Camera()));
        listView.Items[1].Selected = true;
        listView.Items[3].Selected = true;

        // Rows 1 and 3 are not next to each other; both go, and rows "a" and "c" keep their order.
        list.DeleteSelectedItems();

        Assert.Equal(2, listView.Items.Count);
        Assert.Equal("a", listView.Items[0].SubItems[1].Text);
        Assert.Equal("c", listView.Items[1].SubItems[1].Text);

        // Of two equal conditions the selected one goes, so an edit of the one left is saved.
        list.AddSearchSetting(Setting("a", Camera()));
        // Row 2 now equals row 0, the same "a" with the same category.
        listView.SelectedItems.Clear();
        listView.Items[2].Selected = true;
        list.DeleteSelectedItems();
        // The edit goes to index 0, and the save and load below read it back from the written
        // bytes.
        list.SetSearchSetting(0, Setting("z", Camera()));
        MemoryStream stream = new MemoryStream();
        list.SaveToTheFile(new BinaryWriter(stream));
        stream.Position = 0;
        list.LoadFromTheFile(new BinaryReader(stream));
        Assert.Equal("z", list.GetSearchSetting(0).GetKeywordsAnd());
    }

    [Fact]
    public void SearchPageIsWrittenInEucJpIntoTheTempFolderThatExitRemoves()
    {
        // The AND keywords contain "&" and the condition has two categories, so the page must
        // escape it and hold one search link per category.
        CSearchSetting pSetting = Setting("カメラ & 三脚", Camera(), TestSupport.Category(212, "レンズ", "オークション > 家電 > カメラ"));
        pSetting.SetKeywordsNot("ジャンク");
        string strFolder;
        // Disposing the keeper deletes its folder; the check after the using block relies on that.
        using (CTempFolderKeeper keeper = new CTempFolderKeeper("Thimphu"))
        {
            strFolder = keeper.GetFolder();
            // The file name lies inside the keeper's folder, so deleting the folder removes the
            // page too.
            string strFileName = keeper.CreateTempFileName(".html");
            Assert.StartsWith(strFolder, strFileName);
            using (FileStream writer = new FileStream(strFileName, FileMode.Create))
            {
                CHtmlBuilder.BuildSearchPortal(writer, new List<CSearchSetting> { pSetting });
            }

            // The page is read back as EUC-JP; read in another encoding, the Japanese checks below
            // would not match.
            string strPage = File.ReadAllText(strFileName, Encoding.GetEncoding("euc-jp"));
            // rowspan 2 follows from the two categories.
            Assert.Contains("rowspan=\"2\"", strPage);
            Assert.Contains("「<strong>カメラ &amp; 三脚</strong>」全てを含む", strPage);
            Assert.Contains("「<strong>ジャンク</strong>」を含まない", strPage);
            // In the page text, ">" and "&" are escaped, and the last name of each path, the
            // category itself, is bold.
            Assert.Contains("オークション &gt; 家電 &gt; <strong>カメラ</strong>", strPage);
            Assert.Contains("オークション &gt; 家電 &gt; カメラ &gt; <strong>レンズ</strong>", strPage);
            // The keywords go into the links in EUC-JP: カ is A5 AB there.
            Assert.Contains("?p=%a5%ab%a5%e1%a5%e9+%26+", strPage);
            // Each link carries its category's id as other_cat: 21 and 212.
            Assert.Contains("&other_cat=21\"", strPage);
            Assert.Contains("&other_cat=212\"", strPage);
            // Splitting on the link text and subtracting one counts its occurrences: one per
            // category, so 2.
            Assert.Equal(2, strPage.Split(new[] { "この条件で検索" }, StringSplitOptions.None).Length - 1);
        }
        Assert.False(Directory.Exists(strFolder));
    }

    [Fact]
    public void DocumentFileRoundTripsTheList()
    {
        ListView listView = NewListView();
        CSearchList list = new CSearchList(listView);
        list.AddSearchSetting(Setting("a", Camera()));
        CSearchSetting pChecked = Setting("b", Camera(), TestSupport.Category(212, "レンズ", ""));
        // One row is checked and one is not, so the load must restore the check row by row.
        pChecked.SetCheck(true);
        list.AddSearchSetting(pChecked);
        MemoryStream stream = new MemoryStream();
        Assert.True(list.SaveToTheFile(new BinaryWriter(stream)));

        ListView listView2 = NewListView();
        CSearchList list2 = new CSearchList(listView2);
        // The target already has a row; the load must replace the list, not add to it, which gives
        // 2 rows, not 3.
        list2.AddSearchSetting(Setting("old", Camera()));
        stream.Position = 0;
        Assert.True(list2.LoadFromTheFile(new BinaryReader(stream)));

        Assert.Equal(2, listView2.Items.Count);
        // The loaded condition is a different object, so it is compared by content.
        Assert.True(list.GetSearchSetting(1).IsSameSetting(list2.GetSearchSetting(1)));
        Assert.True(listView2.Items[1].Checked);
        Assert.False(listView2.Items[0].Checked);
        Assert.Equal("「カメラ」, 「レンズ」", listView2.Items[1].SubItems[4].Text);
    }

    [Fact]
    public void ForeignOrCutFileIsRefusedWithAnEmptyList()
    {
        ListView listView = NewListView();
        CSearchList list = new CSearchList(listView);
        list.AddSearchSetting(Setting("a", Camera()));
        list.AddSearchSetting(Setting("b", Camera()));
        MemoryStream stream = new MemoryStream();
        list.SaveToTheFile(new BinaryWriter(stream));
        // Dropping the last three bytes cuts the final condition short.
        byte[] aryCut = new byte[stream.Length - 3];
        Array.Copy(stream.ToArray(), aryCut, aryCut.Length);

        // A failed load leaves the list empty rather than holding what was read before the cut.
        Assert.False(list.LoadFromTheFile(new BinaryReader(new MemoryStream(aryCut))));
        Assert.Empty(listView.Items);
        MemoryStream saved = new MemoryStream();
        list.SaveToTheFile(new BinaryWriter(saved));
        // After the failed load, the empty list saves an Int32 of 0 at offset 4.
        Assert.Equal(0, BitConverter.ToInt32(saved.ToArray(), 4));
        // Eight bytes whose first four are not what the list writes are refused as a foreign file.
        Assert.False(list.LoadFromTheFile(new BinaryReader(new MemoryStream(new byte[] { 1, 2, 3, 4, 0, 0, 0, 0 }))));
        Assert.Empty(listView.Items);

        // Reopened at start, the cut file does not stay the document that a save would overwrite.
        string strFile = Path.Combine(TestSupport.NewFolder(), "cut.thp");
        // The cut file becomes recent file 1, which the window opens at start.
        File.WriteAllBytes(strFile, aryCut);
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        pRegistry.WriteProfileString("RecentFileList", "1", strFile);
        using (TestThimphuForm form = new TestThimphuForm(pRegistry))
        {
            form.Show();
            // That load fails, so the title names a new document instead of the cut file.
            Assert.Equal("Thimphu - 新規", form.Text);
            form.Close();
        }
        // Entry 1 is cleared by writing an empty string, not deleted: the default "x" would come
        // back for a missing value.
        Assert.Equal("", pRegistry.GetProfileString("RecentFileList", "1", "x"));
    }

    [Fact]
    public void AboutBoxShowsTheProgramVersionAndClosesWithOk()
    {
        using (Thimphu.DlgAbout about = new Thimphu.DlgAbout())
        {
            string strText = "";
            // The texts of all child controls are joined so the check does not depend on control
            // order.
            foreach (Control control in about.Controls)
                strText += control.Text + "|";
            Assert.Contains("Thimphu バージョン " + typeof(Thimphu.DlgAbout).Assembly.GetName().Version, strText);
            // Enter presses the accept button, and its DialogResult closes the dialog with OK.
            Assert.Equal(DialogResult.OK, ((Button)about.AcceptButton).DialogResult);
        }
    }
}

// The main window with settings of the tests' own.
class TestThimphuForm : Thimphu.ThimphuForm
{
    /// <summary>
    /// The base constructor runs first; the field is replaced afterwards, so only registry use
    /// after construction, such as during Show and Close, goes to the tests' settings.
    /// </summary>
    public TestThimphuForm(CMyRegistry pRegistry)
    {
        m_pRegistry = pRegistry;
    }
}

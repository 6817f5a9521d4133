/*
 * Tests the search-condition dialog and the pieces it builds on, without any fetch. The dialog
 * reads the category file in the folder it is given and writes it on close. CTreeBuilder turns
 * category objects into tree nodes, with a placeholder under unfetched ones, and reads the
 * detail-display setting when the tree is built. CSearchSetting keeps categories once each and
 * counts any keyword text. The keyword combo boxes keep a limited history. Categories come from
 * TestSupport.Category, built from an id, a name, a path and child fragments.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

// Jobs 9 to 12, 16 and 17: the search condition dialog without the service.
public class SearchSettingTests
{
    [Fact]
    public void DialogOpensTheCategoryFileOfTheChosenFolderAndSavesItOnClose()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        string strFolder = TestSupport.NewFolder();
        string strFile = Path.Combine(strFolder, "ThimphuYahooCategory.dat");

        // With no category file yet, the dialog shows an unfetched root with a single placeholder
        // child, and closing it creates the file.
        using (TestSearchSettingForm form = TestSearchSettingForm.Open(pRegistry, strFolder, null))
        {
            Assert.Equal("全てのカテゴリ", form.Tree.Nodes[0].Text);
            Assert.Equal(new[] { "???" }, new[] { form.Tree.Nodes[0].Nodes[0].Text });
            form.Close();
        }
        Assert.True(File.Exists(strFile));

        CYahooCategory pRoot = TestSupport.Category(0, "オークション", "", "<categoryID>2</categoryID><categoryName>家電</categoryName><numOfAuctions>15003</numOfAuctions>");
        // The file is overwritten before the next open, so the dialog must read it rather than
        // start blank.
        Assert.True(CYahooCategory.SaveToTheFile(strFile, pRoot));
        using (TestSearchSettingForm form = TestSearchSettingForm.Open(pRegistry, strFolder, null))
        {
            // The root node shows its own display name and the saved count, not the category name
            // stored in the file.
            Assert.Equal("全てのカテゴリ(12,345)", form.Tree.Nodes[0].Text);
            // A count of 15003 shows as 15,003.
            Assert.Equal("家電(15,003)", form.Tree.Nodes[0].Nodes[0].Text);
            form.Close();
        }
    }

    [Fact]
    public void ChildrenMergedUnderThePlaceholderReplaceIt()
    {
        TreeView tree = new TreeView();
        CTreeBuilder builder = new CTreeBuilder(tree, new CheckBox(), TestSupport.NewRegistry());
        CYahooCategory pRoot = new CYahooCategory(0, null);
        // A null parent makes a root node; a category with no children yet gets the placeholder so
        // it can be expanded.
        TreeNode root = builder.AddTreeNode(null, pRoot);
        Assert.Equal("???", root.Nodes[0].Text);

        // MergeCategory fills the category, UpdateTreeNode rebuilds the node's children, and the
        // placeholder must not stay beside them.
        pRoot.MergeCategory(TestSupport.Category(0, "オークション", "", "<categoryID>2</categoryID><categoryName>家電</categoryName>"));
        builder.UpdateTreeNode(root);
        Assert.Equal(new[] { "家電" }, new[] { root.Nodes[0].Text });
        Assert.Single(root.Nodes);
    }

    [Fact]
    public void EditingAConditionChecksItsCategoriesAndOkTakesIt()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        string strFolder = TestSupport.NewFolder();
        CYahooCategory pRoot = TestSupport.Category(0, "オークション", "", "<categoryID>2</categoryID><categoryName>家電</categoryName>",
                                                    "<categoryID>3</categoryID><categoryName>本</categoryName>");
        CYahooCategory.SaveToTheFile(Path.Combine(strFolder, "ThimphuYahooCategory.dat"), pRoot);
        CSearchSetting pSetting = new CSearchSetting();
        pSetting.SetKeywordsOr("nikon");
        // Child 1 is the second child, so only the second node comes up checked and selected.
        pSetting.AddNewCategory(pRoot.ChildCategory(1));

        using (TestSearchSettingForm form = TestSearchSettingForm.Open(pRegistry, strFolder, pSetting))
        {
            Assert.False(form.Tree.Nodes[0].Nodes[0].Checked);
            Assert.True(form.Tree.Nodes[0].Nodes[1].Checked);
            Assert.Same(form.Tree.Nodes[0].Nodes[1], form.Tree.SelectedNode);
            // Find searches nested controls by name; the OR combo box must show the condition's
            // keywords.
            Assert.Equal("nikon", form.Controls.Find("m_comboBoxKeywordsOr", true)[0].Text);

            // OK must give a condition equal to the one edited but not the same object.
            form.PressOk();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.True(pSetting.IsSameSetting(form.GetResult()));
            Assert.NotSame(pSetting, form.GetResult());
        }
    }

    [Fact]
    public void PickedCategoriesAreKeptOnceAndListedInOrder()
    {
        CSearchSetting pSetting = new CSearchSetting();
        CYahooCategory pRoot = TestSupport.Category(0, "オークション", "", "<categoryID>2</categoryID><categoryName>家電</categoryName>",
                                                    "<categoryID>3</categoryID><categoryName>本</categoryName>");
        pSetting.AddNewCategory(pRoot.ChildCategory(1));
        pSetting.AddNewCategory(pRoot.ChildCategory(0));
        // Adding child 1, then child 0, then child 1 again keeps each once, in the order first
        // added.
        pSetting.AddNewCategory(pRoot.ChildCategory(1));
        Assert.Equal("「本」, 「家電」", pSetting.GetDispCategories());

        // Removal is by category and leaves the other in place; removing the last one empties the
        // list.
        pSetting.RemoveCategory(pRoot.ChildCategory(1));
        Assert.Equal("「家電」", pSetting.GetDispCategories());
        Assert.False(pSetting.IsCategoriesEmpty());
        pSetting.RemoveCategory(pRoot.ChildCategory(0));
        Assert.True(pSetting.IsCategoriesEmpty());
    }

    [Fact]
    public void OkNeedsAnyOfTheThreeKeywords()
    {
        CSearchSetting pSetting = new CSearchSetting();
        Assert.True(pSetting.IsKeywordsEmpty());
        // A single space already counts as a keyword, so the text is not trimmed.
        pSetting.SetKeywordsNot(" ");
        Assert.False(pSetting.IsKeywordsEmpty());
    }

    [Fact]
    public void KeywordHistoryIsNewestFirstWithoutRepeatsAndAtMostTheLimit()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        ComboBox combo = new ComboBox();
        CHistoryComboBox history = new CHistoryComboBox(combo, pRegistry, "KeywordsAnd", 3, false);
        history.LoadHistory(false);
        Assert.Empty(combo.Items);

        // Each save puts the typed text first and drops its older copy: a; b,a; a,b; c,a,b; then
        // d,c,a, where b falls off at the limit of 3.
        foreach (string strText in new[] { "a", "b", "a", "c", "d" })
        {
            combo.Text = strText;
            history.SaveHistory(true);
            history.LoadHistory(false);
        }
        combo.Text = "";
        // An empty text adds nothing, so this save rewrites the same three entries.
        history.SaveHistory(true);

        ComboBox combo2 = new ComboBox();
        combo2.Text = "typed";
        // LoadHistory(false) fills the list but leaves the typed text as it is.
        new CHistoryComboBox(combo2, pRegistry, "KeywordsAnd", 3, false).LoadHistory(false);
        Assert.Equal(new object[] { "d", "c", "a" }, new object[] { combo2.Items[0], combo2.Items[1], combo2.Items[2] });
        Assert.Equal(3, combo2.Items.Count);
        Assert.Equal("typed", combo2.Text);
    }

    [Fact]
    public void DetailDisplayIsReadFromTheSettingsWhenTheTreeIsBuilt()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        CYahooCategory pRoot = TestSupport.Category(0, "オークション", "", "<categoryID>2</categoryID><categoryName>家電</categoryName>");
        TreeView tree = new TreeView();
        CheckBox check = new CheckBox();
        // With no Detail value saved, nodes show names with counts, and the check box stays off.
        new CTreeBuilder(tree, check, pRegistry).AddTreeNode(null, pRoot);
        Assert.Equal("全てのカテゴリ(12,345)", tree.Nodes[0].Text);
        Assert.False(check.Checked);

        // The setting is read when a builder builds the tree, so the tree and check box are built
        // again to see it.
        pRegistry.WriteProfileInt("CategoryTree", "Detail", 1);
        tree.Nodes.Clear();
        check = new CheckBox();
        new CTreeBuilder(tree, check, pRegistry).AddTreeNode(null, pRoot);
        Assert.True(check.Checked);
        // In detail mode the text starts with the id in brackets, and more text follows the count.
        Assert.StartsWith("[0] 全てのカテゴリ(12,345) ", tree.Nodes[0].Text);
        Assert.StartsWith("[2] 家電 ", tree.Nodes[0].Nodes[0].Text);
        // In detail mode the child node is drawn in gray.
        Assert.Equal(System.Drawing.Color.Gray, tree.Nodes[0].Nodes[0].ForeColor);
    }
}

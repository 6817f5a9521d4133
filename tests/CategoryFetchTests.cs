/*
 * Drives the search-condition dialog's category tree, with StubFixture shared by the tests of this
 * class. Expanding a node only starts a fetch, so each test pumps messages until the node's
 * category stops reporting work in progress, then checks the node's text, colour, state and
 * children. The helpers find a direct child by category id and open a dialog whose root is already
 * fetched. The tests cover the tree saved to the category file on close, a category the service
 * rejects, stopping a fetch, a bulk fetch of one subtree and a reset.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

// Jobs 9, 13, 14 and 15: fetching the category tree from the stand-in of the service.
public class CategoryFetchTests : IClassFixture<StubFixture>
{
    /// <summary>
    /// The category object lives in the node's Tag; a null Tag gives null here, and any other type
    /// throws on the cast.
    /// </summary>
    static CYahooCategory CategoryOf(TreeNode node) { return (CYahooCategory)node.Tag; }

    /// <summary>
    /// Looks only at direct children and skips nodes with no Tag; it returns null when no child has
    /// the id, so a failed lookup shows up as a NullReferenceException in the caller.
    /// </summary>
    static TreeNode Child(TreeNode node, int nCategoryId)
    {
        foreach (TreeNode child in node.Nodes)
            if (child.Tag != null && CategoryOf(child).CategoryId() == nCategoryId)
                return child;
        return null;
    }

    /// <summary>
    /// Opens the dialog with no condition to edit, expands the root and waits for its fetch to end;
    /// the caller owns and disposes the returned form.
    /// </summary>
    static TestSearchSettingForm FetchedRoot(CMyRegistry pRegistry, string strFolder)
    {
        TestSearchSettingForm form = TestSearchSettingForm.Open(pRegistry, strFolder, null);
        TreeNode root = form.Tree.Nodes[0];
        root.Expand();
        TestSupport.PumpUntil(() => !CategoryOf(root).IsDoing());
        return form;
    }

    [Fact]
    public void ExpandingFetchesTheChildrenWithCountsAndTheTreeIsSavedOnClose()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        string strFolder = TestSupport.NewFolder();
        using (TestSearchSettingForm form = FetchedRoot(pRegistry, strFolder))
        {
            TreeNode root = form.Tree.Nodes[0];
            Assert.True(CategoryOf(root).IsComplete());
            // Counts follow the name with thousands separators: 69104 shows as 69,104.
            Assert.Equal("全てのカテゴリ(69,104)", root.Text);
            Assert.Equal(6, root.Nodes.Count);
            Assert.Equal("家電、AV、カメラ(15,003)", Child(root, 2).Text);
            // Category 6 shows its bare name with no count in parentheses.
            Assert.Equal("音楽", Child(root, 6).Text);

            TreeNode node2 = Child(root, 2);
            node2.Expand();
            TestSupport.PumpUntil(() => !CategoryOf(node2).IsDoing());
            Assert.Equal(3, node2.Nodes.Count);
            // The parent path joins the ancestors' names with " > " and starts from the category
            // name stored for the root, not the root node's display text.
            Assert.Equal("オークション > 家電、AV、カメラ", CategoryOf(Child(node2, 21)).ParentCategoryPath());
            form.Close();
        }

        // A second dialog over the same registry and folder rebuilds the tree from the file
        // written on close: node 2 is complete without a fetch, while its child 21 still waits for
        // its own.
        using (TestSearchSettingForm form = TestSearchSettingForm.Open(pRegistry, strFolder, null))
        {
            TreeNode node2 = Child(form.Tree.Nodes[0], 2);
            Assert.True(CategoryOf(node2).IsComplete());
            Assert.Equal("カメラ、光学機器(8,216)", Child(node2, 21).Text);
            Assert.True(CategoryOf(Child(node2, 21)).IsNotYet());
            form.Close();
        }
    }

    [Fact]
    public void CategoryTheServiceDoesNotKnowShowsFetchFailed()
    {
        CMyRegistry pRegistry = TestSupport.NewRegistry();
        string strFolder = TestSupport.NewFolder();
        // The saved root holds only child 999, which the service is expected not to know, so
        // expanding it ends in a data error shown in red.
        CYahooCategory.SaveToTheFile(Path.Combine(strFolder, "ThimphuYahooCategory.dat"),
            TestSupport.Category(0, "オークション", "", "<categoryID>999</categoryID><categoryName>消えた</categoryName>"));
        using (TestSearchSettingForm form = TestSearchSettingForm.Open(pRegistry, strFolder, null))
        {
            TreeNode node = form.Tree.Nodes[0].Nodes[0];
            node.Expand();
            TestSupport.PumpUntil(() => !CategoryOf(node).IsDoing());
            Assert.True(CategoryOf(node).IsDataError());
            Assert.Equal("消えた (取得失敗)", node.Text);
            Assert.Equal(System.Drawing.Color.Red, node.ForeColor);
        }
    }

    [Fact]
    public void StopMarksTheRunningFetchCancelled()
    {
        using (TestSearchSettingForm form = FetchedRoot(TestSupport.NewRegistry(), TestSupport.NewFolder()))
        {
            // A server that takes the request and never answers keeps the fetch running.
            IWebProxy pStub = WebRequest.DefaultWebProxy;
            // Port 0 lets the system pick a free port; nothing ever answers on it, so a request
            // sent through this proxy stays open.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            // Every default WebRequest now goes to the silent listener; the finally block restores
            // the previous proxy so later tests are unaffected.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port);
            try
            {
                TreeNode node = Child(form.Tree.Nodes[0], 1);
                node.Expand();
                // While the fetch runs, the node's text carries an in-progress mark after its
                // count.
                Assert.Equal("コンピュータ(11,219) (通信中...)", node.Text);
                form.Stop();
                TestSupport.PumpUntil(() => !CategoryOf(node).IsDoing());
                Assert.True(CategoryOf(node).IsCanceled());
                Assert.Equal("コンピュータ(11,219) (通信取消)", node.Text);
                // After the cancel the placeholder child stays in place.
                Assert.Equal("???", node.Nodes[0].Text);

                // A fetch whose category is reset away under it ends and leaves the tree alone.
                Child(form.Tree.Nodes[0], 3).Expand();
                // Node 3's fetch is still open when the root is reset, so its result has no node
                // left to land in; Fetches must still fall to zero once it ends.
                form.Reset(form.Tree.Nodes[0]);
                form.Stop();
                TestSupport.PumpUntil(() => 0 == form.Fetches);
                Assert.Equal(new[] { "???" }, new[] { form.Tree.Nodes[0].Nodes[0].Text });
            }
            finally
            {
                WebRequest.DefaultWebProxy = pStub;
                silent.Stop();
            }
        }
    }

    [Fact]
    public void BulkFetchFillsTheWholeSubtreeAndNothingElse()
    {
        using (TestSearchSettingForm form = FetchedRoot(TestSupport.NewRegistry(), TestSupport.NewFolder()))
        {
            TreeNode root = form.Tree.Nodes[0];
            TreeNode node2 = Child(root, 2);
            // BulkFetch works through every category below node2; BulkFetchRunning stays true
            // until all of them are done.
            form.BulkFetch(node2);
            TestSupport.PumpUntil(() => !form.BulkFetchRunning);

            TreeNode node211 = Child(Child(node2, 21), 211);
            Assert.True(CategoryOf(Child(node211, 2112)).IsComplete());
            Assert.True(CategoryOf(Child(Child(node2, 22), 222)).IsComplete());
            Assert.True(CategoryOf(Child(node2, 23)).IsComplete());
            // Siblings of node2 are left untouched in the NotYet state.
            Assert.True(CategoryOf(Child(root, 1)).IsNotYet());
            Assert.True(CategoryOf(Child(root, 3)).IsNotYet());

            // Asked again, with nothing left to fetch below it, the bulk fetch ends at once.
            form.BulkFetch(node2);
            // With nothing left to fetch, the second bulk fetch has ended before any message is
            // pumped.
            Assert.False(form.BulkFetchRunning);
        }
    }

    [Fact]
    public void ResetForgetsTheChildrenSoTheCategoryIsFetchedAgain()
    {
        using (TestSearchSettingForm form = FetchedRoot(TestSupport.NewRegistry(), TestSupport.NewFolder()))
        {
            TreeNode node = Child(form.Tree.Nodes[0], 5);
            node.Expand();
            TestSupport.PumpUntil(() => !CategoryOf(node).IsDoing());
            Assert.Equal(3, CategoryOf(node).NumChildren());

            // Reset clears the children and state at once, without a fetch, and puts back a single
            // placeholder node.
            form.Reset(node);
            Assert.True(CategoryOf(node).IsNotYet());
            Assert.Equal(0, CategoryOf(node).NumChildren());
            Assert.Equal(new[] { "???" }, new[] { node.Nodes[0].Text });
            Assert.Single(node.Nodes);

            // Collapsing first lets the following Expand open the node again, which starts the new
            // fetch.
            node.Collapse();
            node.Expand();
            TestSupport.PumpUntil(() => !CategoryOf(node).IsDoing());
            Assert.True(CategoryOf(node).IsComplete());
            Assert.Equal(3, node.Nodes.Count);
        }
    }
}

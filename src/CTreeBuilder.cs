/*
 * Builds and refreshes a WinForms TreeView of categories, where each node's Tag holds a
 * CYahooCategory and a node with a null Tag is a placeholder child. AddTreeNode and UpdateTreeNode
 * call each other, so adding a node also builds every child the category already lists. Results of
 * finished fetch threads come back through UpdateTreeNodeByThread, which finds the node by its id
 * path and merges the result. GetNextRelative walks the tree in pre-order to find the next
 * category that is neither complete nor in progress. The detail checkbox is read once from the
 * registry at construction, and user changes to it are only saved for a later instance.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

public class CTreeBuilder
{
    public CTreeBuilder(TreeView treeCategory, CheckBox chkCategoryDetail, CMyRegistry pRegistry)
    {
        m_treeCategory = treeCategory;
        m_chkCategoryDetail = chkCategoryDetail;
        m_pRegistry = pRegistry;
        m_bCategoryDetail = false;
        m_bByMyself = false;

        // Unsorted, so nodes keep the order in which UpdateTreeNode adds them, which is the
        // category's own child order.
        m_treeCategory.Sorted = false;

        m_chkCategoryDetail.CheckedChanged += new
            System.EventHandler(onCheckedChanged);
        // Any nonzero stored value turns detail labels on, and 0 is passed as the default.
        m_bCategoryDetail = (0 != m_pRegistry.GetProfileInt("CategoryTree", "Detail", 0)) ? true : false;
        //			   チェック状態を初期化　万一「遷移」が起こらなかった場合に、
        //			   m_bCategoryDetailの値は初期化されなくなる
        m_bByMyself = true;
        // With m_bByMyself raised, onCheckedChanged skips the message box and registry write for
        // this programmatic change.
        m_chkCategoryDetail.Checked = m_bCategoryDetail;
        m_bByMyself = false;
    }

    /// <summary>
    /// A null parent collection means the node is added at root level. The node starts with empty
    /// text, and UpdateTreeNode then sets its label and color and recursively adds known children.
    /// </summary>
    public TreeNode AddTreeNode(TreeNodeCollection pNodesParent, CYahooCategory pCategory)
    {
        TreeNode pNewNode;


        m_treeCategory.BeginUpdate();

        if (null == pNodesParent)
        {
            pNodesParent = m_treeCategory.Nodes;
        }
        pNewNode = new TreeNode("");
        pNewNode.Tag = pCategory;
        pNodesParent.Add(pNewNode);
        UpdateTreeNode(pNewNode);

        m_treeCategory.EndUpdate();

        return pNewNode;
    }

    public void UpdateTreeNode(TreeNode pTreeNode)
    {
        CYahooCategory pCategory;

        // Placeholder nodes have no category to show and are left as they are.
        if (null == pTreeNode.Tag)
        {
            return;
        }

        pCategory = (CYahooCategory)pTreeNode.Tag;

        pTreeNode.Text = pCategory.ToStringForTreeNode(
            m_bCategoryDetail);

        Color color = pCategory.GetColorForTreeNode();
        pTreeNode.ForeColor = color;

        // 下位カテゴリ情報がなくて、リトライ不能な場合	＜－ カテゴリ情報リストが空だったら
        if (0 == pCategory.NumChildren())
        {
            // A retriable category with no children gets a single "???" placeholder, so it can
            // still be expanded and fetched later. A category that cannot be retried loses all its
            // child nodes.
            if (pCategory.IsRetriable())
            {
                addDummyChild(pTreeNode, "???");
                Debug.Assert(1 == pTreeNode.Nodes.Count);
            }
            else
            {
                pTreeNode.Nodes.Clear();
            }
        }
        else
        {
            // A placeholder shown before the children arrived is dropped first.
            if (0 < pTreeNode.Nodes.Count && null == pTreeNode.Nodes[0].Tag)
            {
                pTreeNode.Nodes.Clear();
            }
            int i = 0;
            CYahooCategory pChildCategory;
            if (0 < pCategory.NumChildren())
            {
                do
                {
                    pChildCategory = pCategory.ChildCategory(i);
                    // The id search covers the whole subtree below this node, not just its direct
                    // children. Nodes that already exist are not relabelled here. Example: a
                    // category with 3 children, 1 of which already has a node, gets 2 new nodes.
                    if (null == findTreeNodeSub(pTreeNode.Nodes,
                                 pChildCategory.CategoryId()))
                    {
                        AddTreeNode(pTreeNode.Nodes, pChildCategory);
                    }

                    i++;
                } while (i < pCategory.NumChildren());
            }
            Debug.Assert(pCategory.NumChildren() == pTreeNode.Nodes.Count);
        }
    }

    /// <summary>
    /// Returns the node only when the thread succeeded and brought a result category that was
    /// merged in. An error, a cancel or a missing result still refreshes the node, which can bring
    /// back the placeholder, and then returns null.
    /// </summary>
    public TreeNode UpdateTreeNodeByThread(CYahooSoapThread pThread)
    {
        // A thread whose node went away, such as by a reset above it, changes nothing.
        TreeNode pTreeNode = findTreeNodeSub(m_treeCategory.Nodes, pThread.GetFullCategoryIdPath(), 0);
        if (null == pTreeNode)
        {
            return null;
        }

        if (null != pTreeNode.Parent)
        {
            // 親Nodeの拡張
            pTreeNode.Parent.Expand();
            // Parent.Expand covers the direct parent, and this call expands each ancestor above
            // it.
            ExpandParentTreeNodes(pTreeNode.Parent);
        }

        if (! pThread.IsError() && ! pThread.IsCanceled())
        {
            CYahooCategory pResultCategory = pThread.GetResultCategory();
            if (null == pResultCategory) // 下位カテゴリなし
            {
                UpdateTreeNode(pTreeNode);

                return null;
            }


            ((CYahooCategory)(pTreeNode.Tag)).MergeCategory(pResultCategory);

            UpdateTreeNode(pTreeNode);

            return pTreeNode;
        }

        UpdateTreeNode(pTreeNode);

        return null;
    }

    public void ResetTreeNode(TreeNode pTreeNode)
    {
        ((CYahooCategory)(pTreeNode.Tag)).ResetStatus();
        // Every child node is dropped, and UpdateTreeNode rebuilds them from the category's state
        // as ResetStatus leaves it.
        pTreeNode.Nodes.Clear();
        UpdateTreeNode(pTreeNode);
    }

    public CYahooCategory FindCategory(CYahooSoapThread pThread)
    {
        TreeNode pTreeNode = findTreeNodeSub(m_treeCategory.Nodes, pThread.GetFullCategoryIdPath(), 0);
        return (null == pTreeNode) ? null : (CYahooCategory)(pTreeNode.Tag);
    }

    public TreeNode SetCheckCategory(int nCategoryId)
    {
        // The first node in pre-order with this id wins, even if the id appears more than once in
        // the tree.
        TreeNode pTreeNode = findTreeNodeSub(m_treeCategory.Nodes, nCategoryId);
        if (null == pTreeNode)
        {
            return null;
        }
        pTreeNode.Checked = true;
        if (null != pTreeNode.Parent)
        {
            pTreeNode.Parent.Expand();
            ExpandParentTreeNodes(pTreeNode.Parent);
        }

        return pTreeNode;
    }

    /// <summary>
    /// Expands each ancestor of pTreeNode, but not pTreeNode itself.
    /// </summary>
    public void ExpandParentTreeNodes(TreeNode pTreeNode)
    {
        if (null != pTreeNode.Parent)
        {
            do
            {
                pTreeNode.Parent.Expand();
                pTreeNode = pTreeNode.Parent;
            } while (null != pTreeNode.Parent);
        }
    }

    /// <summary>
    /// The starting node is never tested; the walk begins at its pre-order successor. Placeholders
    /// are passed over. Each real node visited has its ancestors expanded, so the returned node is
    /// visible. Returns null once the walk leaves the subtree of nTopCategoryId.
    /// </summary>
    public TreeNode GetNextRelative(TreeNode pTreeNode, int nTopCategoryId)
    {
        m_treeCategory.BeginUpdate();

        TreeNode pNextNode = getNextRelativeSub(pTreeNode, nTopCategoryId);
        if (null != pNextNode)
        {
            do
            {
                if (pNextNode.Tag != null)
                {
                    if (null != pNextNode.Parent)
                    {
                        // 親Nodeの拡張
                        pNextNode.Parent.Expand();
                        ExpandParentTreeNodes(pNextNode.Parent);
                    }

                    CYahooCategory pCategory =
                        (CYahooCategory)(pNextNode.Tag);
                    if (!pCategory.IsComplete() && !pCategory.IsDoing())
                        break;
                }
                pNextNode = getNextRelativeSub(pNextNode,
                                               nTopCategoryId);
            } while (null != pNextNode);
        }
        m_treeCategory.EndUpdate();
        return pNextNode;
    }

    public void SelectTreeNode(TreeNode pTreeNode)
    {
        m_treeCategory.SelectedNode = pTreeNode;
    }

    public TreeNode GetSelectedNode()
    {
        return m_treeCategory.SelectedNode;
    }

    public void ExpandTreeNode(TreeNode pTreeNode)
    {
        pTreeNode.Expand();
    }

    public TreeNode GetRootNode()
    {
        // Callers rely on the tree having exactly one root node.
        Debug.Assert(1 == m_treeCategory.Nodes.Count);

        return m_treeCategory.Nodes[0];
    }

    protected void updateAllTreeNodes(TreeNodeCollection pNodes)
    {
        foreach (TreeNode pTreeNode in pNodes)
        {
            // UpdateTreeNode may add children first, and the next line then visits those new nodes
            // as well.
            UpdateTreeNode(pTreeNode);
            updateAllTreeNodes(pTreeNode.Nodes);
        }
    }

    /// <summary>
    /// Depth-first pre-order search: each node is tested before its descendants, and the first
    /// match is returned.
    /// </summary>
    protected TreeNode findTreeNodeSub(TreeNodeCollection pNodes, int nCategoryId)
    {
        TreeNode pFound = null;
        if (0 < pNodes.Count)
        {
            for (int i = 0; i < pNodes.Count; i++)
            {
                pFound = pNodes[i];
                if (pFound.Tag != null &&
                    ((CYahooCategory)(pFound.Tag)).CategoryId() == nCategoryId)
                {
                    return pFound;
                }

                TreeNode pFoundBelow;
                pFoundBelow = findTreeNodeSub(pFound.Nodes, nCategoryId);
                if (null != pFoundBelow)
                {
                    return pFoundBelow;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Follows the path one level at a time. For example, with path {10, 25, 7} it finds 10 among
    /// pNodes, then 25 among that node's children, and returns the child with id 7. A missing id at
    /// any level gives null.
    /// </summary>
    protected TreeNode findTreeNodeSub(TreeNodeCollection pNodes,
        int[] aryCategoryIdPath, int nNestLevel)
    {
        while (true)
        {
            int i;
            for (i = 0; true; ++i)
            {
                // Returns null when no child of a level matches, or the level has none.
                if (i >= pNodes.Count)
                {
                    return null;
                }

                // A placeholder in a searched level matches no id.
                CYahooCategory pCategory =
                    (CYahooCategory)(pNodes[i].Tag);
                if (null != pCategory && aryCategoryIdPath[nNestLevel] == pCategory.CategoryId())
                {
                    break;
                }
            }
            // The match at the last path index is the target; otherwise the search moves down into
            // the matched node's children.
            if (nNestLevel >= aryCategoryIdPath.Length - 1)
            {
                return pNodes[i];
            }
            nNestLevel++;
            pNodes = pNodes[i].Nodes;
        }
    }

    protected void addDummyChild(TreeNode pTreeNode, string strMsg)
    {
        // Any existing children are removed, so the placeholder is always the only child. Its null
        // Tag is what the searches and UpdateTreeNode use to recognize it.
        pTreeNode.Nodes.Clear();
        TreeNode pDummyNode = new TreeNode(strMsg);
        pDummyNode.Tag = null;
        pTreeNode.Nodes.Add(pDummyNode);
        pTreeNode.Collapse();
    }

    /// <summary>
    /// Finds the node's index in its parent's collection by reference. For a parent with 3
    /// children, index 1 gives index 2, and index 2 gives null. Root-level nodes have no Parent and
    /// always give null.
    /// </summary>
    protected TreeNode getNextSibling(TreeNode pTreeNode)
    {
        if (pTreeNode == null)
        {
            return null;
        }
        int i;
        TreeNode pParentNode = pTreeNode.Parent;
        if (pParentNode == null)
        {
            return null;
        }
        i = 0;
        if (0 < pParentNode.Nodes.Count)
        {
            while (!ReferenceEquals(pTreeNode, pParentNode.Nodes[i]))
            {
                i++;
                if (i >= pParentNode.Nodes.Count)
                {
                    break;
                }
            }
        }
        Debug.Assert(i < pParentNode.Nodes.Count);
        if (i >= pParentNode.Nodes.Count - 1)
        {
            return null;
        }
        return pParentNode.Nodes[i + 1];
    }

    protected bool isEqualCategory(TreeNode pTreeNode, int nCategoryId)
    {
        // A placeholder never matches any id.
        if (pTreeNode.Tag == null)
        {
            return false;
        }
        return ((CYahooCategory)(pTreeNode.Tag)).CategoryId() == nCategoryId ? true : false;
    }

    // 子 → 最初返却 / それ以外：兄弟あり：そのまま返却
    // 　　　　　　　／　　　　：兄弟なし：親に移動 ▼
    //　　　　　　　　　　　　　　　　　　　　しかし
    //　　　　　　　　　　　　　　　　　　　　①親がルート：nullを返す
    //　　　　　　　　　　　　　　　　　　　　②親の兄弟あり：そのまま返却
    //　　　　　　　　　　　　　　　  　　　　③親の兄弟なし：親ループへと移動
    protected TreeNode getNextRelativeSub(TreeNode pTreeNode, int nTopCategoryId)
    {
        // A node with children always descends to its first child, even when it is the top node
        // itself. This lets the walk enter the top category.
        if (0 < pTreeNode.Nodes.Count)
        {
            return pTreeNode.Nodes[0];
        }

        if (pTreeNode.Tag != null)
        {
            // A leaf that is itself the top category ends the walk.
            if (((CYahooCategory)(pTreeNode.Tag)).CategoryId() == nTopCategoryId)
            {
                return null;
            }
        }

        TreeNode pSibling;
        pSibling = getNextSibling(pTreeNode);
        if (null != pSibling)
        {
            return pSibling;
        }

        TreeNode pParent;
        TreeNode pAfterUp;
        while (true)
        {
            // Climbs one level at a time. Reaching the top category's node stops the climb, so the
            // walk never moves past the top's own siblings.
            pParent = pTreeNode.Parent;

            if (pParent.Tag != null)
            {
                if (((CYahooCategory)(pParent.Tag)).CategoryId() == nTopCategoryId)
                {
                    break;
                }
            }

            pAfterUp = getNextSibling(pTreeNode.Parent);
            if (null != pAfterUp)
            {
                return pAfterUp;
            }
            pTreeNode = pTreeNode.Parent;
        }

        return null;
    }

    protected bool debugSaveResponse(TreeNode pTreeNode, string strXmlData)
    {
        return true;
    }

    protected string debugGetFaultXmlData()
    {
        return "";
    }

    /// <summary>
    /// The tree that every method here reads and changes.
    /// </summary>
    protected TreeView  m_treeCategory;

    protected CheckBox m_chkCategoryDetail;
    protected CMyRegistry m_pRegistry;
    /// <summary>
    /// Fixed at construction and passed to ToStringForTreeNode for every label.
    /// </summary>
    protected bool m_bCategoryDetail;

    /// <summary>
    /// True only while the constructor sets the checkbox, so that change is not treated as a user
    /// action.
    /// </summary>
    protected bool m_bByMyself;
    /// <summary>
    /// A user toggle shows a notice and stores 1 or 0. m_bCategoryDetail is not changed, so the
    /// labels of this instance keep their current form.
    /// </summary>
    protected void onCheckedChanged(object sender, EventArgs args)
    {
        if (!m_bByMyself)
        {
            MessageBox.Show(
                "この設定は、次回このウィンドウを開いた時に反映されます。");
            m_pRegistry.WriteProfileInt("CategoryTree", "Detail",
                                        m_chkCategoryDetail.Checked ? 1 : 0);
        }
    }
}

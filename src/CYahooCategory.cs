/*
 * Models an auction category tree and the search settings that refer to it. CYahooCategory nodes
 * are filled by a depth-first walk over an XML response, and their fetch status is driven by the
 * thread callbacks OnBeginThread and OnEndThread. Nodes can be merged into a longer-lived tree,
 * and a tree is written to or read from a binary file as an identifier string, a version number
 * and then a pre-order stream of nodes. CSearchCategory keeps a detached copy of one node's id,
 * name and paths. CSearchSetting combines such copies with AND, OR and NOT keyword strings, and
 * compares and persists them under its own version number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// ヤフオクのカテゴリ情報
/// </summary>
public partial class CYahooCategory : IDisposable
{
    /// <summary>
    /// The numeric values are persisted as ints by saveToTheFile and cast back by loadFromTheFile,
    /// so reordering or inserting members changes how existing files are read.
    /// </summary>
    public enum STATUS 
    {
        /// <summary>
        /// Zero is the value saveToTheFile writes for every node that is not complete, so loaded
        /// nodes come back either as this or as statusComplete.
        /// </summary>
        statusNotYet = 0,       // 未取得
        statusComplete,         // 取得完了
        statusDoing,            // 取得中
        statusCanceled,         // 取得中断
        statusError,            // 取得エラー
        statusDataError,        // データエラー
    }

    /// <summary>
    /// Written right after the identifier string. LoadFromTheFile accepts only a file whose stored
    /// number equals this one exactly, so any change to the node layout in saveToTheFile and
    /// loadFromTheFile needs a new value here.
    /// </summary>
    protected static int FILE_VERSION = 100;

    /// <summary>
    /// 取得状態
    /// </summary>
    protected STATUS m_nStatus = STATUS.statusNotYet;

    /// <summary>
    /// 取得日時
    /// </summary>
    protected DateTime m_dateLast = new DateTime(1, 1, 1, 0, 0, 0);

    /// <summary>
    /// カテゴリID
    /// </summary>
    protected int m_nCategoryId = -1;

    /// <summary>
    /// カテゴリ名
    /// </summary>
    protected string m_strCategoryName = "";

    /// <summary>
    /// カテゴリパス
    /// </summary>
    protected string m_strCategoryPath = "";

    /// <summary>
    /// 親カテゴリパス
    /// </summary>
    protected string m_strParentCategoryPath = "";

    /// <summary>
    /// 子カテゴリ数
    /// </summary>
    protected int m_nChildCategoryNum = 0;

    /// <summary>
    /// カテゴリ内のオークション数
    /// </summary>
    protected int m_nNumOfAuctions = 0;

    /// <summary>
    /// リーフか
    /// </summary>
    protected bool m_bIsLeaf = false;

    /// <summary>
    /// 子カテゴリ情報保持リスト
    /// </summary>
    protected readonly List<CYahooCategory> m_aryChildren = null;

    /// <summary>
    /// 親カテゴリー情報（再帰的リスト化のために必要）
    /// </summary>
    protected CYahooCategory m_pParent = null;

    /// <summary>
    /// コンストラクター
    /// </summary>
    /// <param name="nCategoryId">カテゴリID（-1 = 未設定、0 = 全てのカテゴリ）</param>
    /// <param name="pParent">親カテゴリ情報（ルートはnull）</param>
    public CYahooCategory(int nCategoryId, CYahooCategory pParent)
    {
        // An id of -1 marks a node whose id has not been read yet; BuildFromXmlDomNode and
        // loadFromTheFile both create children this way and set the id later.
        m_nCategoryId = nCategoryId;
        m_pParent = pParent;
        // The list is created here and the field is readonly, so every method can use
        // m_aryChildren without a null check.
        m_aryChildren = new List<CYahooCategory>();

        // The root of all categories has its name before anything is fetched.
        if (0 == nCategoryId)
            m_strCategoryName = "全てのカテゴリ";
    }

	/// <summary>
    /// オブジェクトの終了化
    /// </summary>
    private void Terminate() 
    {
        // Disposing a child runs its own Terminate, so this releases the whole subtree depth-first
        // before the list is emptied.
        for (int i = 0; i < m_aryChildren.Count; ++i) {
            if (null != m_aryChildren[i]) {
                m_aryChildren[i].Dispose();
			}
		}

		m_aryChildren.Clear();
    }

    /// <summary>
    /// XMLドキュメントから情報を再帰的設定する拡張バージョン（子情報をオブジェクトに保持する）
    /// </summary>
    /// <param name="strParentNodeName">親ノード名</param>
    /// <param name="pNode">XMLノードオブジェクト</param>
    /// <param name="pCategory">カテゴリ情報保持オブジェクト</param>
    /// <returns>
    /// true = 正常、false = 失敗
    /// </returns>
    public static bool BuildFromXmlDomNode(string strParentNodeName, XmlNode pNode, CYahooCategory pCategory, int nNestLevel)
    {
        // Stays null unless this node is a text node. Each call passes its own node name to its
        // children as strParentNodeName, so for <categoryName>Books</categoryName> the text child
        // arrives with parent name "categoryName" and value "Books", and the branches below store
        // it.
        string strText = null;

        // ノードのタイプを得る
        if (XmlNodeType.Text == pNode.NodeType) {

            // テキスト情報を保持
            strText = pNode.Value;
        }

        // ノートの名前を得る
        string strNodeName = pNode.Name;

        // エラー情報通知
        if (strNodeName == "SOAP-ENV:Fault") {
            // The fault marks whichever category is current, which may be a child just made for an
            // item. The false return travels up through every recursive call, so the walk stops
            // without visiting later nodes.
            pCategory.m_nStatus = STATUS.statusDataError;
            return false;
        }

        // itemノードならば子カテゴリを表す
        if (strNodeName == "item") {

            // 子を作る
            CYahooCategory pChildCategory = new CYahooCategory(-1, pCategory);

            // 子どもリストに登録する
            pCategory.m_aryChildren.Add(pChildCategory);

            // 現在のカテゴリノードを子どもに切り替える
            pCategory = pChildCategory;
        }

        // 必要な情報を設定する
        if (strParentNodeName == "categoryID") {
            // Parses the decimal text, so "2084" gives 2084; the value is not range-checked.
            int nCategoryId = int.Parse(strText);

            // Only a category with no parent is marked complete here. That can only be the object
            // passed in at the top, because children made for item nodes always have a parent and
            // keep their status.
            if (null == pCategory.m_pParent)
                pCategory.m_nStatus = STATUS.statusComplete;

            pCategory.m_nCategoryId = nCategoryId;
            // Records the local time of this parse, which ToStringForTreeNode shows in detail mode
            // and saveToTheFile stores to the second.
            pCategory.m_dateLast = DateTime.Now;
        }
        else if (strParentNodeName == "categoryName") {
            // The check uses whatever id this category holds when its name text arrives. A fixed
            // name therefore needs categoryID earlier in document order, or a category constructed
            // with id 0; otherwise, as for a new child still at -1, the decoded text is stored.
            if (0 == pCategory.m_nCategoryId) {
                pCategory.m_strCategoryName = "全てのカテゴリ";

            } else {
                pCategory.m_strCategoryName = decodeHtml(strText);
            }
        }
        else if (strParentNodeName == "numOfAuctions") {
            pCategory.m_nNumOfAuctions = int.Parse(strText);
        }
        else if (strParentNodeName == "isLeaf") {
            // Only the exact lower-case text "true" gives true; "True", "1" or anything else gives
            // false.
            pCategory.m_bIsLeaf = (strText == "true") ? true : false;
        }
        else if (strParentNodeName == "categoryPath") {
            pCategory.m_strCategoryPath = decodeHtml(strText);
        }
        else if (strParentNodeName == "parentCategoryPath") {
            pCategory.m_strParentCategoryPath = decodeHtml(strText);
        }
        else if (strParentNodeName == "childCategoryNum") {
            pCategory.m_nChildCategoryNum = int.Parse(strText);
        }

        // 子ノードを見ていく
        IEnumerator ie = pNode.ChildNodes.GetEnumerator();

        // The finally block disposes the enumerator when it supports IDisposable, including on the
        // early false return caused by a child fault.
        try {
            while (ie.MoveNext()) {
                XmlNode pChildNode = (XmlNode)ie.Current;

                if (null != pChildNode) {
                    // strNodeName becomes the parent name that the child's field branches test,
                    // and nNestLevel grows by one per level of depth.
                    if (!BuildFromXmlDomNode(strNodeName, pChildNode, pCategory, nNestLevel+1))
                        return false;
                }
            }
        }
        finally {
            IDisposable objDisposable = ie as IDisposable;

            if (null != objDisposable)
                objDisposable.Dispose();
        }

        return true;
    }


    /// <summary>
    /// ファイルに保存する
    /// </summary>
    /// <param name="strFullPath">カテゴリデータのファイルパス</param>
    /// <returns></returns>
    /// true = 成功、false = 失敗
    /// </returns>
    public static bool SaveToTheFile(string strFullPath, CYahooCategory pCategoryRoot)
    {
        bool bError = false;

        BinaryWriter writer = null;

        try {

            // FileMode.Create replaces an existing file, so a save that fails part-way leaves a
            // truncated file rather than the old one.
            writer = new BinaryWriter(File.Open(strFullPath, FileMode.Create));

            string strId = "Thimphu-Yahoo-Auction";

            // BinaryWriter writes the string with a length prefix. LoadFromTheFile reads it back
            // with ReadString and compares it before anything else.
            writer.Write(strId);

            int nVersion = FILE_VERSION;

            writer.Write(nVersion);

            // カテゴリツリーを書き込む（再起）
            pCategoryRoot.saveToTheFile(nVersion, writer);

        } catch (Exception e) {
            // Any exception, whether from opening the file or from the recursive write, is
            // swallowed and reported only through the false return.
            bError = true;
        }
        finally {
            if (writer != null) {
                // Closing the writer also flushes buffered bytes and closes the FileStream it
                // wraps.
                writer.Close();
            }
        }

        return bError ? false : true;
    }


    /// <summary>
    /// ファイルから読み込む
    /// </summary>
    /// <param name="strFullPath">カテゴリデータのファイルパス</param>
    /// <returns></returns>
    /// true = 成功、false = 失敗
    /// </returns>
    public static bool LoadFromTheFile(string strFullPath, CYahooCategory pCategoryRoot)
    {
        bool bError = false;

        BinaryReader reader = null;

        try {
        
            // FileMode.Open throws if the file does not exist, which the catch below turns into
            // false.
            reader = new BinaryReader(File.Open(strFullPath, FileMode.Open));

            string strId = reader.ReadString();
            int nVersion;

            // An identifier or version mismatch is raised as an exception so that it takes the
            // same false path as an I/O error.
            if (strId != "Thimphu-Yahoo-Auction") throw new ApplicationException();

            nVersion = reader.ReadInt32();

            if (nVersion != FILE_VERSION) throw new ApplicationException();

            // The root's own fields are overwritten, but its children are appended to whatever
            // list it already holds. A failure part-way leaves the nodes read so far in place.
            pCategoryRoot.loadFromTheFile(nVersion, reader);
            
        } catch (Exception e) {
            bError = true;
        }
        finally {
            if (reader != null) {
                reader.Close();
            }
        }

        return bError ? false : true;
    }


    /// <summary>
    /// カテゴリIDを得る
    /// </summary>
    /// <returns>カテゴリID</returns>
    public int CategoryId()
    {
        return m_nCategoryId;
    }


    /// <summary>
    /// カテゴリ名を得る
    /// </summary>
    /// <returns>カテゴリ名</returns>
    public string CategoryName()
    {
        return m_strCategoryName;
    }


    /// <summary>
    /// カテゴリパスを得る
    /// </summary>
    /// <returns>カテゴリパス</returns>
    public string CategoryPath()
    {
        return m_strCategoryPath;
    }


    /// <summary>
    /// 親カテゴリパスを得る
    /// </summary>
    /// <returns>親カテゴリパス</returns>
    public string ParentCategoryPath()
    {
        return m_strParentCategoryPath;
    }


    /// <summary>
    /// 子カテゴリ数を得る
    /// </summary>
    /// <returns>子カテゴリ数</returns>
    public int ChildCategoryNum()
    {
        return m_nChildCategoryNum;
    }


    /// <summary>
    /// オークション数を得る
    /// </summary>
    /// <returns>オークション数</returns>
    public int NumOfAuctions()
    {
        return m_nNumOfAuctions;
    }


    /// <summary>
    /// リーフかを得る
    /// <returns>
    /// true = リーフ、false = リーフではない
    /// </returns>
    public bool IsLeaf()
    {
        return m_bIsLeaf;
    }


    /// <summary>
    /// 子カテゴリ数を得る
    /// </summary>
    /// <returns>子カテゴリ数</returns>
    public int NumChildren()
    {
        // Counts the children actually held in memory, which can differ from ChildCategoryNum, the
        // count taken from the response.
        return m_aryChildren.Count;
    }


    /// <summary>
    /// 子カテゴリを得る
    /// </summary>
    /// <param name="nIndex">子カテゴリインデックス</param>
    /// <returns>
    /// 子カテゴリ情報
    /// </returns>
    public CYahooCategory ChildCategory(int nIndex)
    {
        // An index outside 0 to NumChildren()-1 makes List throw ArgumentOutOfRangeException.
        return m_aryChildren[nIndex];
    }


    /// <summary>
    /// ディスプレイ用に整形する
    /// </summary>
    /// <param name="bDetail">
    /// true = 詳細情報を含める、false = 含めない
    /// </param>
    /// <returns>整形した文字列</returns>
    public string ToStringForTreeNode(bool bDetail)
    {
        string strResult = "";

        string strAuct = "";

        int nNum = m_nNumOfAuctions;

        // Zero or negative counts add no parentheses. Example: 12345 becomes "(12,345)", using the
        // group separator of the current culture.
        if (0 < nNum)
        {
            strAuct = string.Format("({0:#,##0})", nNum);

        }else{
            
            strAuct = "";
        }

        if (bDetail) {
            // Example: id 2084, name "Books" and 12345 auctions give "[2084] Books(12,345) "
            // followed by m_dateLast in the culture's short date and short time pattern. A
            // never-fetched node shows the year-1 default date.
            strResult = string.Format("[{0}] {1}{2} {3:g}", m_nCategoryId, m_strCategoryName, strAuct, m_dateLast);

        } else {
            strResult = string.Format("{0}{1}", m_strCategoryName, strAuct);
        }

        // Only in-progress and failed states add a suffix; not-yet and complete nodes show the
        // bare label and differ only in colour.
        switch (m_nStatus) {
        case STATUS.statusNotYet:
            break;
        case STATUS.statusComplete:
            break;
        case STATUS.statusDoing:
            strResult = strResult + " (通信中...)";
            break;
        case STATUS.statusCanceled:
            strResult = strResult + " (通信取消)";
            break;
        case STATUS.statusError:
            strResult = strResult + " (通信エラー)";
            break;
        case STATUS.statusDataError:
            strResult = strResult + " (取得失敗)";
            break;
        default:
            Debug.Assert(false);
            break;
        }

        return strResult;
    }


    /// <summary>
    /// 色を得る
    /// </summary>
    /// <returns>
    /// 色情報
    /// </returns>
    public Color GetColorForTreeNode()
    {
        Color colorResult = Color.Black;

        // The colour follows the same status as the label suffix. Both error kinds share red, and
        // only the suffix text tells them apart.
        switch (m_nStatus) {
        case STATUS.statusNotYet:
            colorResult = Color.Gray;
            break;
        case STATUS.statusComplete:
            colorResult = Color.Black;
            break;
        case STATUS.statusDoing:
            colorResult = Color.Blue;
            break;
        case STATUS.statusCanceled:
            colorResult = Color.Orange;
            break;
        case STATUS.statusError:
            colorResult = Color.Red;
            break;
        case STATUS.statusDataError:
            colorResult = Color.Red;
            break;
        default:
            Debug.Assert(false);
            break;
        }

        return colorResult;
    }


    /// <summary>
    /// 現カテゴリ情報以下をダンプする（デバッグ用）
    /// </summary>
    /// <param name="strFileName">ファイル名</param>
    /// <param name="nMaxLevel">最大階層の深さ（0 = 無限）</param>
    public void DumpCategories(string strFileName, int nMaxLevel)
    {
        FileStream fs = null;

        try {
            fs = new FileStream(strFileName, FileMode.Create);

            // Starts at level 0, so the node this is called on gets no leading dashes.
            this.dumpCategoriesSub(fs, nMaxLevel, 0);

            fs.Close();

        } catch (Exception e) {
            MessageBox.Show("DumpCategories error : " + e.Message);
        }
    }


    /// <summary>
    /// このカテゴリ情報から親カテゴリIDのパスを得る
    /// </summary>
    /// <returns>親カテゴリID群</returns>
    public int[] GetParentIdPath()
    {
        // Walks up the parent chain and prepends each ancestor id, so the result runs root first
        // and ends at the direct parent. This node's own id is not included, and a root gets an
        // empty array.
        int[] pResult = new int[]{};

        CYahooCategory pParent = m_pParent;

        if (null != pParent) {
            do {

                int[] pTemp = new int[]{ pParent.m_nCategoryId };

                int nSize = pTemp.Length;

                // サイズ変更
                Array.Resize<int>(ref pTemp, pResult.Length + nSize);

                // 結果を尻に連結する
                pResult.CopyTo(pTemp, nSize);

                // Trace for root 0 → 100 → 200 → this. The first pass gives {200}. The second
                // resizes {100} to {100,0} and copies {200} at index 1, giving {100,200}. The
                // third gives {0,100,200}.
                pResult = pTemp;
                
                pParent = pParent.m_pParent;
                
            } while (null != pParent);
        }

        return pResult;
    }


    /// <summary>
    /// 他のカテゴリ情報をマージする
    /// </summary>
    /// <param name="other">
    /// マージ対象
    /// </param>
    public void MergeCategory(CYahooCategory other)
    {
        // A source with id -1 never received its id, so only its status is taken over; this node's
        // data and children stay as they are.
        int nIdCategory = other.m_nCategoryId;

        if (-1 == nIdCategory) {
            this.m_nStatus = other.m_nStatus;
            return;
        }

        // In debug builds the two ids must already match; release builds go on and take the source
        // id.
        Debug.Assert(this.m_nCategoryId == nIdCategory);

        this.m_nStatus = other.m_nStatus;

        this.m_dateLast = other.m_dateLast;
        this.m_nCategoryId = other.m_nCategoryId;
        this.m_strCategoryName = other.m_strCategoryName;
        this.m_strCategoryPath = other.m_strCategoryPath;
        this.m_strParentCategoryPath = other.m_strParentCategoryPath;
        this.m_nChildCategoryNum = other.m_nChildCategoryNum;
        this.m_bIsLeaf = other.m_bIsLeaf;

        int nNumOfAuctions = other.m_nNumOfAuctions;

        // A source whose count is zero or negative does not overwrite the count already held here.
        if (0 < nNumOfAuctions) {
            this.m_nNumOfAuctions = nNumOfAuctions;
        }

        // 子も全部マージする
        foreach (CYahooCategory child in other.m_aryChildren) {

            // Children are matched by id with findChildCategory, and an unmatched source child
            // gets a new node with the same id under this node. The merge then recurses, so the
            // target tree only grows and children missing from the source are kept.
            int nChildId = child.m_nCategoryId;

            CYahooCategory pDestChild = findChildCategory(nChildId);

            if (null == pDestChild) {
                pDestChild = new CYahooCategory(child.m_nCategoryId, this);
                m_aryChildren.Add(pDestChild);
            } 

            pDestChild.MergeCategory(child);
        }
    }


    /// <summary>
    /// ステートを未取得状態にリセットする
    /// </summary>
    public void ResetStatus()
    {
        // Besides the status and date, all children are disposed and removed. A reset node then
        // looks freshly constructed apart from its id, name, paths, counts and leaf flag.
        this.m_nStatus = STATUS.statusNotYet;
        
        DateTime time = new DateTime(1, 1, 1, 0, 0, 0);

        this.m_dateLast = time;

		for (int i = 0; i < m_aryChildren.Count; ++i) {
            if (null != m_aryChildren[i]) {
                m_aryChildren[i].Dispose();
			}
		}

		m_aryChildren.Clear();
    }


    /// <summary>
    /// 取得スレッドが実行しはじめたときに呼び出される
    /// </summary>
    /// <param name="pThread">取得中に操作するスレッド</param>
    public void OnBeginThread(CYahooSoapThread pThread) 
    {
        m_nStatus = STATUS.statusDoing;
    }


    /// <summary>
    /// 取得スレッドが終了するときに呼び出される
    /// </summary>
    /// <param name="pThread">取得中に操作するスレッド</param>
    public void OnEndThread(CYahooSoapThread pThread)
    {
        // 正常終了
        if (pThread.IsCanceled()) {
            // Cancellation is checked first, so a thread that is both canceled and in error shows
            // as canceled. When the thread ends without cancel or error, a status other than
            // statusDoing, such as statusDataError set while parsing, is kept.
            this.m_nStatus = STATUS.statusCanceled;

        } else if (pThread.IsError()) {
            this.m_nStatus = STATUS.statusError;

        } else if (this.m_nStatus == STATUS.statusDoing) {
            this.m_nStatus = STATUS.statusComplete;
        }
    }
    

    /// <summary>
    /// 未取得かを得る
    /// </summary>
    /// <returns>
    /// true = 未取得、false = 取得済み
    /// </returns>
    public bool IsNotYet()
    {
        return (this.m_nStatus == STATUS.statusNotYet) ? true : false;
    }


    /// <summary>
    /// 取得完了かを得る
    /// </summary>
    /// <returns>
    /// true = 取得完了、false = 完了できずにいる
    /// </returns>
    public bool IsComplete()
    {
        return (this.m_nStatus == STATUS.statusComplete) ? true : false;
    }


    /// <summary>
    /// 取得中かを得る
    /// </summary>
    /// <returns>
    /// true = 取得中、false = アイドリング中
    /// </returns>
    public bool IsDoing()
    {
        return (this.m_nStatus == STATUS.statusDoing) ? true : false;
    }


    /// <summary>
    /// 取得中断中かを得る
    /// </summary>
    /// <returns>
    /// true = 取得中断中、false = アイドリング中
    /// </returns>
    public bool IsCanceled()
    {
        return (this.m_nStatus == STATUS.statusCanceled) ? true : false;
    }


    /// <summary>
    /// 取得エラー状態かを得る
    /// </summary>
    /// <returns>
    /// true = エラー状態、false = エラー問わず
    /// </returns>
    public bool IsError()
    {
        return (this.m_nStatus == STATUS.statusError) ? true : false;
    }


    /// <summary>
    /// データエラー状態かを得る
    /// </summary>
    /// <returns>
    /// true = データエラー状態、false = エラー問わず
    /// </returns>
    public bool IsDataError()
    {
        return (this.m_nStatus == STATUS.statusDataError) ? true : false;
    }


    /// <summary>
    /// 未取得か取得中断中かを得る
    /// </summary>
    /// <returns>
    /// true = 未取得か取得中断中、false = 取得済み
    /// </returns>
    public bool IsRetriable()
    {
        // True for not-yet, canceled, error and data-error nodes; false only while fetching or
        // once complete.
        return (this.m_nStatus != STATUS.statusComplete && this.m_nStatus != STATUS.statusDoing) ? true : false;
    }


    /// <summary>
    /// ファイルに保存する
    /// </summary>
    /// <param name="writer">ストリームライター</param>
    protected void saveToTheFile(int nVersion, BinaryWriter writer)
    {
        // Only the complete state survives a save. Every other state, including statusDoing and
        // both error states, is stored as statusNotYet, so a reload never shows a fetch in
        // progress.
        STATUS nSaveStatus = this.m_nStatus;

        // ファイルへ保存する段になったら未取得状態に復帰するものとする
        if (nSaveStatus != STATUS.statusComplete) {
            nSaveStatus = STATUS.statusNotYet;
        }

        writer.Write((int)nSaveStatus);
        // The date is stored as six ints down to the second, so milliseconds are lost.
        // loadFromTheFile rebuilds it with the DateTime constructor in the same order.
        writer.Write(this.m_dateLast.Year);
        writer.Write(this.m_dateLast.Month);
        writer.Write(this.m_dateLast.Day);
        writer.Write(this.m_dateLast.Hour);
        writer.Write(this.m_dateLast.Minute);
        writer.Write(this.m_dateLast.Second);
        
        // The stream has no field tags, so the order here must match the reads in loadFromTheFile
        // exactly.
        writer.Write(this.m_nCategoryId);
        writer.Write(this.m_strCategoryName);
        writer.Write(this.m_strCategoryPath);
        writer.Write(this.m_strParentCategoryPath);
        writer.Write(this.m_nChildCategoryNum);
        writer.Write(this.m_nNumOfAuctions);
        writer.Write(this.m_bIsLeaf);
    
        // The child count comes before the children, and each child writes its own count, so the
        // reader knows where every subtree ends. Example: a root with two leaf children writes the
        // root fields, 2, child A's fields, 0, then child B's fields, 0.
        int nChildNum = m_aryChildren.Count;

        writer.Write(nChildNum);

        if (0 < nChildNum) {

            foreach (CYahooCategory child in m_aryChildren) {
                child.saveToTheFile(nVersion, writer);
            }
        }
    }


    /// <summary>
    /// ファイルから読み込む
    /// </summary>
    /// <param name="nVersion">バージョン</param>
    /// <param name="reader">ストリームリーダー</param>
    protected void loadFromTheFile(int nVersion, BinaryReader reader)
    {
        {
            int nStatus = reader.ReadInt32();

            // The int is cast without a range check. Files produced by saveToTheFile hold only 0
            // or 1 here.
            this.m_nStatus = (STATUS)nStatus;
        }

        {
            int nYear = reader.ReadInt32();
            int nMonth = reader.ReadInt32();
            int nDay = reader.ReadInt32();
            int nHour = reader.ReadInt32();
            int nMinute = reader.ReadInt32();
            int nSecond = reader.ReadInt32();

            // DateTime throws on impossible parts such as month 0, and LoadFromTheFile turns that
            // into a false result.
            DateTime time = new DateTime(nYear, nMonth, nDay, nHour, nMinute, nSecond);

            this.m_dateLast = time;    
        }
        
        this.m_nCategoryId = reader.ReadInt32();
        this.m_strCategoryName = reader.ReadString();
        this.m_strCategoryPath = reader.ReadString();
        this.m_strParentCategoryPath = reader.ReadString();
        this.m_nChildCategoryNum = reader.ReadInt32();
        this.m_nNumOfAuctions = reader.ReadInt32();
        this.m_bIsLeaf = reader.ReadBoolean();

        // A count of zero or less reads no children.
        int nChildNum = reader.ReadInt32();

        // 子次第読み込む
        if (0 < nChildNum) {

            for (int i = 0; i < nChildNum; ++i) {
            
                // Each child is created with this node as parent before it reads its own fields,
                // so GetParentIdPath and findSiblingCategory also work on loaded trees.
                CYahooCategory childCategory = new CYahooCategory(-1, this);
                
                childCategory.loadFromTheFile(nVersion, reader);

                m_aryChildren.Add(childCategory);
            }
        }
    }


    /// <summary>
    /// 文字列内のHTMLタグをデコードする
    /// </summary>
    /// <param name="strText">テキスト</param>
    /// <returns>デコード結果文字列入り</returns>
    protected static string decodeHtml(string strText) 
    {
        // Only these four entities are replaced; any other entity is left as written. &amp; goes
        // last, so the text it leaves is not decoded a second time.
        strText = strText.Replace("&lt;", "<");
        strText = strText.Replace("&gt;", ">");
        strText = strText.Replace("&quot;", "\"");
        strText = strText.Replace("&amp;", "&");

        return strText;
    }


    /// <summary>
    /// 兄弟カテゴリを探す
    /// </summary>
    /// <param name="nCategoryId">カテゴリID</param>
    /// <returns>
    /// 発見した場合は子カテゴリオブジェクト、発見できなかった場合はnull
    /// </returns>
    protected CYahooCategory findSiblingCategory(int nCategoryId)
    {
        // The search runs over the parent's children, which include this node, so asking for this
        // node's own id returns this node. A root always gets null.
        CYahooCategory pParent = this.m_pParent;

        if (null == pParent)
            return null;

        foreach (CYahooCategory category in pParent.m_aryChildren) {

            if (category.m_nCategoryId == nCategoryId) {
                return category;
            }
        }
        
        return null;
    }


    /// <summary>
    /// 子カテゴリを探す
    /// </summary>
    /// <param name="nCategoryId">カテゴリID</param>
    /// <returns>
    /// 発見した場合は子カテゴリオブジェクト、発見できなかった場合はnull
    /// </returns>
    protected CYahooCategory findChildCategory(int nCategoryId)
    {
        // A linear scan that returns the first child with the id; any later child with the same id
        // is never found.
        foreach (CYahooCategory category in this.m_aryChildren) {

            if (category.m_nCategoryId == nCategoryId) {
                return category;
            }
        }

        return null;
    }


    /// <summary>
    /// カテゴリをダンプする（デバッグ用）
    /// </summary>
    /// <param name="outputStream">ストリーム</param>
    /// <param name="nMaxLevel">ダンプする階層の深さ（0 = 無限）</param>
    /// <param name="nCurLevel">現在の階層</param>
    protected void dumpCategoriesSub(FileStream outputStream, int nMaxLevel, int nCurLevel)
    {
        // A maximum of zero or less means no depth limit; otherwise levels 0 to nMaxLevel-1 are
        // written. Example: nMaxLevel 2 writes this node and its children but no grandchildren.
        if (nMaxLevel <= 0 || nCurLevel < nMaxLevel)
        {
            // One dash per level of depth, followed by "[id] name path" and CRLF.
            string strCategory = new string('-', nCurLevel);

            strCategory = string.Format("{0}[{1}] {2} {3}\r\n", strCategory, 
                this.m_nCategoryId, this.m_strCategoryName, this.m_strCategoryPath);

            // Each line is encoded as Shift-JIS on its own and written straight to the stream.
            byte[] pOutputData = Encoding.GetEncoding("shift-jis").GetBytes(strCategory);

            // 出力する
            outputStream.Write(pOutputData, 0, pOutputData.Length);

            // 子供をダンプする
            foreach (CYahooCategory child in m_aryChildren) {
                child.dumpCategoriesSub(outputStream, nMaxLevel, nCurLevel + 1);
            }
        }
    }


    #region IDisposable メンバ

    protected virtual void Dispose(bool bDisposing) 
    {
        // Only the disposing path releases anything; with false nothing is done, because the
        // children are managed objects.
        if (bDisposing) {
            // マネージリソースを解放する
            Terminate();
        }
    }

    public void Dispose() 
    {
		// オブジェクトの破棄してデストラクタが呼ばれないようにする
        Dispose(true);
        // Tells the runtime not to run a finalizer for this object, since cleanup has already been
        // done.
        GC.SuppressFinalize(this);
    }

    #endregion
}


/// <summary>
/// 検索カテゴリー設定情報
/// </summary>
public class CSearchCategory 
{
    protected static int OBJ_VERSION = 100;

    protected int m_nCategoryId = 0;

    protected string m_strCategoryName = "";

    protected string m_strCategoryPath = "";

    protected string m_strParentCategoryPath = "";


    /// <summary>
    /// コンストラクター
    /// </summary>
    public CSearchCategory(CYahooCategory pCategory) 
    {
        // Copies the four values at construction. Later changes to the tree node are not
        // reflected, and the node is not referenced afterwards.
        this.m_nCategoryId = pCategory.CategoryId();
        this.m_strCategoryName = pCategory.CategoryName();
        this.m_strCategoryPath = pCategory.CategoryPath();
        this.m_strParentCategoryPath = pCategory.ParentCategoryPath();
    }


	/// <summary>
	/// コンストラクター
	/// </summary>
	public CSearchCategory() 
    {
        // -1 is the unset id; LoadFromTheFile fills these fields.
        this.m_nCategoryId = -1;
        this.m_strCategoryName = "";
        this.m_strCategoryPath = "";
        this.m_strParentCategoryPath = "";
    }


    /// <summary>
    /// 別インスタンスにコピーする
    /// </summary>
    public void CopyTo(CSearchCategory other)
    {
        // Strings are immutable, so copying the references gives an independent copy of all four
        // values.
        other.m_nCategoryId = m_nCategoryId;
        other.m_strCategoryName = m_strCategoryName;
        other.m_strCategoryPath = m_strCategoryPath;
        other.m_strParentCategoryPath = m_strParentCategoryPath;
    }


    /// <summary>
    /// カテゴリIDを得る
    /// </summary>
    /// <returns>カテゴリID</returns>
    public int CategoryId()
    {
        return this.m_nCategoryId;
    }


    /// <summary>
    /// カテゴリ名を得る
    /// </summary>
    /// <returns>カテゴリ名</returns>
    public string CategoryName()
    {
        return this.m_strCategoryName;
    }


    /// <summary>
    /// カテゴリパスを得る
    /// </summary>
    /// <returns>カテゴリパス</returns>
    public string CategoryPath()
    {
        return this.m_strCategoryPath;
    }


    /// <summary>
    /// 親カテゴリパスを得る
    /// </summary>
    /// <returns>親カテゴリパス</returns>
    public string ParentCategoryPath()
    {
        return this.m_strParentCategoryPath;
    }
    

    /// <summary>
    /// ファイルに保存する
    /// </summary>
    /// <param name="writer">ストリームライター</param>
    public bool SaveToTheFile(BinaryWriter writer)
    {
        try {
            // Layout: version int, id, name, path, parent path. LoadFromTheFile reads them in the
            // same order.
            int nVersion = OBJ_VERSION;

            writer.Write(nVersion);
            writer.Write(this.m_nCategoryId);
            writer.Write(this.m_strCategoryName);
            writer.Write(this.m_strCategoryPath);
            writer.Write(this.m_strParentCategoryPath);

        } catch (Exception e) {

            return false;
        }

        return true;
    }


    /// <summary>
    /// ファイルから読み込む
    /// </summary>
    /// <param name="reader">ストリームリーダー</param>
    public bool LoadFromTheFile(BinaryReader reader)
    {
        try {
            
            int nVersion = reader.ReadInt32();

            // Any other version is rejected before a field is changed, and the exception becomes a
            // false return.
            if (nVersion != OBJ_VERSION) throw new ApplicationException();

            this.m_nCategoryId = reader.ReadInt32();
            this.m_strCategoryName = reader.ReadString();
            this.m_strCategoryPath = reader.ReadString();
            this.m_strParentCategoryPath = reader.ReadString();

        } catch (Exception e) {

            return false;
        }

        return true;
    }
}


/// <summary>
/// 検索設定情報
/// </summary>
public class CSearchSetting : IDisposable
{
    protected static int OBJ_VERSION = 100;

    protected bool m_bChecked = false;

    protected string m_strKeywordsAnd = "";

    protected string m_strKeywordsOr = "";

    protected string m_strKeywordsNot = "";

    protected readonly List<CSearchCategory> m_aryCategories = null;

    /// <summary>
    /// コンストラクター
    /// </summary>
    public CSearchSetting()
    {
        m_bChecked = false;
        m_strKeywordsAnd = "";
        m_strKeywordsOr = "";
        m_strKeywordsNot = "";
        m_aryCategories = new List<CSearchCategory>();
    }


    /// <summary>
    /// オブジェクトの終了化
    /// </summary>
    private void Terminate() 
    {
        // Only entries whose runtime type implements IDisposable are disposed; the list is emptied
        // either way.
        foreach (CSearchCategory category in m_aryCategories) {
            IDisposable obj = category as IDisposable;
            if (null != obj) {
                obj.Dispose();
			}
		}

		m_aryCategories.Clear();
    }
    

    /// <summary>
    /// 論理積検索キーワードを設定する
    /// </summary>
    /// <param name="strKeywordsAnd">論理積検索キーワード文字列</param>
    /// <returns></returns>
    /// 
    public void SetKeywordsAnd(string strKeywordsAnd) 
    {
        this.m_strKeywordsAnd = strKeywordsAnd;
    }


    /// <summary>
    /// 論理和検索キーワードを設定する
    /// </summary>
    /// <param name="strKeywordsOr">論理和キーワード文字列</param>
    /// <returns></returns>
    /// 
    public void SetKeywordsOr(string strKeywordsOr) 
    {
        this.m_strKeywordsOr = strKeywordsOr;
    }


    /// <summary>
    /// 論理否定検索キーワードを設定する
    /// </summary>
    /// <param name="strKeywordsNot">論理否定キーワード文字列</param>
    /// <returns></returns>
    /// 
    public void SetKeywordsNot(string strKeywordsNot)
    {
        this.m_strKeywordsNot = strKeywordsNot;
    }


    /// <summary>
    /// カテゴリを保持する
    /// </summary>
    /// <param name="pCategory">カテゴリ情報オブジェクト</param>
    public void AddNewCategory(CYahooCategory pCategory)
    {
        // Duplicates are decided by category id only. Adding an id that is already held does
        // nothing, even if the name or path differ.
        for (int i = 0; i < this.m_aryCategories.Count; ++i) {
            
            if (pCategory.CategoryId() == this.m_aryCategories[i].CategoryId()) {
                return;
            }
        }

        CSearchCategory pSrchCategory = new CSearchCategory(pCategory);

        this.m_aryCategories.Add(pSrchCategory);
    }


    /// <summary>
    /// カテゴリーを削除する。
    /// </summary>
    /// <param name="pCategory">カテゴリ情報オブジェクト</param>
    public void RemoveCategory(CYahooCategory pCategory)
    {
        // Removes at most one entry, the first with a matching id; the break stops the loop right
        // after RemoveAt shifts the list.
        for (int i = 0; i < this.m_aryCategories.Count; ++i) {
                
            if (pCategory.CategoryId() == this.m_aryCategories[i].CategoryId()) {
                this.m_aryCategories.RemoveAt(i);
                break;
            }
        }
    }


    /// <summary>
    /// カテゴリが空かを得る
    /// </summary>
    /// <returns>
    /// true = 空、false = 空でない
    /// </returns>
    public bool IsCategoriesEmpty()
    {
        return (m_aryCategories.Count == 0) ? true : false;
    }


    /// <summary>
    /// キーワードが空かを得る
    /// </summary>
    /// <returns>
    /// true = 空、false = 空でない
    /// </returns>
    public bool IsKeywordsEmpty()
    {
        // Empty means all three strings have length zero; a string of spaces counts as not empty.
        if (0 == m_strKeywordsAnd.Length && 0 == m_strKeywordsOr.Length && 0 == m_strKeywordsNot.Length)
            return true;

        return false;
    }


    /// <summary>
    /// チェック中かを得る
    /// </summary>
    /// <returns>
    /// true = チェック中、false = チェックしていない
    /// </returns>
    public bool IsChecked()
    {
        return this.m_bChecked;
    }


    /// <summary>
    /// チェック状態を復帰する
    /// </summary>
    /// <param name="bChecked">
    /// true = チェックする、false = 未チェック
    /// </param>
    public void SetCheck(bool bChecked) 
    {
        this.m_bChecked = bChecked;
    }


    /// <summary>
    /// 論理積検索キーワードを得る
    /// </summary>
    /// <returns>論理積検索キーワード文字列</returns>
    public string GetKeywordsAnd()
    {
        return this.m_strKeywordsAnd;
    }


    /// <summary>
    /// 論理和検索キーワードを得る
    /// </summary>
    /// <returns></returns>
    public string GetKeywordsOr()
    {
        return this.m_strKeywordsOr;
    }


    /// <summary>
    /// 論理否定キーワードを得る
    /// </summary>
    /// <returns>論理否定キーワード文字列</returns>
    public string GetKeywordsNot()
    {
        return this.m_strKeywordsNot;
    }


    /// <summary>
    /// カテゴリ数を得る
    /// </summary>
    /// <returns>カテゴリ数</returns>
    public int NumCategories()
    {
        return m_aryCategories.Count;
    }


    /// <summary>
    /// カテゴリIDを得る
    /// </summary>
    /// <returns>カテゴリID</returns>
    public int GetCategoryId(int nIxCategory)
    {
        return this.m_aryCategories[nIxCategory].CategoryId();
    }


    /// <summary>
    /// カテゴリ名を得る
    /// </summary>
    /// <returns>カテゴリ名</returns>
    public string GetCategoryName(int nIxCategory)
    {
        return this.m_aryCategories[nIxCategory].CategoryName();
    }


    /// <summary>
    /// 親カテゴリパスを得る
    /// </summary>
    /// <returns>親カテゴリパス</returns>
    public string GetParentCategoryPath(int nIxCategory)
    {
        return this.m_aryCategories[nIxCategory].ParentCategoryPath();
    }


    /// <summary>
    /// 設定が同じかを得る
    /// </summary>
    /// <param name="other">比較対象</param>
    /// <returns>
    /// true = 同じ、false = 同じでない
    /// </returns>
    public bool IsSameSetting(CSearchSetting other)
    {
        // キーワードが一致している場合
        if (this.m_strKeywordsAnd == other.m_strKeywordsAnd && 
            this.m_strKeywordsOr  == other.m_strKeywordsOr  &&
            this.m_strKeywordsNot == other.m_strKeywordsNot) 
        {

            // otherにあってこちらになければ不一致
            for (int i = 0; i < other.m_aryCategories.Count; ++i) {

                // Keywords must match exactly and case-sensitively, while categories are compared
                // by id as sets, so order does not matter; m_bChecked is not compared. Example:
                // ids {10,20} and {20,10} are the same, but {10,20} compared with {10} fails in
                // the second loop.
                if (0 > this.findCategory(other.m_aryCategories[i])) {
                    return false;
                }
            }

            // こちらにあってotherになければ不一致
            for (int i = 0; i < this.m_aryCategories.Count; ++i) {
                
                if (0 > other.findCategory(this.m_aryCategories[i])) {
                    return false;
                }
            }

            return true;
        }

        return false;
    }


    /// <summary>
    /// 別イスタンスにコピーする
    /// </summary>
    /// <param name="other">コピー先</param>
    public void CopyTo(CSearchSetting other)
    {
        // The check state and the keywords are copied directly.
        other.m_bChecked = this.m_bChecked;
        other.m_strKeywordsAnd = this.m_strKeywordsAnd;
        other.m_strKeywordsOr = this.m_strKeywordsOr;
        other.m_strKeywordsNot = this.m_strKeywordsNot;

        // クリアする前に捨てる
        foreach (CSearchCategory category in other.m_aryCategories) {
            IDisposable obj = category as IDisposable;
            if (null != obj) {
                obj.Dispose();
            }
        }

        // The target's list is replaced, not merged.
        other.m_aryCategories.Clear();

        foreach (CSearchCategory searchCategory in this.m_aryCategories) {

            // The same CSearchCategory objects are added to the target, so both settings share
            // those instances afterwards.
            other.m_aryCategories.Add(searchCategory);
        }
    }


    /// <summary>
    /// ディスプレイ用にカテゴリ群を整形した文字列を得る
    /// <returns>整形した文字列</returns>
    /// </summary>
    public string GetDispCategories()
    {
        string strResult = "";

        for (int i = 0; i < this.m_aryCategories.Count; ++i) {
                
            CSearchCategory searchCategory = this.m_aryCategories[i];

            // Example: names "Books" and "Music" give 「Books」, 「Music」; no categories give an
            // empty string.
            if (i > 0)
                strResult += ", ";

            strResult += string.Format("「{0}」", searchCategory.CategoryName());
        }

        return strResult;
    }


    /// <summary>
    /// ファイルに保存する
    /// </summary>
    /// <param name="writer">ストリームライター</param>
    public bool SaveToTheFile(BinaryWriter writer)
    {
        // Layout: version, check flag, three keyword strings and the category count, then each
        // category in its own versioned layout.
        try {
            int nVersion = OBJ_VERSION;

            writer.Write(nVersion);
            writer.Write(this.m_bChecked);
            writer.Write(this.m_strKeywordsAnd);
            writer.Write(this.m_strKeywordsOr);
            writer.Write(this.m_strKeywordsNot);
            writer.Write(this.m_aryCategories.Count);

            // Categories are written in list order, which LoadFromTheFile restores.
            for (int i = 0; i < this.m_aryCategories.Count; ++i) {
                this.m_aryCategories[i].SaveToTheFile(writer);
            }

        } catch (Exception e) {
            return false;
        }

        return true;
    }


    /// <summary>
    /// ファイルから読み込む
    /// </summary>
    /// <param name="reader">ストリームリーダー</param>
    public bool LoadFromTheFile(BinaryReader reader)
    {
        try {
            int nVersion = reader.ReadInt32();

            // A version mismatch returns false before any field changes.
            if (nVersion != OBJ_VERSION) throw new ApplicationException();

            this.m_bChecked = reader.ReadBoolean();
            this.m_strKeywordsAnd = reader.ReadString();
            this.m_strKeywordsOr = reader.ReadString();
            this.m_strKeywordsNot = reader.ReadString();

            int nNumCategories = reader.ReadInt32();

            // Loaded categories are appended to the current list, which is not cleared first. A
            // failed category ends the load, and the entries read so far are kept.
            for (int i = 0; i < nNumCategories; ++i) {
                CSearchCategory pSearchCategory = new CSearchCategory();

                if (!pSearchCategory.LoadFromTheFile(reader))
                    throw new ApplicationException();

                this.m_aryCategories.Add(pSearchCategory);
            }

        } catch (Exception e) {
            return false;
        }

        return true;
    }


    /// <summary>
    /// カテゴリーを探す
    /// </summary>
    /// <param name="pSrchCat">カテゴリ情報オブジェクト</param>
    /// <returns>
    /// 見つかった場合はインデックス値
    /// 見つからなかった場合は-1
    /// </returns>
    protected int findCategory(CSearchCategory pSrchCat)
    {
        // Matching is by id only, the same rule that AddNewCategory and RemoveCategory use.
        for (int i = 0; i < this.m_aryCategories.Count; ++i) {
                
            if (pSrchCat.CategoryId() == this.m_aryCategories[i].CategoryId()) {
                return i;
            }
        }

        return -1;
    }


    #region IDisposable メンバ

    protected virtual void Dispose(bool bDisposing) 
    {
        // As in CYahooCategory, cleanup happens only on the disposing path.
        if (bDisposing) {
            // マネージリソースを解放する
            Terminate();
        }
    }

    public void Dispose() 
    {
		// オブジェクトの破棄してデストラクタが呼ばれないようにする
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}

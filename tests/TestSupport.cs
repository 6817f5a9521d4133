using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

// Windows Forms and the settings are shared by the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSupport
{
    // Settings of the tests' own company, a fresh application name each time.
    public static CMyRegistry NewRegistry()
    {
        return new CMyRegistry("ThimphuTests", Guid.NewGuid().ToString("N"));
    }

    public static string NewFolder()
    {
        string strFolder = Path.Combine(Path.GetTempPath(), "ThimphuTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(strFolder);
        return strFolder;
    }

    // A category as the service's answer describes it, read by the program's own parser.
    public static CYahooCategory Category(int nId, string strName, string strParentPath, params string[] aryItems)
    {
        string strXml = string.Format("<r><categoryID>{0}</categoryID><categoryName>{1}</categoryName>"
            + "<parentCategoryPath>{2}</parentCategoryPath><numOfAuctions>12345</numOfAuctions><c>", nId, strName, strParentPath);
        foreach (string strItem in aryItems)
            strXml += "<item>" + strItem + "</item>";
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(strXml + "</c></r>");
        CYahooCategory pCategory = new CYahooCategory(-1, null);
        CYahooCategory.BuildFromXmlDomNode("", doc.DocumentElement, pCategory, 0);
        return pCategory;
    }

    // Runs the window messages of this thread until the condition holds, as the program's loop would.
    public static void PumpUntil(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 30000, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    // Gives the next message box of this thread the answer, as the user's click would.
    public static void AnswerMessageBox(DialogResult answer)
    {
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += (sender, args) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Modal)
                {
                    timer.Dispose();
                    form.DialogResult = answer;
                    return;
                }
            }
        };
        timer.Start();
    }
}

// The search condition dialog with its protected steps opened for the tests.
class TestSearchSettingForm : Thimphu.SearchSettingForm
{
    public TestSearchSettingForm(CMyRegistry pRegistry, CSearchSetting pSetting) : base(pRegistry, pSetting)
    {
    }

    public TreeView Tree { get { return (TreeView)Controls.Find("m_treeCategory", true)[0]; } }

    public bool BulkFetchRunning { get { return 0 < m_aryRefreshCategories.Count; } }

    // The fetches the thread manager still holds; each goes once its completion is handled.
    public int Fetches
    {
        get
        {
            FieldInfo field = typeof(CYahooThreadManager).GetField("m_aryThreads", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((System.Collections.ICollection)field.GetValue(m_pThreads)).Count;
        }
    }

    // Selects the category and answers Yes to the button's question.
    public void BulkFetch(TreeNode pTreeNode)
    {
        Tree.SelectedNode = pTreeNode;
        TestSupport.AnswerMessageBox(DialogResult.Yes);
        myOnRefreshCategory();
    }

    public void Stop() { myOnStopComm(); }

    public void Reset(TreeNode pTreeNode)
    {
        Tree.SelectedNode = pTreeNode;
        TestSupport.AnswerMessageBox(DialogResult.Yes);
        myOnResetCategory();
    }

    public void PressOk() { myOnOK(); }

    // Opens the dialog on this thread, with the completions of the fetches posted back to it.
    public static TestSearchSettingForm Open(CMyRegistry pRegistry, string strFolder, CSearchSetting pSetting)
    {
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        pRegistry.WriteProfileString("MainSetting", "CategoryDataFolder", strFolder);
        TestSearchSettingForm form = new TestSearchSettingForm(pRegistry, pSetting);
        form.Show();
        Application.DoEvents();
        return form;
    }
}

// Starts the stand-in of the SOAP category service and sends the program's requests to it through
// the proxy setting.
public class StubFixture : IDisposable
{
    readonly Process m_process;

    public StubFixture()
    {
        string strDir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(strDir, "stubs")))
            strDir = Path.GetDirectoryName(strDir);
        ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + Path.Combine(strDir, "stubs", "soap_category_stub.py") + "\" 0");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        m_process = Process.Start(info);
        m_process.BeginErrorReadLine();
        string strLine = m_process.StandardOutput.ReadLine();
        WebRequest.DefaultWebProxy = new WebProxy(strLine.Substring(strLine.IndexOf("127.0.0.1")).Insert(0, "http://"));
    }

    public void Dispose()
    {
        m_process.Kill();
        m_process.Dispose();
    }
}

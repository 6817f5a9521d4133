/*
 * Keeps a category root and a search setting, loads the root from a file and saves it back, and
 * disposes both when disposed.
 */
using System;
using System.Windows.Forms;
using System.Web;

internal class CThimphuDoc : IDisposable
{
    protected String m_strCategoryFolder;
    protected CYahooCategory m_pRoot = new CYahooCategory(0, null);
    protected CSearchSetting m_pSearch = new CSearchSetting();

    public CThimphuDoc()
    {
    }
    public bool LoadDocument(String strFileName)
    {
        if (null != m_pRoot) m_pRoot.Dispose();
        m_pRoot = new CYahooCategory(-1, null);
        // A failed load falls back to a fresh root built with 0 instead of -1, and the method
        // still returns true.
        if (!CYahooCategory.LoadFromTheFile(strFileName, m_pRoot))
            m_pRoot = new CYahooCategory(0, null);
        return true;
    }
    public bool SaveDocument(String strFileName)
    {
        return CYahooCategory.SaveToTheFile(strFileName, m_pRoot) ? true : false;
    }
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (null != m_pRoot) m_pRoot.Dispose();
            if (null != m_pSearch) m_pSearch.Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

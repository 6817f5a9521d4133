/*
 * Keeps one scratch directory under the system temp path: the constructor creates it, and Dispose
 * or RemoveTempFolder deletes it. CreateTempFolder swaps in a fresh folder, and CreateTempFileName
 * builds names inside whichever folder is current.
 */
using System;

public class CTempFolderKeeper : IDisposable
{
    protected string m_strPrefix;
    protected string m_strTempFolder;
    protected int m_nFileNo;

    public CTempFolderKeeper(string strPrefix)
    {
        m_strPrefix = strPrefix;
        m_strTempFolder = "";
        m_nFileNo = 0;
        CreateTempFolder();
    }

    private void DeleteTempFolder()
    {
        if (0 < m_strTempFolder.Length)
        {
            Module1.DeleteFolder(m_strTempFolder);
            m_strTempFolder = "";
        }
    }
    public bool CreateTempFolder()
    {
        if (0 < m_strTempFolder.Length)
        {
            Module1.DeleteFolder(m_strTempFolder);
            m_strTempFolder = "";
        }
        // GetTempFileName creates an empty file with a unique name, so deleting it and making a
        // directory at that path reuses the name for the folder.
        string path = System.IO.Path.GetTempFileName();
        System.IO.File.Delete(path);
        System.IO.Directory.CreateDirectory(path);
        m_strTempFolder = path;
        return 0 != path.Length;
    }
    public void RemoveTempFolder()
    {
        if (0 < m_strTempFolder.Length)
        {
            Module1.DeleteFolder(m_strTempFolder);
            m_strTempFolder = "";
        }
    }
    public bool IsCreated()
    {
        return 0 != m_strTempFolder.Length;
    }
    public string GetFolder()
    {
        return m_strTempFolder;
    }
    public string CreateTempFileName(string strExt)
    {
        string path;
        do
        {
            DateTime now = DateTime.Now;
            // The name joins the current time with a counter taken modulo 10000, so the 10000th
            // call gives suffix 0000. No file is created here, and the loop only skips names that
            // already exist on disk.
            string fileName = String.Format("{0:D4}{1:D2}{2:D2}_{3:D2}{4:D2}{5:D2}_{6:D4}{7}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, ++m_nFileNo % 10000, strExt);
            path = System.IO.Path.Combine(m_strTempFolder, fileName);
        }
        while (System.IO.File.Exists(path));
        return path;
    }
    protected virtual void Dispose(bool disposing)
    {
        // When disposing is false, the folder is left in place.
        if (disposing)
        {
            if (0 < m_strTempFolder.Length)
            {
                Module1.DeleteFolder(m_strTempFolder);
                m_strTempFolder = "";
            }
        }
    }
    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}

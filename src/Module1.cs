using System;

public static class Module1
{
    /// <summary>
    /// Removes the folder with everything it holds; a folder that is already gone is no error.
    /// </summary>
    public static void DeleteFolder(string strFolder)
    {
        if (System.IO.Directory.Exists(strFolder))
            System.IO.Directory.Delete(strFolder, true);
    }
}

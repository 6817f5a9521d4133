using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

/// <summary>
/// Per-user settings under HKEY_CURRENT_USER\Software\company\application\section. Each call opens
/// and closes its own key, so the object holds nothing that needs disposing.
/// </summary>
public class CMyRegistry
{
	protected string m_strKeyPath;

	#region Constructor
	public CMyRegistry(string strCompany, string strApplication)
	{
		m_strKeyPath = "Software\\" + strCompany + "\\" + strApplication;
		return;
	}
	#endregion

	#region Values
	public int GetProfileInt(string strSection, string strEntry, int nDefault)
	{
		using ( RegistryKey pKey = Registry.CurrentUser.OpenSubKey( m_strKeyPath + "\\" + strSection ) )
		{
			// A missing key, a missing value or a value of another type gives the default.
			object pValue = ( null == pKey ) ? null : pKey.GetValue( strEntry );
			return ( pValue is int ) ? (int)pValue : nDefault;
		}
	}

	public void WriteProfileInt(string strSection, string strEntry, int nValue)
	{
		using ( RegistryKey pKey = Registry.CurrentUser.CreateSubKey( m_strKeyPath + "\\" + strSection ) )
		{
			pKey.SetValue( strEntry, nValue, RegistryValueKind.DWord );
		}
		return;
	}

	public string GetProfileString(string strSection, string strEntry, string strDefault)
	{
		using ( RegistryKey pKey = Registry.CurrentUser.OpenSubKey( m_strKeyPath + "\\" + strSection ) )
		{
			object pValue = ( null == pKey ) ? null : pKey.GetValue( strEntry );
			return ( pValue is string ) ? (string)pValue : strDefault;
		}
	}

	public void WriteProfileString(string strSection, string strEntry, string strValue)
	{
		using ( RegistryKey pKey = Registry.CurrentUser.CreateSubKey( m_strKeyPath + "\\" + strSection ) )
		{
			pKey.SetValue( strEntry, strValue, RegistryValueKind.String );
		}
		return;
	}
	#endregion

	#region Window Layout
	/// <summary>
	/// With nothing saved the window gets defaultSize, and an empty defaultSize keeps the designed
	/// size; the position is then left to Windows Forms.
	/// </summary>
	public void LoadFormPosition(string strName, Form pForm, Size defaultSize)
	{
		int nWidth = GetProfileInt( strName, "Width", defaultSize.Width );
		int nHeight = GetProfileInt( strName, "Height", defaultSize.Height );
		if ( 0 < nWidth && 0 < nHeight )
		{
			pForm.Size = new Size( nWidth, nHeight );
		}

		int nLeft = GetProfileInt( strName, "Left", int.MinValue );
		int nTop = GetProfileInt( strName, "Top", int.MinValue );
		if ( int.MinValue != nLeft && int.MinValue != nTop )
		{
			pForm.StartPosition = FormStartPosition.Manual;
			pForm.Location = new Point( nLeft, nTop );
		}
		return;
	}

	public void SaveFormPosition(string strName, Form pForm)
	{
		// A minimized or maximized window keeps its normal bounds for the next start.
		Rectangle rect = ( FormWindowState.Normal == pForm.WindowState ) ? pForm.Bounds : pForm.RestoreBounds;
		WriteProfileInt( strName, "Left", rect.Left );
		WriteProfileInt( strName, "Top", rect.Top );
		WriteProfileInt( strName, "Width", rect.Width );
		WriteProfileInt( strName, "Height", rect.Height );
		return;
	}

	public void LoadListViewColumnWidth(string strName, ListView pListView)
	{
		for ( int n=0; n<pListView.Columns.Count; n ++ )
		{
			pListView.Columns[n].Width = GetProfileInt( strName, "Column" + n, pListView.Columns[n].Width );
		}
		return;
	}

	public void SaveListViewColumnWidth(string strName, ListView pListView)
	{
		for ( int n=0; n<pListView.Columns.Count; n ++ )
		{
			WriteProfileInt( strName, "Column" + n, pListView.Columns[n].Width );
		}
		return;
	}
	#endregion
}

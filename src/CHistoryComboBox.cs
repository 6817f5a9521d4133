using System;
using System.Collections.Generic;
using System.Windows.Forms;

/// <summary>
/// Keeps the drop-down list of one combo box as a history in the settings, under the section named
/// strName: newest first, no repeats, at most nMaxCount entries.
/// </summary>
public class CHistoryComboBox
{
	protected ComboBox m_pComboBox;
	protected CMyRegistry m_pRegistry;
	protected string m_strName;
	protected int m_nMaxCount;

	#region Constructor
	/// <summary>
	/// The last argument is taken as the dialog passes it (false); nothing here depends on it.
	/// </summary>
	public CHistoryComboBox(ComboBox pComboBox, CMyRegistry pRegistry, string strName, int nMaxCount, bool bOption)
	{
		m_pComboBox = pComboBox;
		m_pRegistry = pRegistry;
		m_strName = strName;
		m_nMaxCount = nMaxCount;
		return;
	}
	#endregion

	/// <summary>
	/// Fills the drop-down list; with bSetText the newest entry also becomes the text.
	/// </summary>
	public void LoadHistory(bool bSetText)
	{
		m_pComboBox.Items.Clear();
		for ( int n=0; n<m_nMaxCount; n ++ )
		{
			string strItem = m_pRegistry.GetProfileString( m_strName, n.ToString(), "" );
			if ( 0 == strItem.Length )
			{
				break;
			}
			m_pComboBox.Items.Add( strItem );
		}

		if ( bSetText && 0 < m_pComboBox.Items.Count )
		{
			m_pComboBox.Text = (string)m_pComboBox.Items[0];
		}
		return;
	}

	/// <summary>
	/// Writes the drop-down list back; with bAddText a non-empty text goes first and an older copy
	/// of it is dropped.
	/// </summary>
	public void SaveHistory(bool bAddText)
	{
		List<string> aryHistory = new List<string>();
		if ( bAddText && 0 < m_pComboBox.Text.Length )
		{
			aryHistory.Add( m_pComboBox.Text );
		}
		foreach ( object pItem in m_pComboBox.Items )
		{
			string strItem = pItem.ToString();
			if ( aryHistory.Count < m_nMaxCount && 0 < strItem.Length && !aryHistory.Contains( strItem ) )
			{
				aryHistory.Add( strItem );
			}
		}

		for ( int n=0; n<aryHistory.Count; n ++ )
		{
			m_pRegistry.WriteProfileString( m_strName, n.ToString(), aryHistory[n] );
		}
		// An empty entry ends the list, so older entries behind it are not read back.
		if ( aryHistory.Count < m_nMaxCount )
		{
			m_pRegistry.WriteProfileString( m_strName, aryHistory.Count.ToString(), "" );
		}
		return;
	}
}

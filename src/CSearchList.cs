/*
 * Keeps search settings in step with a ListView. Each row's Tag holds the setting it shows, and
 * m_arySettings holds those same objects. Adding copies the caller's setting, and editing copies
 * into the existing one, so the caller's objects are never stored. Sub-items 1-4 show the three
 * keyword sets and the categories. Save writes a version, a count and then each setting; Load
 * rejects any other version. m_bCheckedByMe stops OnChangeItemChecked while the code sets check
 * boxes itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

public class CSearchList : IDisposable
{
	protected ListView m_pListView;
	protected readonly List<CSearchSetting> m_arySettings;
	
	protected bool m_bCheckedByMe;

	/// <summary>
	/// Written first by SaveToTheFile; LoadFromTheFile rejects any other value.
	/// </summary>
	protected static int OBJ_VERSION = 100;
	
	#region Constructor
	public CSearchList(ListView pListView) : base()
	{
		m_pListView = pListView;
		m_arySettings = new List<CSearchSetting>();
		m_bCheckedByMe = false;
		return;
	}
	#endregion

	public bool SaveToTheFile(BinaryWriter writer)
	{
		try
		{
			int nObjVersion = OBJ_VERSION;
			writer.Write(nObjVersion);
			
			writer.Write( m_arySettings.Count );
			for ( int n=0; n<m_arySettings.Count; n ++ )
			{
				m_arySettings[n].SaveToTheFile( writer );
			}
		}
		catch ( Exception )
		{
			// A write that fails partway can leave partial data in the writer.
			return false;
		}

		return true;
	}
	
	public bool LoadFromTheFile(BinaryReader reader)
	{
		// The old list is cleared first, and again on failure, so a failed load leaves it empty.
		ResetSearchList();

		CSearchSetting pSetting;
		try
		{
			// Object version.
			if ( reader.ReadInt32() != OBJ_VERSION )
			{
				throw new ApplicationException();
			}
		
			// Define the array size.
			int nArraySize = reader.ReadInt32();

			// A zero or negative count loads nothing and still succeeds.
			for ( int n=0; n<nArraySize; n ++ )
			{
				pSetting = new CSearchSetting();
				if ( !pSetting.LoadFromTheFile(reader) )
				{
					throw new ApplicationException();
				}
				m_arySettings.Add( pSetting );
			}
		}
		catch ( Exception)
		{
			ResetSearchList();
			return false;
		}

		// Rows are added only after every setting has loaded, so a failed load shows no
		// half-loaded rows.
		for ( int n=0; n<m_arySettings.Count; n ++ )
		{
			addNewListItem( m_arySettings[n] );
		}

		return true;
	}

	public void ResetSearchList()
	{
		m_pListView.Items.Clear();
		
		for ( int n=0; n<m_arySettings.Count; n ++ )
		{
			IDisposable pObj = m_arySettings[n];
			if ( null != pObj )
			{
				pObj.Dispose();
			}
		}
		
		m_arySettings.Clear();

		return;
	}
	
	public int GetSelectedOneIndex()
	{
		// Returns the first selected index, or -1 when nothing is selected.
		foreach ( int nIndex in m_pListView.SelectedIndices )
		{
			return nIndex;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Appends to the caller's list and returns that list's total count, which includes any items
	/// it already held.
	/// </summary>
	public int GetCheckedSearchLists(List<CSearchSetting> aryCheckedItems)
	{
		foreach ( ListViewItem pLvItem in m_pListView.CheckedItems )
		{
			CSearchSetting pSetting = (CSearchSetting)pLvItem.Tag;
			aryCheckedItems.Add( pSetting );
		}
		
		return aryCheckedItems.Count;
	}
	
	/// <summary>
	/// The index is a ListView row; the setting is read from that row's Tag.
	/// </summary>
	public CSearchSetting GetSearchSetting(int nIxList)
	{
		return (CSearchSetting)m_pListView.Items[ nIxList ].Tag;
	}
	
	public void AddSearchSetting(CSearchSetting pSettingNew)
	{
		CSearchSetting pNew = new CSearchSetting();
		pSettingNew.CopyTo( pNew );
		
		m_arySettings.Add( pNew );
		addNewListItem( pNew );

		return;
	}
	
	public void SetSearchSetting(int nIxList, CSearchSetting pSettingNew)
	{
		CSearchSetting pDest = (CSearchSetting)m_pListView.Items[ nIxList ].Tag;

		pSettingNew.CopyTo( pDest );
		
		updateListItem( nIxList );

		return;
	}

	public void DeleteSelectedItems()
	{
		ListView.SelectedIndexCollection pIndices = m_pListView.SelectedIndices;
		// Goes from the last selected index down, so removing a row does not shift the indices
		// still to be handled.
		for ( int n=pIndices.Count-1; 0<=n; n -- )
		{
			int nIxList = pIndices[ n ];

			CSearchSetting pSetting = (CSearchSetting)m_pListView.Items[nIxList].Tag;
			// Matched by reference, so with duplicate settings the item's own one is removed from
			// the array.
			int nIxSetting = findSetting( pSetting );

			// Really delete it.
			m_arySettings.RemoveAt( nIxSetting );
			m_pListView.Items.RemoveAt( nIxList );
		}
		
		return;
	}
	
	/// <summary>
	/// Copies the check box state of every row into its setting; this is skipped while
	/// m_bCheckedByMe is set.
	/// </summary>
	public void OnChangeItemChecked()
	{
		if ( !m_bCheckedByMe )
		{
			for ( int n=0; n<m_pListView.Items.Count; n ++ )
			{
				ListViewItem pLvItem = m_pListView.Items[ n ];
				CSearchSetting pSetting = (CSearchSetting)pLvItem.Tag;

				pSetting.SetCheck( pLvItem.Checked );
			}
		}
		
		return;
	}
	
	/// <summary>
	/// Returns -1 when the object is not in the array.
	/// </summary>
	protected int findSetting(CSearchSetting pSetting)
	{
		for ( int n=0; n<m_arySettings.Count; n ++ )
		{
			if ( object.ReferenceEquals( pSetting, m_arySettings[n] ) )
			{
				return n;
			}
		}

		return -1;
	}
	
	protected void addNewListItem(CSearchSetting pSetting)
	{
		// The earlier flag is saved and restored, so the nested call into updateListItem does not
		// clear it too early.
		bool bCheckedByMe = m_bCheckedByMe;
		m_bCheckedByMe = true;

		ListViewItem pLvItem = new ListViewItem("");
		pLvItem.Tag = pSetting;

		// A new item has one sub-item, the item text, so four empty ones are added to give indices
		// 0-4 for updateListItem.
		if ( pLvItem.SubItems.Count < 5 )
		{
			do {
				pLvItem.SubItems.Add( "" );
			} while ( pLvItem.SubItems.Count < 5 );
		}

		m_pListView.Items.Add( pLvItem );
		updateListItem( m_pListView.Items.Count - 1 );

		m_bCheckedByMe = bCheckedByMe;
	}
	
	protected void updateListItem(int nIxList)
	{
		bool bCheckedByMe = m_bCheckedByMe;
		m_bCheckedByMe = true;

		ListViewItem pLvItem = m_pListView.Items[ nIxList ];
		CSearchSetting pSetting = (CSearchSetting)pLvItem.Tag;

		pLvItem.SubItems[1].Text = pSetting.GetKeywordsAnd();
		pLvItem.SubItems[2].Text = pSetting.GetKeywordsOr();
		pLvItem.SubItems[3].Text = pSetting.GetKeywordsNot();
		pLvItem.SubItems[4].Text = pSetting.GetDispCategories();

		// Setting Checked raises the check event; m_bCheckedByMe makes OnChangeItemChecked ignore
		// it.
		pLvItem.Checked = pSetting.IsChecked();

		m_bCheckedByMe = bCheckedByMe;
	}

	#region Destructor pattern
	protected virtual void Dispose(bool disposing)
	{
		if ( disposing )
		{
			ResetSearchList();
		}
		else
		{
			// dtor should not access any managed objects.
		}

		return;
	}
	#endregion
	
	#region IDisposable Members
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
	#endregion
}

using System;
using System.ComponentModel;
using System.Collections.Generic;

/// <summary>
/// Tracks running category-loading threads so they can be cancelled together and disposed when they
/// end.
/// </summary>
public class CYahooThreadManager : IDisposable
{
	protected List<CYahooSoapThread> m_aryThreads;

	protected ProgressChangedEventHandler m_onProgressChanged;
	protected RunWorkerCompletedEventHandler m_onRunWorkerComplete;

	#region Constructor
	public CYahooThreadManager() : base()
	{
		m_aryThreads = new List<CYahooSoapThread>();
		m_onProgressChanged = null;
		m_onRunWorkerComplete = null;
		return;
	}
	#endregion
	
	#region Event Hanler Registrations
	public void SetOnProgressChangedHandler(ProgressChangedEventHandler onProgressChanged)
	{
		m_onProgressChanged = onProgressChanged;
		
		return;
	}
	public void SetOnRunWorkerComplateHandler(RunWorkerCompletedEventHandler onRunWorkerComplete)
	{
		m_onRunWorkerComplete = onRunWorkerComplete;
		
		return;
	}
	#endregion
	
	/// <summary>
	/// Returns false without starting anything when the category is already loaded or a load is in
	/// progress, so each category is fetched at most once at a time.
	/// </summary>
	public bool BeginYahooSoapThread(CYahooCategory pCategory, int nRootCategoryId)
	{
		if ( pCategory.IsComplete() )
		{
			return false;
		}
		if ( pCategory.IsDoing() )
		{
			return false;
		}

		CYahooSoapThread pThread = new CYahooSoapThread(pCategory.CategoryId(),
														pCategory.GetParentIdPath(),
														nRootCategoryId );
	
		// Handlers must be set before this call; ones set later reach only threads started
		// afterwards.
		pThread.AddOnProgressChangedHandler(m_onProgressChanged);
		pThread.AddOnRunWorkerComplateHandler(m_onRunWorkerComplete);
		
		// Add to our thread registry.
		m_aryThreads.Add( pThread );

		// Add to the category registry.
		pCategory.OnBeginThread( pThread );
			
		// Start it!
		pThread.BeginTheThread();
		
		return true;
	}
	
	// Be sure that this method is called for all ended threads.
	// DO NOT call this method, while "CancelAllThread".
	public void OnEndYahooSoapThread(CYahooSoapThread pThread)
	{
		// Removes the thread from the list and disposes it; a thread not in the list is left
		// undisposed.
		for ( int n=0; n<m_aryThreads.Count; n ++ )
		{
			if ( object.ReferenceEquals( pThread, m_aryThreads[n] ) )
			{
				m_aryThreads.RemoveAt( n );
				
				if ( null != pThread )
				{
					pThread.Dispose();
				}
				
				break;
			}
		}
		
		return;
	}
	
	public void CancelAllThread()
	{
		// Modifying the list while this loop runs throws, hence the rule against ending threads
		// during it.
		foreach ( CYahooThreadBase pThread in m_aryThreads )
		{
			pThread.CancelThread();
		}
		
		return;
	}
	
	#region Destructor pattern
	protected virtual void Dispose(bool disposing)
	{
		if ( disposing )
		{
			// Threads still registered are cancelled and disposed with the manager.
			foreach ( CYahooThreadBase pThread in m_aryThreads )
			{
				pThread.CancelThread();
				pThread.Dispose();
			}
			m_aryThreads.Clear();
		}
		else
		{
			// Native object cleanup only.
			// Release only un-managed objects and memory.
			
			// Don't touch managed objects.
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

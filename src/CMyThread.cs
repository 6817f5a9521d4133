/*
 * Base class for jobs run on a BackgroundWorker. A subclass supplies myThreadBody, BeginTheThread
 * starts the worker, and myThreadEntry runs the body on the worker thread at below-normal
 * priority. An exception from the body is not rethrown; it becomes an error flag and message.
 * Completion handlers get this object as e.Result, so they can read IsError and IsCanceled.
 * Cancellation only sets a request that the body or a subclass must act on.
 */
using System;
using System.ComponentModel;
using System.Threading;

public abstract class CMyThread : IDisposable
{
	protected BackgroundWorker m_worker;
	protected int m_nTimeout;
	protected bool m_bCanceled;
	protected bool m_bError;
	protected string m_strErrMsg;

	#region Constructor
	public CMyThread()
	{
		m_worker = new BackgroundWorker();
		// In milliseconds; CYahooThreadBase uses it as the web request timeout.
		m_nTimeout = 10000;
		m_bCanceled = false;
		m_bError = false;
		m_strErrMsg = "";

		m_worker.WorkerReportsProgress = true;
		m_worker.WorkerSupportsCancellation = true;
		m_worker.DoWork += new DoWorkEventHandler(myThreadEntry);

		return;
	}
	#endregion

	#region Execution
	public void BeginTheThread()
	{
		// BackgroundWorker throws if RunWorkerAsync is called while the worker is still busy, so
		// each object runs one job at a time.
		m_worker.RunWorkerAsync( this );
		return;
	}
	#endregion

	#region Event Handler Registration
	public void AddOnProgressChangedHandler(ProgressChangedEventHandler onProgressChanged)
	{
		m_worker.ProgressChanged += onProgressChanged;
		return;
	}
	public void AddOnRunWorkerComplateHandler(RunWorkerCompletedEventHandler onRunWorkerComplete)
	{
		m_worker.RunWorkerCompleted += onRunWorkerComplete;
		return;
	}
	#endregion

	public virtual void CancelThread()
	{
		m_worker.CancelAsync();
		return;
	}

	#region Query the Result
	public bool IsError()
	{
		return m_bError;
	}
	
	public bool IsCanceled()
	{
		return m_bCanceled;
	}
	#endregion

	protected abstract void myThreadBody(object sender, DoWorkEventArgs e);
	
	protected void myThreadEntry(object sender, DoWorkEventArgs e)
	{
		// Thread priority.
		Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
		
		// Thread body.
		try
		{
			// Any exception stops here, so the completed handler still runs and e.Result is still
			// set.
			myThreadBody( sender, e );
		}
		catch ( Exception ex )
		{
			m_bError = true;
			m_strErrMsg = ex.Message;
		}

		// Checked after the body ends, so a cancelled job that also threw has both the error flag
		// and the cancel flag set.
		if ( m_worker.CancellationPending )
		{
			m_bCanceled = true;
		}

		// Return object.
		e.Result = this;

		return;
	}

	#region Destructor pattern
	protected virtual void Dispose(bool disposing)
	{
		if ( disposing )
		{
			if ( null != m_worker )
				m_worker.Dispose();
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

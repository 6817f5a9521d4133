using System;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;

public abstract class CYahooThreadBase : CMyThread
{
	protected WebRequest m_pRequest;

	#region Constructor
	public CYahooThreadBase()
	{
		m_pRequest = null;
		return;
	}
	#endregion

	/// <summary>
	/// Aborting the request makes a blocking GetResponse or read fail at once instead of waiting
	/// for the timeout. The cancellation is marked before that, so the failing thread already
	/// counts as cancelled rather than as a communication error.
	/// </summary>
	public override void CancelThread()
	{
		base.CancelThread();
		// Read once, as doPost may clear the field on the worker thread meanwhile.
		WebRequest pRequest = m_pRequest;
		if ( null != pRequest )
		{
			pRequest.Abort();
		}
		return;
	}

	/// <summary>
	/// Errors set m_bError and return whatever was received, which is an empty string if nothing
	/// arrived; callers must check IsError.
	/// </summary>
	protected string doPost(string strUrl,
							string strContentType,
							string strPostData,
							Encoding encoding)
	{
		// Only one request per thread is expected at a time; a leftover one is disposed before
		// being replaced.
		if ( null != m_pRequest )
		{
			if ( m_pRequest is IDisposable )
			{
				((IDisposable)m_pRequest).Dispose();
			}
			// Assertion for a bug.
			System.Diagnostics.Debug.Assert(false);
		}
		

		// Create the web request.
		m_pRequest = WebRequest.Create( strUrl );
		m_pRequest.Timeout = m_nTimeout;
		m_pRequest.Method = "POST";
		m_pRequest.ContentType = strContentType;


		byte[] aryReceived = new byte[ 0 ];

		try
		{
			// Post.
			byte[] aryPostData = encoding.GetBytes( strPostData );
			Stream pStreamOut = m_pRequest.GetRequestStream();
			pStreamOut.Write( aryPostData, 0, aryPostData.Length );
			pStreamOut.Close();
	
			// Receive.
			BinaryReader pStreamIn = new BinaryReader( ((HttpWebResponse)m_pRequest.GetResponse()).GetResponseStream() );
			byte[] aryData;
			while ( true )
			{
				// Reads in chunks until a zero-length read marks end of stream; each chunk is
				// appended to the collected bytes.
				aryData = pStreamIn.ReadBytes( 8192 );
				if ( 0 == aryData.Length )
				{
					pStreamIn.Close();
					break;
				}
				
				aryReceived = CArrayUtil.Concat( aryReceived, aryData );
			}
		}
		catch ( Exception ex )
		{
			m_bError = true;
			m_strErrMsg = ex.Message;
		}

		if ( m_pRequest is IDisposable )
		{
			((IDisposable)m_pRequest).Dispose();
		}
		// Cleared so a later CancelThread does not abort a finished request.
		m_pRequest = null;
		
		// Decodes with the same encoding used for the post body, which assumes the response uses
		// that charset too.
		return encoding.GetString( aryReceived );
	}

	#region Destructor pattern
	protected override void Dispose(bool disposing)
	{
		if ( disposing )
		{
			try
			{
				if ( m_pRequest is IDisposable )
				{
					((IDisposable)m_pRequest).Dispose();
				}
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
		
		return;
	}
	#endregion
}

/*
 * Fetches one category with a SOAP getCategory call and keeps the raw XML. It then parses the XML
 * into a CYahooCategory tree under a root with id -1. The category id, its parent id path and the
 * root id go with the job, so the completion handler can tell where the result belongs. The parsed
 * tree is owned here and disposed with the thread.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Text;

public class CYahooSoapThread : CYahooThreadBase
{
	protected int m_nRootCategoryId;
	protected int m_nCategoryId;
	protected int[] m_aryParentIdPath;
	
	protected string m_strXmlData;
	protected CYahooCategory m_pCategory;

	#region Constructor
	/// <summary>
	/// nRootCategoryId is -1 for a single fetch, else the top category of a bulk fetch.
	/// </summary>
	public CYahooSoapThread(int nCategoryId, int[] aryParentIdPath, int nRootCategoryId)
	{
		m_nCategoryId = nCategoryId;
		m_aryParentIdPath = aryParentIdPath;
		m_nRootCategoryId = nRootCategoryId;
		m_strXmlData = "";
		m_pCategory = null;
		return;
	}
	#endregion

	public int GetRootCategoryId()
	{
		return m_nRootCategoryId;
	}
	public int GetCategoryId()
	{
		return m_nCategoryId;
	}
	public int[] GetParentIdPath()
	{
		return m_aryParentIdPath;
	}
	
	public string GetResult()
	{
		return m_strXmlData;
	}
	public CYahooCategory GetResultCategory()
	{
		return m_pCategory;
	}
	
	/// <summary>
	/// Example: parent path [1, 5] and category 9 give [1, 5, 9].
	/// </summary>
	public int[] GetFullCategoryIdPath()
	{
		// Resize copies into a new array, so the parent path itself is left as it is.
		int[] aryIdPath = m_aryParentIdPath;
		System.Array.Resize<int>( ref aryIdPath, m_aryParentIdPath.Length + 1 );
		aryIdPath[ m_aryParentIdPath.Length ] = m_nCategoryId;

		return aryIdPath;
	}
	
	protected override void myThreadBody(object sender, DoWorkEventArgs e)
	{
		m_strXmlData = getXmlData(m_nCategoryId);
		
		// Parsing is done only when doPost flagged no error for the request.
		if ( !m_bError )
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.LoadXml( m_strXmlData );
			}
			catch ( Exception ex )
			{
				m_bError = true;
				m_strErrMsg = ex.Message;
			}
			
			// Each object runs myThreadBody only once, so no tree should exist yet.
			System.Diagnostics.Debug.Assert( null == m_pCategory );
			m_pCategory = new CYahooCategory( -1, null );

			XmlElement root = doc.DocumentElement;
			CYahooCategory.BuildFromXmlDomNode("", root, m_pCategory, 0);
		}
		
		return;
	}

	protected string getXmlData(int nCategoryId)
	{
		string format = 
			"<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n\r\n" +
			"<SOAP-ENV:Envelope  xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n" +
			" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\n" +
			" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\n" +
			" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\"\r\n" + 
			" xmlns:ns4=\"urn:yahoo:jp:auction:soap\"\r\n" +
			" SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">\r\n" +
			"<SOAP-ENV:Body>\r\n\r\n" +
			"<ns4:getCategory>\r\n" +
			"<categoryID xsi:type=\"xsd:string\">__CATEGORY_ID__</categoryID>" +
			"</ns4:getCategory>\r\n" +
			"</SOAP-ENV:Body>\r\n" +
			"</SOAP-ENV:Envelope>\r\n";
		// The id is a decimal integer, so it is inserted by plain replacement with no XML
		// escaping.
		string data = format.Replace("__CATEGORY_ID__", nCategoryId.ToString());
	
		// The body is encoded as UTF-8 to match both the XML declaration and the content type.
		string strResponse = doPost( "http://soap.auctions.yahoo.co.jp/AuctionSOAP/V1",
									"text/xml; charset=utf-8",
									data,
									System.Text.Encoding.UTF8);

		return strResponse;

	}
	
	protected bool debugSaveResponse(string strXmlData)
	{
		return true;
	}
		
	#region Destructor pattern
	/// <summary>
	/// The category tree is disposed first; base disposal runs in finally, so the worker is
	/// released even if that step throws.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if ( disposing )
		{
			try
			{
				if ( null != m_pCategory )
					m_pCategory.Dispose();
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

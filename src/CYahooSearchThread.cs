/*
 * Background job that posts one keyword search to the auction search endpoint as an EUC-JP form.
 * It sends the all, any and exclude keyword sets plus a category id, and keeps the decoded
 * response text in m_strResult. Request failures are recorded by doPost in the base class.
 */
using System.ComponentModel;
using System.Text;

public class CYahooSearchThread : CYahooThreadBase
{
	protected int m_nCategoryId;
	protected string m_strKeywordsAnd;
	protected string m_strKeywordsOr;
	protected string m_strKeywordsNot;
	
	protected string m_strResult;

	protected override void myThreadBody(object sender, DoWorkEventArgs e)
	{
		m_strResult = doSearch( m_nCategoryId,
								m_strKeywordsAnd,
								m_strKeywordsOr,
								m_strKeywordsNot );

		return;
	}
	
	protected string doSearch(int nCategoryId,
								string strKeywordsAnd,
								string strKeywordsOr,
								string strKeywordsNot)
	{
		// Keywords are URL-encoded in EUC-JP, so characters such as & or = stay inside their field.
		string postData = string.Format( "p={0}" + 
										"&orp={1}" +
										"&norp={2}" +
										"&alocale=0jp&acc=jp&other_cat={3}",
										System.Web.HttpUtility.UrlEncode( strKeywordsAnd, Encoding.GetEncoding("euc-jp") ),
										System.Web.HttpUtility.UrlEncode( strKeywordsOr, Encoding.GetEncoding("euc-jp") ),
										System.Web.HttpUtility.UrlEncode( strKeywordsNot, Encoding.GetEncoding("euc-jp") ),
										nCategoryId );

		// The same encoding is passed to doPost, which encodes the body with it and decodes the
		// response with it.
		Encoding encoding = System.Text.Encoding.GetEncoding("euc-jp");
	
		return doPost( "http://search.auctions.yahoo.co.jp/jp/search/auc",
					"application/x-www-form-urlencoded; charset=euc-jp",
					postData,
					encoding );
	}
	
	#region Destructor pattern
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
		return;
	}
	#endregion
}

/*
 * Writes a whole HTML page, encoded as EUC-JP, to the given stream: a fixed head and header row,
 * then rows for each search setting in list order, then the closing tags. writeOneSetting writes
 * one row for each category of a setting, so a setting with no categories adds nothing. The first
 * row of a setting also holds a cell that spans all its rows and describes its keywords. Every row
 * links to the auction search, with the keywords URL-encoded as EUC-JP bytes and with that row's
 * category id. Text shown in cells passes through encodeForHtml.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Web;

public class CHtmlBuilder
{
	public static void BuildSearchPortal(FileStream outStream, List<CSearchSetting> arySettings)
	{
		// This one encoding is used for the page bytes, matches the charset in the meta tag, and
		// is the byte form that the link queries are URL-encoded from.
		Encoding encEuc = System.Text.Encoding.GetEncoding("euc-jp");

		string strHtml =
		"<html>\r\n" + 
		"<head>\r\n" + 
		"<meta http-equiv=\"Content-Type\" content=\"text/html; charset=EUC-JP\">\r\n" + 
		"<title>Thimphu</title>\r\n\r\n" + 
		"<style type=\"text/css\">\r\n" + 
		"\t.search_table\r\n" + 
		"\t{\r\n" + 
		"\t    border-style:solid; border-width:1px; border-color:teal;\r\n" + 
		"\t    padding:10px; margin:6px; vertical-align:top;\r\n" + 
		"\t}\r\n" + 
		"</style>\r\n\r\n" + 
		"</head>\r\n" + 
		"<body>\r\n\r\n" + 
		"<table>\r\n\r\n" + 
		"<tr>\r\n" + 
		"\t<td>\r\n" + 
		"\t\tキーワード\r\n" + 
		"\t</td>\r\n" + 
		"\t<td>\r\n" + 
		"\t\tカテゴリ\r\n" + 
		"\t</td>\r\n" + 
		"\t<td>\r\n" + 
		"\t\t\r\n" + 
		"\t</td>\r\n" + 
		"</tr>\r\n";
	
		byte[] aryData = encEuc.GetBytes( strHtml );
		outStream.Write( aryData, 0, aryData.Length );
		
		// Rows come out in the same order as the list, because each setting's bytes go straight to
		// the stream.
		for ( int n=0; n<arySettings.Count; n ++ )
		{
			CSearchSetting pSetting = arySettings[n];
			
			writeOneSetting( outStream, pSetting, encEuc );
		}

		string strTailer =
			"</table>\r\n" +
			"</body>\r\n" + 
			"</html>\r\n";

		aryData = encEuc.GetBytes( strTailer );
		outStream.Write( aryData, 0, aryData.Length );
	}
	
	protected static void writeOneSetting(FileStream outStream, CSearchSetting pSetting, Encoding encEuc)
	{
		// Placeholders: {0} category cell, {1}-{3} encoded keyword sets, {4} category id, {5}
		// keyword description, {6} rowspan, which is the setting's category count.
		string format = 
			"<tr>\r\n" + 
			"\t<td rowspan=\"{6}\" class=\"search_table\">\r\n" + 
			"\t\t{5}\r\n" + 
			"\t<br>\r\n" + 
			"\t</td>\r\n\r\n" + 
			"\t<td class=\"search_table\">\r\n" + 
			"\t\t{0}\r\n" + 
			"\t</td>\r\n\r\n" + 
			"\t<td style=\"vertical-align:top;\">\r\n" + 
			"\t\t<a href=\"http://search.auctions.yahoo.co.jp/jp/search/auc?p={1}&orp={2}&norp={3}&alocale=0jp&acc=jp&which_cat=other_cat&other_cat={4}\">" + 
			"\t\tこの条件で検索\t\t</a>\r\n" + 
			"\t</td>\r\n" + 
			"</tr>\r\n";
			
		// Rows after the first leave out the keyword cell, because the first row's rowspan cell
		// already covers them.
		string format2 = 
			"<tr>\r\n" + 
			"\t<td class=\"search_table\">\r\n" + 
			"\t\t{0}\r\n" + 
			"\t</td>\r\n\r\n" + 
			"\t<td style=\"vertical-align:top;\">\r\n" + 
			"\t\t<a href=\"http://search.auctions.yahoo.co.jp/jp/search/auc?p={1}&orp={2}&norp={3}&alocale=0jp&acc=jp&which_cat=other_cat&other_cat={4}\">" + 
			"\t\tこの条件で検索\t\t</a>\r\n" + 
			"\t</td>\r\n" + 
			"</tr>\r\n";


		// Built once per setting and placed only in the first row's spanning cell; keyword sets
		// that are empty add no line.
		string strK = "";
		
		if ( 0 < pSetting.GetKeywordsAnd().Length )
		{
			strK += string.Format( "「<strong>{0}</strong>」全てを含む<br>\r\n", encodeForHtml(pSetting.GetKeywordsAnd()) );
		}
		if ( 0 < pSetting.GetKeywordsOr().Length )
		{
			strK += string.Format( "「<strong>{0}</strong>」いずれかを含む<br>\r\n", encodeForHtml(pSetting.GetKeywordsOr()) );
		}
		if ( 0 < pSetting.GetKeywordsNot().Length )
		{
			strK += string.Format( "「<strong>{0}</strong>」を含まない<br>\r\n", encodeForHtml(pSetting.GetKeywordsNot()) );
		}

		for ( int n=0; n<pSetting.NumCategories(); n ++ )
		{
			// Example: parent path "A > B" and name "C" yield "A &gt; B &gt; <strong>C</strong>".
			string strP = string.Format( "{0} &gt; <strong>{1}</strong><br>\r\n", 
										encodeForHtml( pSetting.GetParentCategoryPath(n) ),
										encodeForHtml( pSetting.GetCategoryName(n) ) );

			string strHtml;
			
			// Example: a setting with 3 categories writes one row from format with rowspan="3",
			// then two rows from format2.
			if ( 0 == n )
			{
				strHtml = string.Format( format,
										strP,
										System.Web.HttpUtility.UrlEncode(encEuc.GetBytes( pSetting.GetKeywordsAnd())),
										System.Web.HttpUtility.UrlEncode(encEuc.GetBytes( pSetting.GetKeywordsOr())),
										System.Web.HttpUtility.UrlEncode(encEuc.GetBytes( pSetting.GetKeywordsNot())),
										pSetting.GetCategoryId(0),
										strK,
										pSetting.NumCategories() );
			}
			else
			{
				strHtml = string.Format( format2,
										strP,
										System.Web.HttpUtility.UrlEncode(encEuc.GetBytes( pSetting.GetKeywordsAnd())),
										System.Web.HttpUtility.UrlEncode(encEuc.GetBytes( pSetting.GetKeywordsOr())),
										System.Web.HttpUtility.UrlEncode(encEuc.GetBytes( pSetting.GetKeywordsNot())),
										pSetting.GetCategoryId(n) );
			}
			
			byte[] aryData = encEuc.GetBytes( strHtml );
			outStream.Write( aryData, 0, aryData.Length );
		}

		return;
	}
	
	/// <summary>
	/// The ampersand is replaced first so the entities added later are not escaped again; for
	/// example "&lt;" becomes "&amp;lt;", not "&amp;amp;lt;".
	/// </summary>
	protected static string encodeForHtml(string strText)
	{
		strText = strText.Replace( "&", "&amp;" );
		strText = strText.Replace( "<", "&lt;" );
		strText = strText.Replace( ">", "&gt;" );
		strText = strText.Replace( "\"", "&quot;" );
		return strText;
	}
	
	protected static string encodeForUrl(string strText, Encoding encoding)
	{
		return HttpUtility.UrlEncode( encoding.GetBytes( strText ) );
	}


}

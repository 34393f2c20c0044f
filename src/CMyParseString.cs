/*
 * Splits a string into tokens by walking an index through it. Skip delimiters only separate
 * tokens, while keyword delimiters separate tokens and are also returned as one-character tokens
 * of their own. A double quote switches delimiter checks off until the next quote, and the quote
 * characters themselves are dropped from the token. MandatoryKeyword and VoluntaryKeyword build on
 * NextToken; the voluntary form restores the index on a mismatch, so it can be tried before other
 * reads.
 */
using System;

using System.Globalization;

namespace KinViewer
{
	public class CMyParseString
	{
		private string m_strToParse;
		private string m_strToken;
		private int m_iIndex;

		const string sm_strDefaultDelimiterKeywords = ":-.";
		const string sm_strDefaultDelimiterSkip = " \t,;\n\r";

		private string m_strDelimiterKeywords;
		private string m_strDelimiterSkip;

		/// <summary>
		/// Union of both sets, rebuilt by each setter so that NextToken's first loop stops at
		/// either kind.
		/// </summary>
		private string m_strDelimiters;

		//---------------------------------------------------------------------------
		public CMyParseString(string str)
		{
			m_strToParse = str.Trim();

			m_iIndex = 0;

			m_strDelimiterKeywords = sm_strDefaultDelimiterKeywords;
			m_strDelimiterSkip = sm_strDefaultDelimiterSkip;
			m_strDelimiters = m_strDelimiterKeywords + m_strDelimiterSkip;
		}

		//---------------------------------------------------------------------------
		public CMyParseString(string str, string strDelimiterSkip, string strDelimiterKeywords)
			: this(str)
		{
			DelimiterSkip = strDelimiterSkip;
			DelimiterKeywords = strDelimiterKeywords;
		}

		//---------------------------------------------------------------------------
		public string DelimiterKeywords
		{
			set
			{
				m_strDelimiterKeywords = value;
				m_strDelimiters = m_strDelimiterKeywords + m_strDelimiterSkip;
			}
		}

		//---------------------------------------------------------------------------
		public string DelimiterSkip
		{
			set
			{
				m_strDelimiterSkip = value;
				m_strDelimiters = m_strDelimiterKeywords + m_strDelimiterSkip;
			}
		}

		//---------------------------------------------------------------------------
		public string Token
		{
			get
			{
				return (m_strToken == null) ? null:m_strToken.Trim();
			}
		}

		//---------------------------------------------------------------------------
		public void MandatoryKeyword(string kw)
		{
			NextToken(true);

			// Current-culture, case-insensitive match; Token cannot be null here because
			// NextToken(true) throws at the end of input.
			if (!Token.Equals(kw, StringComparison.CurrentCultureIgnoreCase))
				throw new Exception(kw + " expected");
		}

		//---------------------------------------------------------------------------
		public bool VoluntaryKeyword(string kw)
		{
			bool bResult = true;

			int iIndexSave = m_iIndex;

			NextToken();

			if (Token == null || !Token.Equals(kw, StringComparison.CurrentCultureIgnoreCase))
			{
				m_iIndex = iIndexSave;
				bResult = false;
			}

			return bResult;
		}
		//---------------------------------------------------------------------------
		public bool NextToken()
		{
			return NextToken(false);
		}

		//---------------------------------------------------------------------------
		public bool NextToken(bool bThrowOnEnd)
		{
			m_strToken = null;

			int iEndIndex = m_strToParse.Length;

			bool bInQuotes = false;
			// Collects characters up to the next delimiter; e.g. for "a:b" the first call returns
			// "a" and stops on ':', the next returns ":" itself, the third returns "b".
			while (m_iIndex < iEndIndex && (bInQuotes || m_strDelimiters.IndexOf(m_strToParse[m_iIndex]) == -1))
			{
				if (m_strToParse[m_iIndex] == '\"')
					bInQuotes = !bInQuotes;
				else
					m_strToken += m_strToParse[m_iIndex].ToString();

				m_iIndex++;
			}

			// A keyword delimiter becomes a token only when no text came before it in this call.
			if (m_strToken == null && m_iIndex < iEndIndex &&
					m_strDelimiterKeywords.IndexOf(m_strToParse[m_iIndex]) >= 0)
				m_strToken += m_strToParse[m_iIndex++].ToString(CultureInfo.InvariantCulture);

			// Skips the skip delimiters after the token so the index rests on the start of the
			// next one, e.g. "a, b" leaves it on 'b'.
			while (m_iIndex < iEndIndex && m_strDelimiterSkip.IndexOf(m_strToParse[m_iIndex]) != -1)
				m_iIndex++;

			if (bThrowOnEnd && m_strToken == null)
				throw new Exception("Unexpected end of string");

			return m_strToken != null;
		}
	}
}

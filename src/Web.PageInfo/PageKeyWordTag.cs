/*
 * Holds the language and keyword list of one keywords meta tag, as built by WebPageInfo.KeyWords.
 */
using System;

namespace PribeVex.Web
{
	public class PageKeyWordTag
	{
		private string _sLang;
		private string[] _saKeyWord;

		public string Lang
		{
			get{return _sLang;}
			set{_sLang=value;}
		}

		public string[] KeyWords
		{
			get{return _saKeyWord;}
			set
			{
				// The setter copies the given array, so later changes to the caller's array leave
				// the stored keywords as they were.
				_saKeyWord=(string[])Array.CreateInstance(typeof(string),value.Length);
				value.CopyTo(_saKeyWord,0);
			}
		}

		public PageKeyWordTag() 
		{
			
		}
	}
}

/*
 * Plain holder for the language and text of one description meta tag, filled in by
 * WebPageInfo.Descriptions.
 */
namespace PribeVex.Web
{
	public class PageDescriptionTag
	{
		private string _sLang;
		private string _sDescription;

		public string Lang
		{
			get{return _sLang;}
			set{_sLang=value;}
		}

		public string Description
		{
			get{return _sDescription;}
			set{_sDescription=value;}
		}
		public PageDescriptionTag()
		{

		}
	}
}

/*
 * Downloads one web page and extracts its title, its image, Flash, link and frame addresses, and
 * its keywords and description meta tags, using regular expressions run over the text line by
 * line. Navigate or Navigate2 fills the shared content string and first resets every cached result
 * through ClearInternal; each property then parses on its first read and keeps the result.
 * Addresses are resolved against URL, so URL must remain the page's address between navigating and
 * reading properties. The constructor runs the trial check first, so creating an instance can
 * throw.
 */
using System;
using System.Net;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;


namespace PribeVex.Web
{
	public class WebPageInfo
	{
		/// <summary>
		/// Group 1 captures a quoted or bare value ending in .swf, for example from a param value
		/// attribute.
		/// </summary>
		private string _sFlashParser=@".*?value=['""]*([^'""]*\.swf).*?";
		private string _sTitleParser=@"<title>(.*)</title>";
		/// <summary>
		/// Group 1 is the src value, up to a quote, whitespace or angle bracket; a tag must lie on
		/// one line, because content is split on newlines before matching.
		/// </summary>
		private string _sImgParser=@"<img[^<>]*\ssrc=['""]*([^'""\s><]*\.*)['""]*[^<>]*>";
		private string _sLinkParser=@"<a[^<>]*\shref=['""]*([^'""\s><]*)['""]*[^><]*>";
		private string _sFrameParser=@"<frame[^<>]*\ssrc=['""]*([^'""\s><]*)['""\s]*[^<>]*>";
		private string _sMetaTagParser=@"(<meta\s[^><]*>)";
		/// <summary>
		/// {0} is replaced with an attribute name before use; group q keeps the opening quote, or
		/// none, and \k&lt;q&gt; requires the same one after the value, so group 1 holds the bare
		/// value, e.g. name="keywords" yields keywords; whitespace or &gt; must follow.
		/// </summary>
		private string _sAttributeTemplateParser=@"\s{0}\s*=\s*(?<q>['""]?)([^><]*?)\k<q>[\s>]";

		private string _sURL;
		private string _sContent;
		private ArrayList _arrFlashes;
		private string _sTitle;
		private ArrayList _arrImages;
		private ArrayList _arrLinks;
		private ArrayList _arrFrames;
		private KeyWordsCollection _arrKeyWords;
		private DescriptionsCollection _arrDescriptions;
		/// <summary>
		/// Name of the code page used to decode downloaded bytes; an empty value means ASCII.
		/// </summary>
		private string _sEncoding;
		
		public WebPageInfo()
		{
			Lic.CheckLic();

			_sEncoding="";
			_sContent="";

			ClearInternal();
		}

		private string GetAbsoluteURL(string sRelatedURL,string sBaseURL)
		{
			string sReturn=sBaseURL+"/"+sRelatedURL;
			
			try
			{
				if(Path.GetFileName(sBaseURL)!=sBaseURL.Replace("http://","").Replace("https://","").Replace("ftp://",""))
				{
					sBaseURL=sBaseURL.Substring(0,sBaseURL.Length-Path.GetFileName(sBaseURL).Length);
				}
			
				if(sBaseURL.LastIndexOf("/")==sBaseURL.Length-1)
				{
					sBaseURL=String.Join("/",sBaseURL.Split('/'),0,sBaseURL.Split('/').Length-1);
				}
				
				if(sRelatedURL.IndexOf("//")<0 || sRelatedURL.IndexOf("./")==0 || sRelatedURL.IndexOf("../")==0)
				{
					if(sRelatedURL.IndexOf("./")==0)
					{
						sRelatedURL=sRelatedURL.Substring(2);
					}

					while(sRelatedURL.IndexOf("../")!=-1)
					{
						sRelatedURL=sRelatedURL.Substring(3);
						sBaseURL=String.Join("/",sBaseURL.Split('/'),0,sBaseURL.Split('/').Length-1);
					}

					sReturn=sBaseURL+"/"+sRelatedURL;
				}
				else
				{
					sReturn=(sRelatedURL.IndexOf("//")==0?sBaseURL.Substring(0,sBaseURL.IndexOf(":")+1):"")+sRelatedURL;
				}
			}
			catch(Exception)
			{
			
			}

			sReturn=sReturn.Replace("//","/").Replace(":/","://");

			return sReturn;
		}

		public string Encoding
		{
			get{return _sEncoding;}
			set{_sEncoding=value;}
		}

		public string URL
		{
			get
			{
				return _sURL;
			}

			set
			{
				_sURL=value.Trim();
			}
		}

		public void Navigate()
		{
			// Clearing first means an empty URL or a failed download leaves every property empty
			// instead of showing the previous page.
			ClearInternal();

			WebClient oWeb=new WebClient();
				
			
			if(!URL.Equals(""))
			{
				try
				{
					if(URL.IndexOf("http")<1 && URL.IndexOf("ftp")<1 && URL.IndexOf("//")<1)
					{
						URL="http://"+URL;
					}				
				
					byte[] bReturn=oWeb.DownloadData(URL);

					if(Encoding.Trim().Equals(""))
					{
						_sContent=System.Text.Encoding.ASCII.GetString(bReturn);
					}
					else
					{
						// Converts the bytes from the named encoding to UTF-8 and decodes that, so
						// non-ASCII text survives; an unknown name makes GetEncoding throw, which
						// the catch below rewraps.
						_sContent=System.Text.Encoding.UTF8.GetString(System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding(Encoding),System.Text.Encoding.UTF8,bReturn));
					}
				}
				catch(Exception e)
				{
					_sContent="";
					// Both network and encoding failures reset content and surface as a plain
					// Exception carrying only the inner message.
					throw new Exception("Can't access resource. Error: "+e.Message);
				}
			}
		}
		
		public void Navigate2(string sURL)
		{
			URL=sURL;
			Navigate();
		}

		public ArrayList Flashes
		{
			get
			{	
				// An empty list stands for "not parsed yet", so a page with no matches is parsed
				// again on every read; the same rule holds for the other list properties.
				if(_arrFlashes.Count<1)
				{
					_arrFlashes=new ArrayList();
					
					string[] arrContent=_sContent.Split('\n');
					int i;

					Regex regExp=new Regex(_sFlashParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					Match mMatches;
					string sFile;

					for(i=0;i<arrContent.Length;i++)
					{
						// Only lines mentioning ".swf" are run through the regex.
						if(arrContent[i].ToLower().IndexOf(".swf")>0)
						{
							for(mMatches=regExp.Match(arrContent[i]);mMatches.Success;mMatches=mMatches.NextMatch())
							{
								// Each match is resolved against the current URL, and an address
								// already in the list is not added again.
								sFile=GetAbsoluteURL(mMatches.Groups[1].Value,URL);
								
								if(!_arrFlashes.Contains(sFile))
								{
									_arrFlashes.Add(sFile);
								}
							}
						}
					}
				}

				return _arrFlashes;
			}
		}

		public ArrayList Images
		{
			get
			{
				if(_arrImages.Count<1)
				{
					_arrImages=new ArrayList();
					string[] arrContent=_sContent.Split('\n');
					int i;

					Regex regExp=new Regex(_sImgParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					Match mMatches;
					string sFile;

					for(i=0;i<arrContent.Length;i++)
					{
						// Lines without "<img" are skipped before matching; results are resolved
						// and kept once each, as with Flashes.
						if(arrContent[i].ToLower().IndexOf("<img")>-1)
						{
							for(mMatches=regExp.Match(arrContent[i]);mMatches.Success;mMatches=mMatches.NextMatch())
							{
								sFile=GetAbsoluteURL(mMatches.Groups[1].Value,URL);
								if(!_arrImages.Contains(sFile))
								{
									_arrImages.Add(sFile);
								}
							}
						}
					}
				}

				return _arrImages;
			}
		}

		public KeyWordsCollection KeyWords
		{
			get
			{
				if(_arrKeyWords.Count<1)
				{
					_arrKeyWords=new KeyWordsCollection();
					
					string[] arrContent=_sContent.Split('\n');
					int i;

					Regex regExpTag=new Regex(_sMetaTagParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					Match mMatchesTag;

					Regex regExpAttr;
					Match mMatchesAttr;

					PageKeyWordTag objParsedTag;

					for(i=0;i<arrContent.Length;i++)
					{
						if(!arrContent[i].Trim().Equals("") && arrContent[i].ToLower().IndexOf("<meta")>-1)
						{
							for(mMatchesTag=regExpTag.Match(arrContent[i]);mMatchesTag.Success;mMatchesTag=mMatchesTag.NextMatch())
							{		
								regExpAttr=new Regex(_sAttributeTemplateParser.Replace("{0}","name"),RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
								mMatchesAttr=regExpAttr.Match(mMatchesTag.Groups[1].Value);
								// Only meta tags whose name attribute equals "keywords", in any
								// letter case, become entries; lang and content are optional and
								// stay null when absent.
								if(regExpAttr.IsMatch(mMatchesTag.Groups[1].Value) && mMatchesAttr.Groups[1].Value.ToLower().Equals("keywords"))
								{
									objParsedTag=new PageKeyWordTag();

									regExpAttr=new Regex(_sAttributeTemplateParser.Replace("{0}","lang"),RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
									if(regExpAttr.IsMatch(mMatchesTag.Groups[1].Value))
									{
										mMatchesAttr=regExpAttr.Match(mMatchesTag.Groups[1].Value);		
										objParsedTag.Lang=mMatchesAttr.Groups[1].Value;
									}

									regExpAttr=new Regex(_sAttributeTemplateParser.Replace("{0}","content"),RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
									if(regExpAttr.IsMatch(mMatchesTag.Groups[1].Value))
									{
										mMatchesAttr=regExpAttr.Match(mMatchesTag.Groups[1].Value);		
										// Removes one space on either side of each comma before
										// splitting, e.g. "a , b,c" becomes "a,b,c" and yields
										// three keywords; other spaces are kept inside the items.
										objParsedTag.KeyWords=mMatchesAttr.Groups[1].Value.Replace(" ,",",").Replace(", ",",").Split(',');
									}
				
									if(!_arrKeyWords.Contains(objParsedTag))
									{
										_arrKeyWords.Add(objParsedTag);
									}
								}
							}
						}
					}
				}

				return _arrKeyWords;
			}
		}

		public DescriptionsCollection Descriptions
		{
			get
			{
				if(_arrDescriptions.Count<1)
				{
					_arrDescriptions=new DescriptionsCollection();
					
					string[] arrContent=_sContent.Split('\n');
					int i;

					Regex regExpTag=new Regex(_sMetaTagParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					Match mMatchesTag;

					Regex regExpAttr;
					Match mMatchesAttr;

					PageDescriptionTag objParsedTag;

					for(i=0;i<arrContent.Length;i++)
					{
						if(!arrContent[i].Trim().Equals("") && arrContent[i].ToLower().IndexOf("<meta")>-1)
						{
							for(mMatchesTag=regExpTag.Match(arrContent[i]);mMatchesTag.Success;mMatchesTag=mMatchesTag.NextMatch())
							{		
								regExpAttr=new Regex(_sAttributeTemplateParser.Replace("{0}","name"),RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
								mMatchesAttr=regExpAttr.Match(mMatchesTag.Groups[1].Value);
								
								// Only meta tags named "description", in any letter case, are
								// taken; the content value is trimmed and lang stays null when
								// missing.
								if(regExpAttr.IsMatch(mMatchesTag.Groups[1].Value) && mMatchesAttr.Groups[1].Value.ToLower().Equals("description"))
								{
									objParsedTag=new PageDescriptionTag();
									
									regExpAttr=new Regex(_sAttributeTemplateParser.Replace("{0}","lang"),RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
									if(regExpAttr.IsMatch(mMatchesTag.Groups[1].Value))
									{
										mMatchesAttr=regExpAttr.Match(mMatchesTag.Groups[1].Value);		
										objParsedTag.Lang=mMatchesAttr.Groups[1].Value;
									}

									regExpAttr=new Regex(_sAttributeTemplateParser.Replace("{0}","content"),RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
									if(regExpAttr.IsMatch(mMatchesTag.Groups[1].Value))
									{
										mMatchesAttr=regExpAttr.Match(mMatchesTag.Groups[1].Value);		
										objParsedTag.Description=mMatchesAttr.Groups[1].Value.Trim();
									}
			
									if(!_arrDescriptions.Contains(objParsedTag))
									{
										_arrDescriptions.Add(objParsedTag);
									}
								}

							}
						}
					}
				}

				return _arrDescriptions;
			}
		}

		public string Title
		{
			get
			{
				// An empty string doubles as "not parsed yet", so a page without a title is
				// searched again on each read.
				if(_sTitle.Equals(""))
				{
					Regex regExp=new Regex(_sTitleParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					// Newlines become spaces so a title broken across lines still matches; the
					// greedy (.*) extends to the last </title> in the content.
					Match mMatch=regExp.Match(_sContent.Replace("\n"," "));

					if(mMatch.Success)
					{
						_sTitle=mMatch.Groups[1].Value.Trim();
					}
					else
					{
						_sTitle="";
					}
				}

				return _sTitle;
			}
		}

		public ArrayList Links
		{
			get
			{
				if(_arrLinks.Count<1)
				{
					_arrLinks=new ArrayList();
					string[] arrContent=_sContent.Split('\n');
					int i;

					Regex regExp=new Regex(_sLinkParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					Match mMatches;
					string sFile;

					for(i=0;i<arrContent.Length;i++)
					{
						if(arrContent[i].ToLower().IndexOf("<a")>-1)
						{
							for(mMatches=regExp.Match(arrContent[i]);mMatches.Success;mMatches=mMatches.NextMatch())
							{
								// Values without "//", and not mailto: or javascript:, are joined
								// to the page URL; unlike GetAbsoluteURL, "./" and "../" prefixes
								// stay as written.
								if(mMatches.Groups[1].Value.IndexOf("//")<0 && mMatches.Groups[1].Value.IndexOf("mailto:")<0 && mMatches.Groups[1].Value.IndexOf("javascript:")<0)
								{
									if(!Path.GetFileName(URL).Equals("") && Path.GetFileName(URL)!=URL.Replace("http://","").Replace("https://","").Replace("ftp://",""))
									{
										sFile=URL.Substring(0,URL.Length-Path.GetFileName(URL).Length)+"/"+mMatches.Groups[1].Value;
									}
									else
									{
										sFile=URL+"/"+mMatches.Groups[1].Value;
									}
								}
								else
								{
									sFile=(mMatches.Groups[1].Value.IndexOf("//")==0?URL.Substring(0,URL.IndexOf(":")+1):"")+mMatches.Groups[1].Value;
								}
							
								sFile=sFile.Replace("//","/").Replace(":/","://");

								if(!_arrLinks.Contains(sFile))
								{
									_arrLinks.Add(sFile);
								}
							}
						}
					}
				}

				return _arrLinks;
			}
		}

		public ArrayList Frames
		{
			get
			{
				if(_arrFrames.Count<1)
				{
					_arrFrames=new ArrayList();
					
					string[] arrContent=_sContent.Split('\n');
					int i;

					Regex regExp=new Regex(_sFrameParser,RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace); 
					Match mMatches;
					string sFile;

					for(i=0;i<arrContent.Length;i++)
					{
						if(arrContent[i].ToLower().IndexOf("<frame")>-1)
						{
							for(mMatches=regExp.Match(arrContent[i]);mMatches.Success;mMatches=mMatches.NextMatch())
							{		
								// Frame sources are resolved the same way as links, but without
								// the mailto: and javascript: exceptions.
								if(mMatches.Groups[1].Value.IndexOf("//")<0)
								{
									if(!Path.GetFileName(URL).Equals("") && Path.GetFileName(URL)!=URL.Replace("http://","").Replace("https://","").Replace("ftp://",""))
									{
										sFile=URL.Substring(0,URL.Length-Path.GetFileName(URL).Length)+"/"+mMatches.Groups[1].Value;
									}
									else
									{
										sFile=URL+"/"+mMatches.Groups[1].Value;
									}
								}
								else
								{
									sFile=(mMatches.Groups[1].Value.IndexOf("//")==0?URL.Substring(0,URL.IndexOf(":")+1):"")+mMatches.Groups[1].Value;
								}

								sFile=sFile.Replace("//","/").Replace(":/","://");

								if(!_arrFrames.Contains(sFile))
								{
									_arrFrames.Add(sFile);
								}
							}
						}
					}
				}

				return _arrFrames;
			}
		}

		/// <summary>
		/// Puts an empty result in every cache, which the properties read as "parse again"; content
		/// and encoding are left alone, so the constructor sets them itself.
		/// </summary>
		private void ClearInternal()
		{
			_sTitle="";

			_arrLinks=new ArrayList();
			_arrFlashes=new ArrayList();
			_arrImages=new ArrayList();
			_arrFrames=new ArrayList();
			_arrKeyWords=new KeyWordsCollection();
			_arrDescriptions=new DescriptionsCollection();
		}
	}
}

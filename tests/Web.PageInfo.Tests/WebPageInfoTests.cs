/*
 * Runs xUnit tests of WebPageInfo against a local HTTP server, which the static constructor starts
 * once on a free loopback port. The server answers with fixed page bodies looked up by request
 * path. Each test builds a component, navigates it to that host, mostly through Open, and checks
 * the parsed title, resources or meta tags. Tests run one at a time because TrialLicence changes a
 * machine-wide registry value that constructing a WebPageInfo depends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization=true)]

namespace PribeVex.Web.Tests
{
	public class WebPageInfoTests
	{
		/// <summary>
		/// Maps a request path to the page body served for it. Any other path gets a 404.
		/// </summary>
		private static Dictionary<string,byte[]> _dictPages=new Dictionary<string,byte[]>();
		private static string _sHost;

		static WebPageInfoTests()
		{
			// The sample page covers each resource kind: duplicate and relative links, several
			// schemes, upper- and lower-case tags, ./ and ../ paths, protocol-relative URLs, and
			// two keyword tags in different languages.
			_dictPages["/pages/page"]=System.Text.Encoding.ASCII.GetBytes(
				"<html><head>\n<title>\n  Test page\n</title>\n"+
				"<meta name=\"Keywords\" lang=\"en\" content=\"a, b ,c\">\n"+
				"<meta name=\"keywords\" lang=\"de\" content=\"d\">\n"+
				"<meta name=\"description\" lang=\"en\" content=\" Joe's test page \">\n"+
				"</head><body>\n"+
				"<a href=\"x.html\">x</a> <a href=\"http://example.org/y.html\">y</a> <a href=\"x.html\">x</a>\n"+
				"<a href=\"https://example.org/s.html\">s</a> <a href=\"javascript:void(0)\">j</a> <a href=\"//example.org/p.html\">p</a>\n"+
				"<A HREF=\"ftp://example.org/f.zip\">f</A> <A HREF=\"mailto:a@b.c\">m</A>\n"+
				"<IMG SRC=\"a.gif\"> <IMG SRC=\"./c.gif\"> <IMG SRC=\"../b.gif\">\n"+
				"<img src=\"http://intranet/d.gif\"> <img src=\"//example.org/e.gif\"> <img src=\"f.min.gif\">\n"+
				"<FRAMESET><FRAME SRC=\"top.html\"><FRAME SRC=\"http://intranet/f.html\"><FRAME SRC=\"menu.v2.html\"><FRAME SRC=\"//example.org/g.html\"></FRAMESET>\n"+
				"<object><param name=\"movie\" value=\"movie.swf\"></object><object><param name=\"movie\" value=\"b.swf\"></object>\n"+
				"<OBJECT><PARAM NAME=\"movie\" VALUE=\"C.SWF\"></OBJECT>\n"+
				"</body></html>\n");
			_dictPages["/"]=System.Text.Encoding.ASCII.GetBytes("<html><body><a href=\"d/p.html\">p</a><frame src=\"top.html\"><img src=\"http://example.org/i.gif\"></body></html>");
			// Encoded as windows-1251 so the Encoding test can compare decoding with and without
			// that code page.
			_dictPages["/ru.html"]=System.Text.Encoding.GetEncoding("windows-1251").GetBytes("<html><head><title>\u041f\u0440\u0438\u0432\u0435\u0442</title></head></html>");

			// Binding to port 0 lets the system choose a free port. The listener is stopped only
			// so that HttpListener can claim that port.
			TcpListener objPort=new TcpListener(IPAddress.Loopback,0);
			objPort.Start();
			_sHost="localhost:"+((IPEndPoint)objPort.LocalEndpoint).Port;
			objPort.Stop();

			HttpListener objListener=new HttpListener();
			objListener.Prefixes.Add("http://"+_sHost+"/");
			objListener.Start();

			// A background thread, so the endless serve loop does not keep the test process alive.
			Thread objThread=new Thread(() => Serve(objListener));
			objThread.IsBackground=true;
			objThread.Start();
		}

		private static void Serve(HttpListener objListener)
		{
			while(true)
			{
				// Blocks until the next request. Requests are served one at a time.
				HttpListenerContext objContext=objListener.GetContext();
				byte[] bPage;

				if(_dictPages.TryGetValue(objContext.Request.Url.AbsolutePath,out bPage))
				{
					objContext.Response.OutputStream.Write(bPage,0,bPage.Length);
				}
				else
				{
					objContext.Response.StatusCode=404;
				}

				// Closing sends the response, with an empty body in the 404 case.
				objContext.Response.Close();
			}
		}

		private static WebPageInfo Open(string sPath)
		{
			WebPageInfo objPage=new WebPageInfo();
			objPage.Navigate2(_sHost+sPath);

			return(objPage);
		}

		[Fact]
		public void TrialLicence()
		{
			new WebPageInfo();

			// Opened writable so the stored tick count can be changed. The construction above runs
			// first, so the value is read after the component has been created.
			RegistryKey rk1=Registry.LocalMachine.OpenSubKey(@"Software\PribeVex\WebPageInfo",true);
			string sFound=(string)rk1.GetValue("CKV");
			Assert.True(DateTime.Now.Ticks-Int64.Parse(sFound)>=0);

			try
			{
				// A value 16 days in the past makes the constructor throw the expiry message. The
				// finally block restores the original value so later constructions succeed.
				rk1.SetValue("CKV",DateTime.Now.AddDays(-16).Ticks.ToString());
				Exception e=Assert.Throws<Exception>(() => new WebPageInfo());
				Assert.StartsWith("Your license for WebPageInfo component expired.",e.Message);
			}
			finally
			{
				rk1.SetValue("CKV",sFound);
			}

			new WebPageInfo();
		}

		[Fact]
		public void NavigateAddsHttp()
		{
			WebPageInfo objPage=Open("/pages/page");

			Assert.Equal("http://"+_sHost+"/pages/page",objPage.URL);
			// The surrounding newlines and spaces inside the title tag are removed.
			Assert.Equal("Test page",objPage.Title);
		}

		[Fact]
		public void NavigateMissingPageThrows()
		{
			WebPageInfo objPage=new WebPageInfo();

			// The 404 response surfaces as an Exception with this prefix, and Title stays empty.
			Exception e=Assert.Throws<Exception>(() => objPage.Navigate2(_sHost+"/none.html"));
			Assert.StartsWith("Can't access resource. Error: ",e.Message);
			Assert.Equal("",objPage.Title);
		}

		[Fact]
		public void NavigateEmptyURLGivesEmptyPage()
		{
			WebPageInfo objPage=new WebPageInfo();
			// A blank URL gives empty results rather than an error.
			objPage.URL="  ";
			objPage.Navigate();

			Assert.Equal("",objPage.Title);
			Assert.Empty(objPage.Links);
			Assert.Empty(objPage.Images);
			Assert.Empty(objPage.Frames);
			Assert.Empty(objPage.Flashes);
			Assert.Empty(objPage.KeyWords);
			Assert.Empty(objPage.Descriptions);
		}

		[Fact]
		public void Encoding()
		{
			WebPageInfo objPage=new WebPageInfo();
			objPage.Encoding="windows-1251";
			objPage.Navigate2(_sHost+"/ru.html");
			Assert.Equal("\u041f\u0440\u0438\u0432\u0435\u0442",objPage.Title);

			// Navigate reloads the same URL. Without windows-1251, each of the six title
			// characters decodes as '?'.
			objPage.Encoding="";
			objPage.Navigate();
			Assert.Equal("??????",objPage.Title);
		}

		[Fact]
		public void Links()
		{
			// The expected order follows first appearance. The repeated x.html is dropped,
			// relative paths resolve against /pages/, //host gains http:, and other schemes are
			// kept as written.
			Assert.Equal(new string[]{"http://"+_sHost+"/pages/x.html","http://example.org/y.html","https://example.org/s.html","javascript:void(0)","http://example.org/p.html","ftp://example.org/f.zip","mailto:a@b.c"},Open("/pages/page").Links.ToArray());
		}

		[Fact]
		public void ResourcesOfFolderURL()
		{
			WebPageInfo objPage=Open("/");

			// At the root URL, relative paths resolve against / itself.
			Assert.Equal(new string[]{"http://"+_sHost+"/d/p.html"},objPage.Links.ToArray());
			Assert.Equal(new string[]{"http://"+_sHost+"/top.html"},objPage.Frames.ToArray());
			Assert.Equal(new string[]{"http://example.org/i.gif"},objPage.Images.ToArray());
		}

		[Fact]
		public void Images()
		{
			// ./ stays in /pages/, ../ climbs to the root, and dots inside file names are kept.
			Assert.Equal(new string[]{"http://"+_sHost+"/pages/a.gif","http://"+_sHost+"/pages/c.gif","http://"+_sHost+"/b.gif","http://intranet/d.gif","http://example.org/e.gif","http://"+_sHost+"/pages/f.min.gif"},Open("/pages/page").Images.ToArray());
		}

		[Fact]
		public void Frames()
		{
			Assert.Equal(new string[]{"http://"+_sHost+"/pages/top.html","http://intranet/f.html","http://"+_sHost+"/pages/menu.v2.html","http://example.org/g.html"},Open("/pages/page").Frames.ToArray());
		}

		[Fact]
		public void Flashes()
		{
			// Upper-case OBJECT and PARAM tags match too, and the value keeps its case.
			Assert.Equal(new string[]{"http://"+_sHost+"/pages/movie.swf","http://"+_sHost+"/pages/b.swf","http://"+_sHost+"/pages/C.SWF"},Open("/pages/page").Flashes.ToArray());
		}

		[Fact]
		public void KeyWords()
		{
			KeyWordsCollection arrKeyWords=Open("/pages/page").KeyWords;

			// Meta names match regardless of case, so both keyword tags count. The content "a, b
			// ,c" is split on commas and trimmed.
			Assert.Equal(2,arrKeyWords.Count);
			Assert.Equal("en",arrKeyWords[0].Lang);
			Assert.Equal(new string[]{"a","b","c"},arrKeyWords[0].KeyWords);
			Assert.Equal("de",arrKeyWords[1].Lang);
		}

		[Fact]
		public void Descriptions()
		{
			PageDescriptionTag objDescription=(PageDescriptionTag)Assert.Single(Open("/pages/page").Descriptions);

			Assert.Equal("en",objDescription.Lang);
			// Spaces around the content are trimmed.
			Assert.Equal("Joe's test page",objDescription.Description);
		}
	}
}

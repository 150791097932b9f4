/*
 * A command-line tool that loads the page named by the first argument and prints its URL, title,
 * links, images, frames, Flash movies, keywords and descriptions, one item per line. If a second
 * argument is given, the page is decoded with the encoding it names.
 */
using System;
using PribeVex.Web;

namespace PribeVex.Web.Example
{
	class Program
	{
		static int Main(string[] args)
		{
			try
			{
				WebPageInfo objPage=new WebPageInfo();

				// The encoding is set before Navigate2 so that the download is decoded with it.
				// With one argument the component's default is used.
				if(args.Length>1)
				{
					objPage.Encoding=args[1];
				}

				objPage.Navigate2(args[0]);

				Console.WriteLine("URL: "+objPage.URL);
				Console.WriteLine("Title: "+objPage.Title);

				foreach(string sLink in objPage.Links)
				{
					Console.WriteLine("Link: "+sLink);
				}

				foreach(string sImage in objPage.Images)
				{
					Console.WriteLine("Image: "+sImage);
				}

				foreach(string sFrame in objPage.Frames)
				{
					Console.WriteLine("Frame: "+sFrame);
				}

				foreach(string sFlash in objPage.Flashes)
				{
					Console.WriteLine("Flash: "+sFlash);
				}

				foreach(PageKeyWordTag objKeyWords in objPage.KeyWords)
				{
					Console.WriteLine("KeyWords ("+objKeyWords.Lang+"): "+String.Join(", ",objKeyWords.KeyWords));
				}

				foreach(PageDescriptionTag objDescription in objPage.Descriptions)
				{
					Console.WriteLine("Description ("+objDescription.Lang+"): "+objDescription.Description);
				}
			}
			catch(Exception e)
			{
				Console.WriteLine(e.Message);
				// Any failure, including a missing first argument, prints only the exception
				// message and exits with status 1.
				return(1);
			}

			return(0);
		}
	}
}

/*
 * Typed wrapper over CollectionBase holding PageKeyWordTag items; every member forwards to the
 * inner List, and lookups match by reference since PageKeyWordTag overrides no equality.
 */
using System;
using System.Collections;

namespace PribeVex.Web
{
	public class KeyWordsCollection : System.Collections.CollectionBase
	{
		public PageKeyWordTag this[int index]
		{
			get{return  (PageKeyWordTag)List[index];}
			set{List[index]=value;}
		}
		
		public int Add(PageKeyWordTag value)
		{
			return(List.Add(value));
		}
		public int IndexOf(PageKeyWordTag value)
		{
			return(List.IndexOf(value));
		}
		
		public void Insert(int index,PageKeyWordTag value)
		{
			List.Insert(index,value);
		}
		
		public void Remove(PageKeyWordTag value)
		{
			List.Remove(value);
		}
		
		public bool Contains(PageKeyWordTag value)
		{
			return(List.Contains(value));
		}
	}
}

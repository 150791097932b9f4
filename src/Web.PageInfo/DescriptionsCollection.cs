/*
 * Typed wrapper over CollectionBase holding PageDescriptionTag items, each member casting or
 * forwarding to the inner List; Contains, IndexOf and Remove match by reference because
 * PageDescriptionTag defines no equality of its own.
 */
using System;
using System.Collections;

namespace PribeVex.Web
{
	public class DescriptionsCollection : System.Collections.CollectionBase
	{
		public PageDescriptionTag this[int index]
		{
			get{return  (PageDescriptionTag)List[index];}
			set{List[index]=value;}
		}
		
		public int Add(PageDescriptionTag value)
		{
			return(List.Add(value));
		}
		public int IndexOf(PageDescriptionTag value)
		{
			return(List.IndexOf(value));
		}
		
		public void Insert(int index,PageDescriptionTag value)
		{
			List.Insert(index,value);
		}
		
		public void Remove(PageDescriptionTag value)
		{
			List.Remove(value);
		}
		
		public bool Contains(PageDescriptionTag value)
		{
			return(List.Contains(value));
		}
	}
}

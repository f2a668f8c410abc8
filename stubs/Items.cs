// Stand-in helper for the PowerPoint and Canvas stand-ins: a COM collection, counted from 1.
using System.Collections.Generic;

public class Items<T>
{
	internal List<T> List = new List<T>();

	public int Count
	{
		get { return List.Count; }
	}

	public T Item(int index)
	{
		return List[index - 1];
	}
}

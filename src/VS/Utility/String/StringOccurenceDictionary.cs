/*
 * Maps each found string to its list of positions; the char overload looks the character up under
 * its one-character string key.
 */
using System;
using System.Collections.Generic;

namespace VS.Utility.String
{
	public class StringOccurenceDictionary : Dictionary<string, List<int>>
	{
		public StringOccurenceDictionary()
		{
		}

		public bool TryGetValue(char c, out List<int> occurences)
		{
			return TryGetValue(string.Empty + c, out occurences);
		}
	}
}

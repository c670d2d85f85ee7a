/*
 * String extension helpers that find where one or more targets occur. The searches that cut the
 * string after each match keep a running offset, so positions refer to the original text.
 * GetOccurencesOfAllDictionarized builds on the string version of GetOccurencesOf and keeps its
 * limit of ten results per target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VS.Utility.String
{
	public static class StringUtils
	{
		public static int IndexOfAny(this string s, string[] target)
		{
			int firstIndex = Int32.MaxValue;
			for (int i = 0; i < target.Length; i++)
			{
				int index = s.IndexOf(target[i]);
				// An empty target matches at 0 and so makes the result 0. With no targets, or no
				// match, the sentinel stays and -1 is returned.
				if (index < firstIndex && index != -1)
				{
					firstIndex = index;
				}
			}
			if (firstIndex == Int32.MaxValue)
			{
				return -1;
			}
			return firstIndex;
		}

		public static List<int> GetOccurencesOf(this string s, string target)
		{
			List<int> occurences = new List<int>();
			int index = s.IndexOf(target);
			int offset = 0;
			// Matches do not overlap and stop at ten: "aaaa" with "aa" gives 0 and 2. An empty
			// target yields ten zeros, because nothing is cut.
			while (index != -1 && occurences.Count < 10)
			{
				occurences.Add(index + offset);
				offset += index + target.Length;
				s = s.Substring(index + target.Length);
				index = s.IndexOf(target);
			}
			return occurences;
		}

		public static List<int> GetOccurencesOf(this string s, char target)
		{
			List<int> occurences = new List<int>();
			int index = s.IndexOf(target);
			int offset = 0;
			// No cap here: "a,b,c" with ',' gives 1 and 3.
			while (index != -1)
			{
				occurences.Add(offset + index);
				offset = offset + index + 1;
				s = s.Substring(index + 1);
				index = s.IndexOf(target);
			}
			return occurences;
		}

		/// <summary>
		/// Each pass records the nearest hit of any target in the remaining text (the first listed
		/// on a tie), then cuts past it, so results are sorted by position.
		/// </summary>
		public static List<int> GetOccurencesOfAll(this string s, string[] target)
		{
			List<int> occurences = new List<int>();
			int offset = 0;
			int advance = -1;
			int nearest = -1;
			while (true)
			{
				for (int i = 0; i < target.Length; i++)
				{
					int index = s.IndexOf(target[i]);
					if (index != -1 && (nearest == -1 || index < nearest))
					{
						nearest = index;
						advance = index + target[i].Length;
					}
				}
				if (advance == -1)
				{
					break;
				}
				// Example: "ab cd" with {"cd", "ab"} records 0, cuts to " cd" with offset 2, then
				// records 1 + 2 = 3.
				occurences.Add(nearest + offset);
				nearest = -1;
				offset = offset + advance;
				s = s.Substring(advance);
				advance = -1;
			}
			return occurences;
		}

		public static StringOccurenceDictionary GetOccurencesOfAllDictionarized(this string s, string[] target)
		{
			StringOccurenceDictionary stringOccurenceDictionary = new StringOccurenceDictionary();
			for (int i = 0; i < target.Length; i++)
			{
				List<int> occurencesOf = GetOccurencesOf(s, target[i]);
				if (occurencesOf.Count > 0)
				{
					// A target listed twice throws on this Add because the key already exists;
					// targets with no match get no key.
					stringOccurenceDictionary.Add(target[i], occurencesOf);
				}
			}
			return stringOccurenceDictionary;
		}

		public static List<int> GetOccurencesOfAll(this string s, char[] target)
		{
			List<int> occurences = new List<int>();
			// This calls the built-in char[] IndexOfAny, restarts one past each hit, and logs
			// every hit to the Unity console.
			for (int i = s.IndexOfAny(target); i != -1; i = s.IndexOfAny(target, i + 1))
			{
				occurences.Add(i);
				UnityEngine.Debug.Log(string.Concat("found @ ", i, " in ", s));
			}
			return occurences;
		}
	}
}

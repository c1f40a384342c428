/*
 * Keeps a list of tags with usage counts. ScanAdd counts each occurrence, Define adds preset
 * entries, and SortDictionary orders the list by name or count through a private comparer that
 * always places preset entries ahead of counted ones.
 */
using System;
using System.Collections.Generic;

namespace iCBM3
{
	///
	/// TagDictionary
	/// 
	public class TagDictionary : List<TagParam>
	{
		///
		/// view dictionary item order
		/// 
		public enum TagDictionarySort
		{
			Ascend,
			Descend,
			Ascend_Count,
			Descend_Count
		}
		
		public TagDictionary()
		{
		}
		
		/// define entry
		public void Define(string inTag, int inCount)
		{
			this.Add(new TagParam(inTag, inCount));
		}
		
		/// count up
		public void ScanAdd(string inTag)
		{
			// Linear, case-sensitive search. A tag seen for the first time starts at 1, so it is
			// never marked preset.
			foreach (TagParam prm in this) {
				if (prm.tag.Equals(inTag)) {
					prm.count++;
					return;
				}
			}
			this.Add(new TagParam(inTag, 1));
		}
		
		/// sort in proper order
		public void SortDictionary(int mode)
		{
			this.Sort(new TagDictionaryComparer(mode));
		}
		
		private class TagDictionaryComparer : IComparer<TagParam>
		{
			private int mode;
			public TagDictionaryComparer(int inMode)
			{
				mode = inMode;
			}
			
			int IComparer<TagParam>.Compare(TagParam inParX, TagParam inParY)
			{
				int result = 0;
				// Entries from different groups are ordered preset-first before mode is looked at.
				// An unknown mode returns 0, treating same-group entries as equal.
				if (inParX.isDefault == inParY.isDefault) {
					switch (mode) {
						case (int)TagDictionarySort.Ascend:
							result = String.Compare(inParX.tag, inParY.tag);
							break;
						case (int)TagDictionarySort.Descend:
							result = String.Compare(inParY.tag, inParX.tag);
							break;
						case (int)TagDictionarySort.Ascend_Count:
							// Example: counts 5 and 2 give 3 here, so the entry with 2 sorts
							// first; Descend_Count reverses this to -3.
							result = inParX.count - inParY.count;
							break;
						case (int)TagDictionarySort.Descend_Count:
							result = inParY.count - inParX.count;	// rev
							break;
						default:
							break;
					}
				} else if (inParX.isDefault) {
					result = -1;
				} else {
					result = 1;
				}
				return result;
			}
		}
	}
	
	///
	/// TagParam
	/// 
	public class TagParam
	{
		public string tag;
		public int count;
		public bool isDefault;
		
		public TagParam (string inTag, int inCount)
		{
			tag = inTag;
			count = inCount;
			// Only a count of 0, as given through Define, marks an entry as preset.
			isDefault = (inCount == 0);
		}
	}
}

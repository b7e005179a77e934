/*
 * Holds INpId objects in insertion order and finds them by Id. Both the stored Id and the searched
 * Id pass through UtilStr.UAndT before they are compared. Add does not check for duplicates, so a
 * lookup by Id returns the first match.
 */
using System;
using System.Collections;
namespace LorveRel
{
	public class IdCollection: CollectionBase
	{
		public IdCollection()
		{
		}
	    public Int32 Add(Interfaces.INpId poObject)
		{
			return InnerList.Add(poObject);
		}
		public bool Contains(Interfaces.INpId poObject)
		{
			return IndexOf(poObject)>=0;
		}
		public bool Contains(string pcId)
		{
			return IndexOf(pcId)>=0;
		}
		public int IndexOf(Interfaces.INpId poObject)
		{
			return IndexOf(poObject.Id);
		}
		public int IndexOf(string pcId)
		{
			int liResult=-1;
			pcId=UtilStr.UAndT(pcId);
			for(int i=0;i<InnerList.Count;i++)
			{
				if(UtilStr.UAndT(((Interfaces.INpId )InnerList[i]).Id)==pcId)
				{
					return i;
				}
			}
			return liResult;
		}
		public void Remove(Interfaces.INpId poObject)
		{
			InnerList.Remove(poObject);
		}
		public void Remove(string pcId)
		{
			// Only the first entry with a matching Id is removed; an unknown Id does nothing.
			int i=IndexOf(pcId);
			if(i>=0)
			{
				RemoveAt(i);
			}
		}

		public Interfaces.INpId this[int piIndex]
		{
			get
			{
				// An out-of-range index returns null instead of throwing.
				if(piIndex<InnerList.Count&&piIndex>=0)
					return (Interfaces.INpId)InnerList[piIndex];
				else
					return null;
			}
		}
		public Interfaces.INpId this[string pcId]
		{
			get
			{
				int i=IndexOf(pcId);
				if(i>=0)
				{
					return (Interfaces.INpId)InnerList[i];
				}
				return null;
			}
		}
	}
}

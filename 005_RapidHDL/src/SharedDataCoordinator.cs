using System;
using System.Collections;

namespace RapidHDL
{
	/// <summary>
	/// Component place holder for stable data structure components
	/// </summary>
	public class SharedDataCoordinator
	{
		private Hashtable oSharedData;

		public SharedDataCoordinator()
		{
			oSharedData = new Hashtable();
		}

		public object GetSharedData(string psName)
		{
			// The lookup upper-cases the name but CacheSharedData stores it as given, so only
			// names cached in upper case can be found.
			if (oSharedData.ContainsKey(psName.ToUpper())) 
			{
				// The cast throws if the cached object is not a ComponentSharedData.
				return (ComponentSharedData)(oSharedData[psName.ToUpper()]);
			}
			else
				return null; 
		}

		public void CacheSharedData(string psName, object poSharedData)
		{
			// Hashtable.Add throws on a duplicate name.
			oSharedData.Add(psName, poSharedData);
		}
	}
}

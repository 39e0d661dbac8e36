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
			// Names are kept upper-cased, so the lookup ignores case.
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
			oSharedData.Add(psName.ToUpper(), poSharedData);
		}
	}
}

namespace RapidHDL.Fabric
{
	/// <summary>
	/// Utility functions and classes that would be usefull to just about
	/// every module
	/// </summary>
	internal static class SharedUtility
	{
		//Standardize error message reporting
		internal static string BuildError(string sSource, string sMessage)
		{
			string sErrMessage = "ERROR: ";				

			sErrMessage += sSource + "; ";
			sErrMessage += sMessage;

			return sErrMessage;
		}

		//Standardize error message reporting
		internal static string BuildWarning(string sSource, string sMessage)
		{
			string sWarnMessage = "WARNING: ";				

			sWarnMessage += sSource + "; ";
			sWarnMessage += sMessage;

			return sWarnMessage;
		}
	}
}

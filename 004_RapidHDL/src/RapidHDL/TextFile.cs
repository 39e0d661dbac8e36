using System;
using System.IO;

namespace RapidHDL
	{
	/// <summary>
	/// Static file helpers; paths are joined with BuildFileName so the separator follows the OS.
	/// </summary>
	public class TextFile
		{
		//ctor
		public TextFile()
			{}

		/// <summary>
		/// TRUE if a file folder exists
		/// </summary>
		/// <param name="psDirectory">Name of the file folder to checked</param>
		/// <returns></returns>
		public static bool FolderExists(string psDirectory)
			{
			if(!Directory.Exists(psDirectory)) return false;
			return true;
			}
		//*************************************************************
		/// <summary>
		/// TRUE if a file exists
		/// </summary>
		/// <param name="psFileName">The full file name of the file (including extension) to be checked </param>
		/// <returns>TRUE if file exists</returns>
		public static bool FileExists(string psFileName)
			{
			return File.Exists(psFileName);
			}

		//*************************************************************
		/// <summary>
		/// TRUE if a file exists
		/// </summary>
		/// <param name="psDirectory">File folder for the file</param>
		/// <param name="psFileName">Name of the file within the folder</param>
		/// <returns></returns>
		public static bool FileExists(string psDirectory, string psFileName)
			{
			if(!Directory.Exists(psDirectory)) return false;
			return FileExists(BuildFileName(psDirectory, psFileName));
			}

		//*************************************************************
		/// <summary>
		/// Check if two files match
		/// </summary>
		/// <param name="psDirectory">File folder for the first file</param>
		/// <param name="psFileName1">Name of the first file within the folder</param>
		/// <param name="psFileName2">Name of the second file within the current folder</param>
		/// <param name="piStartLine">Optional first line to start comparison, 1 if not specified</param>
		/// <returns>TRUE if files match</returns>
		public static bool CheckFilesMatch(string psDirectory, 
											string psFileName1, 
											string psFileName2, 
											int piStartLine)
			{return CheckFilesMatch(psDirectory,psFileName1,psDirectory,psFileName2,piStartLine);}

		//*************************************************************
		/// <summary>
		/// Check if two files match
		/// </summary>
		/// <param name="psDirectory1">File folder for the first file</param>
		/// <param name="psFileName1">Name of the first file within the folder</param>
		/// <param name="psDirectory2">File folder for the second file</param>
		/// <param name="psFileName2">Name of the second file within the current folder</param>
		/// <param name="piStartLine">Optional first line to start comparison, 1 if not specified</param>
		/// <returns>TRUE if files match</returns>
		public static bool CheckFilesMatch(string psDirectory1,
											string psFileName1,
											string psDirectory2, 
											string psFileName2, 
											int piStartLine)
			{
			int line=1;
			// A missing file on either side counts as a mismatch.
			if(!FileExists(psDirectory1, psFileName1)||!FileExists(psDirectory2, psFileName2)) return false;
			TextReader rFile1=OpenFileRead(psDirectory1,psFileName1);
			TextReader rFile2=OpenFileRead(psDirectory2,psFileName2);

			string s1=rFile1.ReadLine();
			string s2=rFile2.ReadLine();
			while((line<piStartLine)&&(s1!=null)&&(s2!=null))
				{
				line++;
				s1=rFile1.ReadLine();
				s2=rFile2.ReadLine();
				}
			// Stops at the first differing line or when either file ends.
			while((s1==s2)&&(s1!=null)&&(s2!=null))
				{
				line++;
				s1=rFile1.ReadLine();
				s2=rFile2.ReadLine();
				}
			rFile1.Close();
			rFile2.Close();
			// Equal only if both files ended together; a file that is a prefix of the other does
			// not match.
			if(s1!=s2)
				return false;
			return true;
			}

		//*************************************************************
		public static void DeleteFile(string psDirectory, string psFileName)
			{
			// A missing folder or file is a no-op.
			if (FileExists(psDirectory,psFileName)) File.Delete(BuildFileName(psDirectory,psFileName));
			}

		//*************************************************************
		/// <summary>
		/// Builds full file name from folder and filename.
		/// </summary>
		/// <param name="psDirectory">File folder.</param>
		/// <param name="psFileName">File name</param>
		/// <returns>Concatened name of the form "DIRECTORY\FILENAME.EXT"</returns>
		public static string BuildFileName(string psDirectory, string psFileName)
			{
			// On Windows a trailing "\" is added if absent, e.g. "c:\a" and "x.bit" give
			// "c:\a\x.bit". On Unix backslashes become "/", and an empty folder returns the file
			// name alone.
			string s=psDirectory;
	        if (!Utility.IsUnix())
				{
				if(!s.EndsWith(@"\")) s+=@"\";
				}
			else
				{
				if (s=="") return psFileName;
				s=s.Replace(@"\","/");
				if(!s.EndsWith(@"/")) s+=@"/";
				}
			s+=psFileName;
			return s;
			}

		//*************************************************************
		/// <summary>
		/// Open the specified file for reading.
		/// </summary>
		/// <param name="psFileName">File name (including extension)</param>
		/// <returns>Stream for the open file</returns>
		public static StreamReader OpenFileRead(string psFileName)
			{
			// A missing file throws a plain Exception naming it.
			if(!FileExists(psFileName)) throw new Exception("Read file "+psFileName.ToString()+" does not exist.");
			return File.OpenText(psFileName);
			}

		//*************************************************************
		public static StreamReader OpenFileRead(string psDirectory, string psFileName)
			{
			return OpenFileRead(BuildFileName(psDirectory,psFileName));
			}

		//*************************************************************
		/// <summary>
		/// Opens the specified file for writting - previous contents will be lost.
		/// </summary>
		/// <param name="psFileName">File name (including extension)</param>
		/// <returns>Stream for the opened file</returns>
		public static StreamWriter OpenFileReWrite(string psFileName)
			{
			// File.CreateText creates or truncates the file and writes UTF-8.
			return File.CreateText(psFileName);
			}
			
		//*************************************************************
		/// <summary>
		/// Opens the specified file for writting - previous contents will be lost.
		/// </summary>
		/// <param name="psDirectory">Directory for the file.</param>
		/// <param name="psFileName">File name (including extension)</param>
		/// <returns>Stream for the opened file</returns>
		public static StreamWriter OpenFileReWrite(string psDirectory, string psFileName)
			{
			// The folder is not created; it must already exist.
			if(!FolderExists(psDirectory)) throw new Exception("Directory "+psDirectory.ToString()+" does not exist.");
			return OpenFileReWrite(BuildFileName(psDirectory,psFileName));
			}

		//*************************************************************
		/// <summary>
		/// Writes text to the open file.
		/// </summary>
		/// <param name="psFileStream">Stream for the opened file</param>
		/// <param name="psText">Text to be written to the file</param>
		public static void WriteFileText(StreamWriter psFileStream, string psText)
			{
			psFileStream.WriteLine(psText);
			}


		//*************************************************************
		/// <summary>
		/// Delete files found in the directory as specified by the search pattern.
		/// </summary>
		/// <param name="psDirectory">File folder to clean.</param>
		/// <param name="psSearchPattern">i.e. "*.EXT".</param>
		public static void WipeDirectory(string psDirectory, string psSearchPattern)
			{
			if (!FolderExists(psDirectory)) return;
			DirectoryInfo di=new DirectoryInfo(psDirectory);
			// Only the top folder is searched; subfolders are left untouched.
			foreach (FileInfo f in di.GetFiles(psSearchPattern)) {f.Delete();}
			}


		//*************************************************************
		//*************************************************************
		/// <summary>
		/// Returns the file extension from the file name.
		/// </summary>
		/// <param name="psFileName">File name to extract the extention. Returns a blank string if no period found</param>
		/// <returns>File name extention.  i.e. "txt" or "ext"</returns>
		public static string GetExtention(string psFileName)
			{
			// Text after the last '.', e.g. "a.tar.gz" gives "gz" and "name." gives "". A dot in a
			// folder name counts too.
			int iIndex=psFileName.LastIndexOf('.');
			if(iIndex==-1) return "";
			return psFileName.Substring(iIndex+1,(psFileName.Length-iIndex)-1);
			}

		//*************************************************************
		/// <summary>
		/// Read the file into a string.
		/// </summary>
		/// <param name="psFileName">File name (including extension)</param>
		/// <returns>String with entire contents of file</returns>
		public static string ReadEntireFile(string psFileName)
			{
			StreamReader sr=OpenFileRead(psFileName);
			string s=sr.ReadToEnd();
			sr.Close();
			return s;
			}
			//-------------------------------------------------------------------------
			/// <summary>
			/// Strips out the Windows /r Return characters for Unix.
			/// </summary>
			/// <param name="psFileName">File name</param>
			public static void ConvertToUnix(string psFileName)
		{
			  // The whole file is held in memory and written back in place; every "\r" is dropped,
			  // so CRLF becomes LF.
			  string contents=ReadEntireFile(psFileName);
			  contents=contents.Replace("\r","");
			  StreamWriter sw=OpenFileReWrite(psFileName);
			  sw.Write(contents);
			  sw.Close();
			}
		}
	}

/*
 * Static file helpers. Paths are joined by BuildFileName and passed through OSPath before any
 * System.IO call, and existence checks guard reads and deletes. Readers and writers opened here
 * are closed by the caller or within the helper.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace RapidHDL
{
    public class TextFile
    {
        public TextFile()
        {
        }


        static public bool FolderExists(string psDirectory)
        {
            if (!System.IO.Directory.Exists(OSPath(psDirectory))) return false; else return true;
        }

        static public bool FileExists(string psFileName)
        {
            return System.IO.File.Exists(OSPath(psFileName));
        }


        static public bool FileExists(string psDirectory, string psFileName)
        {
            // The folder is checked first, so a missing folder gives false without building a
            // path.
            if (!FolderExists(psDirectory)) return false; else
                return FileExists(BuildFileName(psDirectory, psFileName));
        }

        static public bool CheckFilesMatch(string psDirectory, string psFileName1, string psFileName2, int piStartLine)
        {
            return CheckFilesMatch(psDirectory, psFileName1, psDirectory, psFileName2,
                piStartLine);
        }

        static public bool CheckFilesMatch(string psDirectory1, string psFileName1, string psDirectory2, string psFileName2, int piStartLine)
        {
            int iLine = 1;
            if (!FileExists(psDirectory1, psFileName1) | !FileExists(psDirectory2, psFileName2)) return false; else
            {
                TextReader oFileIn1 = OpenFileRead(psDirectory1, psFileName1);
                TextReader oFileIn2 = OpenFileRead(psDirectory2, psFileName2);

                string sIn1 = oFileIn1.ReadLine();
                string sIn2 = oFileIn2.ReadLine();

                while (iLine < piStartLine && (sIn1 != null) && (sIn2 != null))
                {

                    iLine++;
                    sIn1 = oFileIn1.ReadLine();
                    sIn2 = oFileIn2.ReadLine();

                }

                // Because the loop stops on a null, two nulls at the end make the check below
                // succeed, while one file ending first leaves a null against text and fails.
                while (sIn1 == sIn2 && (sIn1 != null) && (sIn2 != null))
                {
                    iLine++;
                    sIn1 = oFileIn1.ReadLine();
                    sIn2 = oFileIn2.ReadLine();
                };

                oFileIn1.Close();
                oFileIn2.Close();
                if (sIn1 != sIn2)
                {
                    return false;
                }
                else return true;
            }
        }


        static public void DeleteFile(string psDirectory, string psFileName)
        {
            // A missing file is skipped without error.
            if (FileExists(psDirectory, psFileName)) System.IO.File.Delete(BuildFileName(psDirectory, psFileName));
        }

        /// <summary>
        /// The one path rule: a path may be written with '\' or '/', and every path handed to the
        /// system passes through here, which on Unix turns each '\' into '/'.
        /// </summary>
        static public string OSPath(string psPath)
        {
            return RapidHDL.Utility.IsUnix() ? psPath.Replace("\\", "/") : psPath;
        }

        static public string BuildFileName(string psDirectory, string psFileName)
        {
            string sFilename = psDirectory;
            // On Windows a trailing backslash is added and the directory is otherwise used
            // unchanged, so an empty directory gives a name starting with a backslash.
            if (!RapidHDL.Utility.IsUnix())
            {
                if (!sFilename.EndsWith("\\")) sFilename = sFilename + "\\";
            }
            else
            {
                // On Unix an empty directory yields the bare file name; otherwise the directory is
                // converted and '/' is added, so "out\v" and "a.v" give "out/v/a.v".
                if (sFilename == "") return psFileName;
                sFilename = OSPath(sFilename);
                if (!sFilename.EndsWith("/")) sFilename = sFilename + "/";
            }
            sFilename = sFilename + psFileName;
            return sFilename;
        }


        //  ==========  File Open and Close Methods ===========
        static public StreamReader OpenFileRead(string psFileName)
        {
            // A missing file raises a plain Exception naming the file, before File.OpenText is
            // tried.
            if (!FileExists(psFileName)) throw (new Exception("Read file " + psFileName + " does not exist."));
            return System.IO.File.OpenText(OSPath(psFileName));

        }

        //  ==========  File Open and Close Methods ===========
        static public StreamReader OpenFileRead(string psDirectory, string psFileName)
        {
            return OpenFileRead(BuildFileName(psDirectory, psFileName));
        }


        //  ==========  File Open and Close Methods ===========
        static public StreamWriter OpenFileReWrite(string psFileName)
        {
            // File.CreateText creates the file or empties an existing one.
            return System.IO.File.CreateText(OSPath(psFileName));
        }


        //  ==========  File Open and Close Methods ===========
        static public StreamWriter OpenFileReWrite(string psDirectory, string psFileName)
        {
            // Unlike the one-argument overload, this one requires the directory to exist already
            // or throws an Exception.
            if (!FolderExists(psDirectory)) throw (new Exception("Directory " + psDirectory + " does not exist."));

            return OpenFileReWrite(BuildFileName(psDirectory, psFileName));

        }

        static public void WriteFileText(StreamWriter psFileStream, string psText)
        {
            psFileStream.WriteLine(psText);
        }


        static public void WipeDirectory(string psDirectory, string psSearchPattern)
        {
            if (!FolderExists(psDirectory)) return;

            DirectoryInfo d = new DirectoryInfo(OSPath(psDirectory));
            // GetFiles with a pattern searches only the top directory, so subfolders and their
            // files are left.
            foreach (FileInfo f in d.GetFiles(psSearchPattern))
            {
                f.Delete();
            }

        }

        static public string GetExtention(string psFileName)
        {
            int iPos = psFileName.LastIndexOf('.');
            // Returns the text after the last dot: "a.b.v" gives "v", "name." gives an empty
            // string, and a name with no dot gives "".
            if (iPos == -1) return "";
            else return psFileName.Substring(iPos + 1, psFileName.Length - iPos - 1);
        }


        static public string ReadEntireFile(string psFileName)
        {
            StreamReader oFile = OpenFileRead(psFileName);
            string s = oFile.ReadToEnd();
            oFile.Close();
            return s;
        }

        static public void ConvertToUnix(string psFileName)
        {
            string sText = ReadEntireFile(psFileName);
            // Removing every '\r' turns CRLF endings into LF, and also drops any lone carriage
            // return.
            sText = sText.Replace("\r", "");
            // The file is read fully and closed before it is reopened for writing, since
            // CreateText would otherwise empty it first.
            StreamWriter oFile = OpenFileReWrite(psFileName);
            oFile.Write(sText);
            oFile.Close();
        }
    }
}

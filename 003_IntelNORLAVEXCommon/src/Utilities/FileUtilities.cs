using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Deployment.Application;
using System.Reflection;
using System.Windows;
using Intel.NORLAVEX.Common.Extensions;

namespace Intel.NORLAVEX.Common.Utilities {
    using Resources = Intel.NORLAVEX.Common.Resources.MainResources;

    /// <summary>
    /// Common Utilities for handling files
    /// </summary>
    public static class FileUtilities {
        #region common file utilities
        /// <summary>
        /// Writes data to file by path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="filedata">The filedata.</param>
        public static void WriteTextFile(string path, string filedata) {
            // A bare file name has an empty directory part, so the file goes to the current
            // directory and no folder is created.
            if (Path.GetDirectoryName(path) != "") {
                EnsureDirectoryExists(Path.GetDirectoryName(path));
            }

            using (FileStream fs = File.Create(path)) {
                byte[] info = new UTF8Encoding(true).GetBytes(filedata);
                // Add some information to the file.
                fs.Write(info, 0, info.Length);
                fs.Close();
            }
        }

        /// <summary>
        /// Ensures if directory exists.
        /// </summary>
        /// <param name="path">Path as string.</param>
        public static void EnsureDirectoryExists(string path) {
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Gets a file as text by path.
        /// </summary>
        /// <param name="filepath">The path.</param>
        /// <returns>File as text.</returns>
        public static string GetTextFile(string filepath) {
            string text = null;
            // FileShare.ReadWrite lets the file be read while another process holds it open for
            // writing.
            using (FileStream fs = File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                using (StreamReader reader = new StreamReader(fs)) {
                    text = reader.ReadToEnd();
                }
            }

            return text;
        }

        /// <summary>
        /// Gets the application folder.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>Full path to application folder</returns>
        public static string GetApplicationFolder(string folderName) {
            // A null folderName gives the base directory itself. The folder is created if it is
            // missing.
            string path = folderName != null ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folderName) : AppDomain.CurrentDomain.BaseDirectory;
            EnsureDirectoryExists(path);
            return path;
        }

        /// <summary>
        /// Gets the user folder.
        /// </summary>
        /// <param name="folderName">Name of the folder.</param>
        /// <returns>Full path to user folder</returns>
        public static string GetUserFolder(string folderName) {
            string appName = ConfigurationManager.AppSettings["ApplicationName"];

            // With ApplicationName "NORLAVEX" and folderName "Logs" this gives Documents\NORLAVEX\Logs, and
            // without the setting it gives Documents\Logs. A null folderName throws in
            // Path.Combine.
            string path = !appName.IsEmpty() ?
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), appName, folderName) :
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folderName);

            EnsureDirectoryExists(path);
            return path;
        }

        /// <summary>
        /// Gets the application text file by file name.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>Content of file in the main application folder.</returns>
        public static string GetApplicationTextFile(string filename) {
            return GetTextFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename));
        }

        /// <summary>
        /// Gets the embedded text file by file name.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>Content of file embedded as resource in the main application folder.</returns>
        public static string GetEmbeddedTextFile(string filename) {
            // The resource is looked up in the assembly that called this method, not in this
            // library.
            Assembly asm = Assembly.GetCallingAssembly();

            // The resource name is the calling assembly's name plus the file path, with separators
            // turned into dots and spaces into underscores. Example: Templates/Default File.xml in
            // assembly Tool gives Tool.Templates.Default_File.xml.
            var resource = string.Format("{0}.{1}", asm.GetName().Name, filename.Replace(" ", "_").Replace("\\", ".").Replace("/", "."));

            Stream stream = asm.GetManifestResourceStream(resource);
            if (stream == null)
                return null;

            StreamReader reader = new StreamReader(stream);
            string text = reader.ReadToEnd();
            reader.Close();
            stream.Close();

            return text;
        }

        #endregion
        #region Discover System Services and clients
        /// <summary>
        /// Finds the application implementations.
        /// </summary>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <returns>List of interface implementations.</returns>
        public static List<Type> FindApplicationImplementations(Type interfaceType) {
            return FindImplementations(AppDomain.CurrentDomain.BaseDirectory, interfaceType);
        }

        /// <summary>
        /// Finds the implementations.
        /// </summary>
        /// <param name="assembliesPath">The assembliesPath.</param>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <returns>List of interface implementations.</returns>
        public static List<Type> FindImplementations(string assembliesPath, Type interfaceType) {
            List<Type> implementations = new List<Type>();
            // Only *.dll files directly inside the folder are searched; subfolders and .exe files
            // are not.
            var assemblies = new DirectoryInfo(assembliesPath).GetFiles("*.dll").ToList();

            // A file that fails to load or to list its types, such as a native DLL, is skipped
            // silently. The result holds types only from the assemblies that did load.
            assemblies.Apply(assemblyFile => {
                try {
                    Assembly asm = Assembly.LoadFile(assemblyFile.FullName);

                    implementations.AddRange(FindAssemblyImplementations(asm, interfaceType));
                } catch {
                }
            });

            return implementations;
        }

        /// <summary>
        /// Finds the non-abstract types of an assembly that implement the interface.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="interfaceType">Type of the interface.</param>
        /// <returns>List of interface implementations.</returns>
        public static List<Type> FindAssemblyImplementations(Assembly assembly, Type interfaceType) {
            List<Type> implementations = new List<Type>();

            // Abstract types are excluded, and this also leaves out interfaces, including
            // interfaceType itself.
            assembly.DefinedTypes.Where(definedType => !definedType.IsAbstract).Apply(
                definedType => {
                    // Compared by FullName rather than by Type identity. LoadFile can load an
                    // assembly a second time from another path, and the interface type from that
                    // copy is a different Type object with the same name.
                    if (definedType.ImplementedInterfaces.Contains(implementedInterface => implementedInterface.FullName == interfaceType.FullName)) {
                        implementations.Add(definedType.AsType());
                    }
                });

            return implementations;
        }
        #endregion


        /// <summary>
        /// Gets the application start path.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <returns>Start path of application.</returns>
        public static String GetApplicationStartPath(String applicationName) {
            // A ClickOnce deployment resolves to a folder under the user profile, built from
            // AppStartPathText and the application name. Otherwise the result is an assembly file
            // path, not a folder.
            var startPath = ApplicationDeployment.IsNetworkDeployed ?
                            System.IO.Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                                string.Format(Resources.AppStartPathText, applicationName)) :
                                Application.ResourceAssembly != null ? Application.ResourceAssembly.Location : Assembly.GetExecutingAssembly().Location;

            return startPath;
        }

        /// <summary>
        /// Determines whether the specified file is in subdirectory.
        /// </summary>
        /// <param name="somepath">The file path.</param>
        /// <param name="somedir">The directory.</param>
        /// <returns>
        ///   <c>true</c> if the specified file is in subdirectory; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsInSubDirectory(String somepath, String somedir) {
            // Walks up through every ancestor using exact, case-sensitive string equality. A match
            // at any depth counts, but C:\A does not match C:\a. The loop ends when
            // GetDirectoryName returns null at the root.
            while ((somepath != null) &&
                    (somepath.Length > 0)) {
                var dirname = System.IO.Path.GetDirectoryName(somepath);
                if (dirname == somedir) {
                    return true;
                }

                somepath = dirname;
            }
            return false;
        }

        /// <summary>
        /// Gets the relative path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="dir">The directory.</param>
        /// <returns>Relative path.</returns>
        public static string GetRelativePath(string path, string dir) {
            // Both paths are made absolute so that relative inputs compare. Example:
            // C:\data\sub\f.txt against C:\data gives sub\f.txt. When dir is not an ancestor, the
            // full path comes back unchanged.
            path = System.IO.Path.GetFullPath(path);
            dir = System.IO.Path.GetFullPath(dir);
            string p = System.IO.Path.GetDirectoryName(path);
            while (!string.IsNullOrEmpty(p) && p.Length >= dir.Length) {
                if (p == dir)
                    break;
                p = System.IO.Path.GetDirectoryName(p);
            }
            if (string.IsNullOrEmpty(p) || p.Length < dir.Length)
                return path;
            return path.Substring(dir.Length + 1);
        }

        /// <summary>
        /// Determines whether the specified file path is a valid filename.
        /// </summary>
        /// <param name="name">File path.</param>
        /// <returns>
        ///   <c>true</c> if the specified file path is a valid filename; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsValidFileName(string name) {
            // Only file-name characters are checked. Path separators are invalid, so a path with
            // folders returns false, and an empty name returns true.
            var invalidChars = System.IO.Path.GetInvalidFileNameChars();
            foreach (char c in name) {
                if (invalidChars.Contains(c))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the path of an unused directory to use as a temporary directory. The returned directory exists and is empty. It is the caller's responsibility to delete it.
        /// </summary>
        /// <returns>Null if it failed to find a directory after 100 attempts.</returns>
        public static string GetTmpDir() {
            string tmp = System.IO.Path.GetTempPath();
            for (int num = 0; num < 100; num++) {
                // Each try uses a new GUID name, which makes a collision unlikely. A failed create
                // is logged to the console and the next name is tried, up to 100 in all.
                var randomDir = System.IO.Path.Combine(tmp, Guid.NewGuid().ToString());
                if (!System.IO.Directory.Exists(randomDir)) {
                    try {
                        System.IO.Directory.CreateDirectory(randomDir);
                    } catch (Exception) {
                        Console.WriteLine("-E- Failed to create directory {0}", randomDir);
                        continue;
                    }
                    return randomDir;
                }
            }

            // If we reach this point, we weren't able to create a new random directory name.
            // We've tried 100 times.  Error out.
            return null;
        }

        /// <summary>
        /// Returns a new filename based on the given prefix that does not exist in the given folder.  
        /// </summary>
        /// <param name="dir">Folder to check.</param>
        /// <param name="prefix">Filename to use as prefix.</param>
        /// <returns>A new filename built from the prefix that does not exist in the specified directory.</returns>
        public static string PickNewName(string dir, string prefix) {
            DirectoryInfo dirInfo = new DirectoryInfo(dir);

            // Subfolder names count as taken as well, since EnumerateFileSystemInfos lists folders
            // as well as files.
            IEnumerable<string> fileNames = from x in dirInfo.EnumerateFileSystemInfos() select x.Name;

            string ext = System.IO.Path.GetExtension(prefix);
            string root = System.IO.Path.GetFileNameWithoutExtension(prefix);

            // For report.txt the pair is ("report #", ".txt").
            Tuple<string, string> suffixRng = new Tuple<string, string>(root + " #", ext);

            string ret = StringUtils.PickNewName(fileNames, prefix, suffixRng);
            return ret;
        }

        /// <summary>
        /// Escapes Arguments properly for passing to a .NET process.  Assumes that it will be executed by msvcrt or compatible.
        /// </summary>
        /// <param name="args">A list of arguments to pass to Process.Start.</param>
        /// <returns>An argument properly escaped for passing.</returns>
        public static string EscapeJoin(params string[] args) {
            /* Quoting rules: From http://msdn.microsoft.com/en-us/library/17w5ykft.aspx:
             *  Arguments are delimited by white space, which is either a space or a tab.
             *  The caret character (^) is not recognized as an escape character or delimiter. 
             *  The character is handled completely by the command-line parser in the operating system before being passed to the argv array in the program.
             *  A string surrounded by double quotation marks ("string") is interpreted as a single argument, regardless of white space contained within. 
             *  A quoted string can be embedded in an argument.
             *  A double quotation mark preceded by a backslash (\") is interpreted as a literal double quotation mark (").
             *  Backslashes are interpreted literally, unless they immediately precede a double quotation mark.
             *  If an even number of backslashes is followed by a double quotation mark, then one backslash (\) is placed in the argv array for every pair of backslashes (\\), and the double quotation mark is interpreted as a string delimiter.
             *  If an odd number of backslashes is followed by a double quotation mark, then one backslash (\) is placed in the argv array for every pair of backslashes (\\) and the double quotation mark is interpreted as an escape sequence by the remaining backslash, causing a literal double quotation mark (") to be placed in argv.
             */
            StringBuilder command = new StringBuilder();
            // NUL, CR and LF cannot be carried on a command line, so an argument containing one
            // throws before anything is returned.
            Regex nonlit = new Regex(@"[\0\n\r]");
            // Quotes are added only when the argument holds whitespace or a double quote.
            Regex quadparam = new Regex(@"\s|""");
            // Captures each run of backslashes that comes before a quote or the end of the string.
            // The run is doubled so it stays literal, and the quote becomes \". Example: my dir\
            // becomes "my dir\\" and a"b c becomes "a\"b c". Backslashes anywhere else stay
            // single.
            Regex backslashquotque = new Regex(@"(\\*)(""|$)");

            foreach (string str in args) {
                if (nonlit.IsMatch(str)) {
                    throw new ArgumentOutOfRangeException(str);
                }

                // An empty argument is written as "" so that it still counts as an argument.
                if (str == string.Empty) {
                    command.Append(@"""""");
                } else if (!quadparam.IsMatch(str)) {
                    command.Append(str);
                } else {
                    command.Append('"');
                    command.Append(backslashquotque.Replace(
                        str, m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Value == "\"" ? @"\""" : "")
                    ));
                    command.Append('"');
                }
                command.Append(' ');
            }

            if (command.Length > 0) {
                command.Remove(command.Length - 1, 1);
            }

            return command.ToString();
        }

        /// <summary>
        /// Gets the root element of an XML file.
        /// </summary>
        /// <param name="FilePath">The file path of the XML file to get the root element from</param>
        /// <returns>The xml element name of the root element, null on error</returns>
        public static string GetFileRootElement(string FilePath) {
            try {
                // MoveToContent skips the declaration, comments and whitespace, so this returns
                // the root's qualified name. A missing file or XML that is malformed before the
                // root gives null.
                using (XmlReader reader = XmlReader.Create(FilePath)) {
                    reader.MoveToContent();
                    return reader.Name;
                }
            } catch {
            }
            return null;
        }

        /// <summary>
        /// Copies all files and subfolders from the specified <b>SourcePath</b> folder into the specified <b>DestinationPath</b> folder.
        /// </summary>
        /// <param name="DestinationPath">New destination. <b>Needs to be valid full path, without the filename in it.</b></param>
        /// <param name="SourcePath">Origin path. <b>Needs to be valid full path, without the filename in it.</b></param>
        /// <returns><b>true</b>, if copy finished succesfully; <b>false</b>, if non-existant destination.</returns>
        public static bool CopyFolder(string DestinationPath, string SourcePath, bool Overwrite) {
            DirectoryInfo folder = new DirectoryInfo(DestinationPath);
            // An existing destination with Overwrite false returns false without copying anything.
            // With Overwrite true, existing files are replaced and files found only in the
            // destination are kept.
            if (folder.Exists) {
                // If the directory exists, check the Overwrite bool. 
                // If it is true - no problem, continue. false - abort.
                if (Overwrite == false)
                    return false;
            } else {
                // Create the missing folder, as in CreateFolderPath().
                System.IO.Directory.CreateDirectory(DestinationPath);
            }

            // The destination already exists by this point, so a missing source throws and leaves
            // an empty destination folder behind.
            DirectoryInfo dir = new DirectoryInfo(SourcePath);

            FileInfo[] files = dir.GetFiles();
            DirectoryInfo[] dirs = dir.GetDirectories();

            foreach (FileInfo fileInfo in files) {
                fileInfo.CopyTo(System.IO.Path.Combine(DestinationPath, fileInfo.Name), Overwrite);
            }

            foreach (DirectoryInfo dirInfo in dirs) {
                CopyFolder(System.IO.Path.Combine(DestinationPath, dirInfo.Name), dirInfo.FullName, Overwrite);
            }

            return true;
        }
    }
}

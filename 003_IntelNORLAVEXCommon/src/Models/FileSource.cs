using System;
using System.IO;

namespace Intel.NORLAVEX.Common.Models
{
    /// <summary>
    /// A file identified by the library it lives in and its path relative to that library, with
    /// its full path. Without a library the source is a plain path. The text form written by
    /// ToString is "Library|RelativePath" for library items and the plain path otherwise; Parse
    /// reads both back. A '|' cannot occur in a Windows path, so the two forms never collide.
    /// </summary>
    public class FileSource : IEquatable<FileSource>
    {
        private const char LIBRARY_SEPARATOR = '|';

        private string _name;
        private string _relativePath;
        private string _fullPath;

        public FileSource()
        {
        }

        public FileSource(string fullPath)
        {
            _fullPath = fullPath;
        }

        public FileSource(string library, string relativePath, string fullPath)
        {
            Library = library;
            _relativePath = relativePath;
            _fullPath = fullPath;
        }

        public string Library { get; set; }

        /// <summary>
        /// Defaults to the file name without its extension.
        /// </summary>
        public virtual string Name
        {
            get { return _name ?? Path.GetFileNameWithoutExtension(FullPath ?? RelativePath ?? string.Empty); }
            set { _name = value; }
        }

        public virtual string RelativePath
        {
            get { return _relativePath; }
            set { _relativePath = value; }
        }

        public virtual string FullPath
        {
            get { return _fullPath; }
            set { _fullPath = value; }
        }

        public static FileSource Parse(string text)
        {
            var separator = text.IndexOf(LIBRARY_SEPARATOR);
            if (separator < 0)
            {
                return new FileSource(text);
            }
            return new FileSource(text.Substring(0, separator), text.Substring(separator + 1), null);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Library) ? FullPath : Library + LIBRARY_SEPARATOR + RelativePath;
        }

        /// <summary>
        /// Two sources are equal when they name the same file; paths compare without case, as on
        /// Windows.
        /// </summary>
        public bool Equals(FileSource other)
        {
            return !ReferenceEquals(other, null) && string.Equals(FullPath, other.FullPath, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileSource);
        }

        public override int GetHashCode()
        {
            return FullPath == null ? 0 : FullPath.ToUpperInvariant().GetHashCode();
        }

        public static bool operator ==(FileSource a, FileSource b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(FileSource a, FileSource b)
        {
            return !(a == b);
        }
    }
}

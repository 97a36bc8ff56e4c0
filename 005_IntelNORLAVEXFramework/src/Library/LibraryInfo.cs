/*
 * Pairs a library name with its directory, the form libraries take in app settings.
 */
namespace Intel.NORLAVEX.Framework.Library
{
    public struct LibraryInfo
    {
        public string Name;
        public string Directory;

        public LibraryInfo(string name, string directory)
        {
            Name = name;
            Directory = directory;
        }
    }
}

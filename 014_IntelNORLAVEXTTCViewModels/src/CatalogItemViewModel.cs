using Intel.NORLAVEX.Common.Models;

namespace Intel.NORLAVEX.TTC.ViewModels
{
    /// <summary>
    /// One file of a catalog, as offered in the selection lists. Two items are equal when their
    /// sources are equal, so an item made again for the same file matches the listed one.
    /// </summary>
    public class CatalogItemViewModel
    {
        public CatalogItemViewModel(FileSource source)
        {
            Source = source;
        }

        /// <summary>
        /// The file this item stands for.
        /// </summary>
        public FileSource Source { get; protected set; }

        /// <summary>
        /// The name shown in the lists, taken from the source.
        /// </summary>
        public string Name
        {
            get { return Source != null ? Source.Name : null; }
        }

        /// <summary>
        /// Where the item comes from: the library name, "Project" or "Custom".
        /// </summary>
        public string Comment { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as CatalogItemViewModel;
            return other != null && object.Equals(Source, other.Source);
        }

        public override int GetHashCode()
        {
            return Source != null ? Source.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

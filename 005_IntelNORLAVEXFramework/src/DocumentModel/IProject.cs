/*
 * Declares a project as a folder-like workspace item with a color tag that can be opened, saved,
 * or created at a path.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public interface IProject : IFolder, IWorkspaceItem, INotifyPropertyChanged
    {
        Color ColorTag { get; set; }

        void Open(string filename);
        void Save();
        void Create(string fullpath);
    }
}

/*
 * Contract exposing a read-only SaveCommand for binding a save action.
 */
using System.Windows.Input;

namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface ISavableElement
    {
        ICommand SaveCommand { get; }
    }
}

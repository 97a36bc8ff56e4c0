/*
 * Exposes the shell's menu composer, page container, a composite Save All command and a cancelable
 * Closing event.
 */
using Microsoft.Practices.Prism.Commands;
using System.ComponentModel;

namespace Intel.NORLAVEX.Framework
{
    public interface IShell
    {
        IMenuComposer MenuComposer { get; }
        IPageContainer PageContainer { get; }
        CompositeCommand SaveAllCommand { get; }
        event CancelEventHandler Closing;
    }
}

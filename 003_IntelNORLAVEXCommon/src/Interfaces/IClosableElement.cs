/*
 * Contract exposing CanClose, a yes-or-no answer on whether an element may close.
 */
namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IClosableElement
    {
        bool CanClose();
    }
}

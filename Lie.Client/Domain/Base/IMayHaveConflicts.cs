/*
 * Declares a settable conflict flag plus methods to adopt the server version or discard changes.
 */
namespace Lie.Client.Domain.Base
{
    public interface IMayHaveConflicts
    {
        bool IsConflicted { get; set; }

        void AdoptServerVersion();

        void DiscardChanges();
    }
}

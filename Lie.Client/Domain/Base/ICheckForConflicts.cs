/*
 * Extends IMayHaveConflicts with a check against a DataObject-derived poco, contravariant in
 * TPoco.
 */
using Talsara.Validation;

namespace Lie.Client.Domain.Base
{
    public interface ICheckForConflicts<in TPoco> : IMayHaveConflicts where TPoco : DataObject
    {
        bool CheckForConflicts(TPoco poco);
    }
}

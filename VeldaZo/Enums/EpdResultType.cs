/*
 * Result codes for EPD operations, numbered implicitly from None = 0, so reordering members
 * changes their numbers.
 */
namespace VeldaZo.Enums
{
    public enum EpdResultType
    {
        None = 0,
        Conflicted,
        Succeeded,
        InvalidData,
        Failed,
        LockedByAnotherUser,
        NoChanges,
        NotFound,
        UserNotAuthorized,
        DatabaseSaveChangesError,
        SuccessLockingRemoved,
        AuthorNotFound,
    }
}

/*
 * EPD lifecycle states numbered implicitly 0 to 12, so inserting a member renumbers every later
 * state.
 */
namespace VeldaZo.Enums
{
    public enum EpdStatus
    {
        None = 0,
        InProcess,
        ToVerification,
        InVerification,
        ToApproval,
        Approved,
        Published,
        ToReview,
        ToExpire,
        Expired,
        Withdrawn,
        PublishedInactive,
        PassedVerificationRemovedFromAssuranceSystem
    }
}

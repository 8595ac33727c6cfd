/*
 * Indicator row kinds for LCA tables, numbered implicitly from None = 0, so GWP = 1 and EE2 = 25.
 */
namespace VeldaZo.Enums
{
    public enum LcaRowType
    {
        None = 0,
        GWP,
        ODP,
        AP,
        EP,
        POCP,
        ADPE,
        ADPF,
        PERE,
        PERM,
        PERT,
        PENRE,
        PENRM,
        PENRT,
        SM,
        RSF,
        NRSF,
        FW,
        HWD,
        NHWD,
        RWD,
        CRU,
        MFR,
        MER,
        EE1,
        EE2
    }
}

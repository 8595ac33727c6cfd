/*
 * LCA column identifiers whose numbers are set explicitly and do not follow declaration order, so
 * members can be reordered but no number may change. None cannot be referenced by name and is the
 * zero value.
 */
using System;

namespace VeldaZo.Enums
{
    public enum LcaColumn
    {
        [Obsolete("Default deserialization, do not use", true)]
        None = 0,
        A1 = 1,
        A2 = 2,
        A3 = 3,
        A4 = 4,
        A5 = 5,
        B1 = 6,
        /// <summary>
        /// The 21 sub-columns of B1 to B7 take 31 to 51, three per parent, so B11 = 31 and B73 =
        /// 51; the next unused number is 52.
        /// </summary>
        B11 = 31,
        B12 = 32,
        B13 = 33,
        B2 = 7,
        B21 = 34,
        B22 = 35,
        B23 = 36,
        B3 = 8,
        B31 = 37,
        B32 = 38,
        B33 = 39,
        B4 = 9,
        B41 = 40,
        B42 = 41,
        B43 = 42,
        B5 = 10,
        B51 = 43,
        B52 = 44,
        B53 = 45,
        B6 = 11,
        B61 = 46,
        B62 = 47,
        B63 = 48,
        B7 = 12,
        B71 = 49,
        B72 = 50,
        B73 = 51,
        C1 = 13,
        C2 = 14,
        /// <summary>
        /// C2's sub-columns take 28 to 30, after A1A3 = 27, whereas C3 and C4's sub-columns sit
        /// directly after their parents at 16 to 22.
        /// </summary>
        C21 = 28,
        C22 = 29,
        C23 = 30,
        C3 = 15,
        C31 = 16,
        C32 = 17,
        C33 = 18,
        C4 = 19,
        C41 = 20,
        C42 = 21,
        C43 = 22,
        D = 23,
        D1 = 24,
        D2 = 25,
        D3 = 26,
        A1A3 = 27
    }
}

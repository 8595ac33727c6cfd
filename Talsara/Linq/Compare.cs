/*
 * Makes an IEqualityComparer that treats two items as equal when the keys chosen by the selector
 * are equal.
 */
using System;
using System.Collections.Generic;

namespace Talsara.Linq
{
    public static class Compare
    {
        public static IEqualityComparer<T> By<T, TIdentity>(Func<T, TIdentity> identitySelector)
        {
            return new EqualityComparer<T, TIdentity>(identitySelector);
        }
    }
}

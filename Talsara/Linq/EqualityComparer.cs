/*
 * Compares items only by the key the selector returns. Equals uses Object.Equals on the two keys,
 * so two null keys count as equal. GetHashCode hashes the key, so items with equal keys share a
 * hash code.
 */
using System.Collections.Generic;

namespace Talsara.Linq
{
    public class EqualityComparer<T, TIdentity> : IEqualityComparer<T>
    {
        private readonly System.Func<T, TIdentity> identitySelector;

        public EqualityComparer(System.Func<T, TIdentity> identitySelector)
        {
            this.identitySelector = identitySelector;
        }
        public bool Equals(T x, T y)
        {
            return System.Object.Equals(this.identitySelector(x), this.identitySelector(y));
        }
        public int GetHashCode(T obj)
        {
            return this.identitySelector(obj).GetHashCode();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
namespace Talsara.DataStructures
{
    /// <summary>
    /// Represents a collection of Mathematical set for binary operations
    /// </summary>
    /// <typeparam name="T">Type of the set items</typeparam>
    public class Set<T> : List<T>
    {
        /// <summary>
        /// Creates an empty set
        /// </summary>
        public Set()
        {
            
        }

        /// <summary>
        /// Creates a set copying another set
        /// </summary>
        /// <param name="items">Items of the other set</param>
        public Set(IEnumerable<T> items) : base(items)
        {
            
        }

        /// <summary>
        /// Gets the set items hash
        /// </summary>
        /// <returns>A computed set hash code</returns>
        public override int GetHashCode()
        {
            // The unsigned sum wraps on overflow instead of throwing, and addition ignores order,
            // so {3, 5} and {5, 3} both hash to 8, in line with the order-independent equality.
            return (int)this.Aggregate((uint)0, (current, item) => current + (uint)item.GetHashCode());
        }

        /// <summary>
        /// Compares the current set with another object for equality
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>True if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only the exact runtime type matches, so a derived set never equals a base set.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Set<T>)obj);
        }

        private bool Equals(Set<T> other)
        {
            // This delegates to the order-insensitive == operator.
            return this == other;
        }
        
        /// <summary>
        /// Union operator
        /// </summary>
        /// <param name="a">First set</param>
        /// <param name="b">Second set</param>
        /// <returns>A new set that contains the union.</returns>
        public static Set<T> operator +(Set<T> a, Set<T> b)
        {
            if (a == null && b == null)
            {
                return new Set<T>();
            }
            if (a == null)
            {
                // This returns the same instance rather than a copy, so later changes to the
                // result also change b.
                return b;
            }
            if (b == null)
            {
                return a;
            }
            // Concat keeps duplicates, with a's items before b's.
            return new Set<T>(a.Concat(b));
        }

        /// <summary>
        /// Difference operator
        /// </summary>
        /// <param name="a">First set</param>
        /// <param name="b">Second set</param>
        /// <returns>A new set that contains the difference.</returns>
        public static Set<T> operator -(Set<T> a, Set<T> b)
        {
            if (a == null && b == null)
            {
                return new Set<T>();
            }
            if (a == null)
            {
                return new Set<T>();
            }
            if (b == null)
            {
                return a;
            }
            // Except returns only distinct items of a, so repeated items in a collapse to one.
            return new Set<T>(a.Except(b));
        }

        /// <summary>
        /// Tensor product operator
        /// </summary>
        /// <param name="a">First set</param>
        /// <param name="b">Second set</param>
        /// <returns>A new set that contains the tensor product.</returns>
        public static Set<Set<T>> operator *(Set<T> a, Set<T> b)
        {
            if (a == null && b == null)
            {
                return new Set<Set<T>>();
            }
            if (a == null)
            {
                // With one side null, the result holds the other set itself as its single element.
                return new Set<Set<T>>() {b};
            }
            if (b == null)
            {
                return new Set<Set<T>>() {a};
            }
            var seqs = new[] {a, b};
            IEnumerable<IEnumerable<T>> emptyProduct = new[] {Enumerable.Empty<T>()};
            // The fold starts from one empty tuple and appends each item of a, then each item of
            // b, so {1, 2} * {3} yields {1, 3} and {2, 3}.
            var res = seqs.Aggregate( emptyProduct,  
                (accumulator, sequence) => 
                    from accseq in accumulator from item in sequence select accseq.Concat(new[] {item}));
            // Each tuple becomes its own inner set, in a-then-b item order.
            return new Set<Set<T>>(res.Select(x=>new Set<T>(x)));
        }

        /// <summary>
        /// Equality operator
        /// </summary>
        /// <param name="a">First set</param>
        /// <param name="b">Second set</param>
        /// <returns>True if the sets are equal, false if not.</returns>
        public static bool operator ==(Set<T> a, Set<T> b)
        {
            // Covers both-null and same-instance cases.
            if (ReferenceEquals(a,b))
            {
                return true;
            }
            // True when exactly one side is null; ReferenceEquals avoids re-entering this
            // operator.
            if (ReferenceEquals(a,null) ^ ReferenceEquals(b,null))
            {
                return false;
            }
            // Each item of a is matched to and removed from a copy of b, so T need not be
            // orderable. Duplicates count, so {1, 1, 2} is not equal to {1, 2} because the lengths differ.
            if (a.Count != b.Count) return false;
            var rest = new List<T>(b);
            return a.All(x => rest.Remove(x));
        }

        /// <summary>
        /// Different operator
        /// </summary>
        /// <param name="a">First set</param>
        /// <param name="b">Second set</param>
        /// <returns>False if the sets are equal, true if not.</returns>
        public static bool operator !=(Set<T> a, Set<T> b)
        {
            return !(a == b);
        }
    }
}

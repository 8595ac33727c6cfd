namespace Talsara.MathTools
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Talsara.Extensions;

    /// <summary>
    /// The statistics extensions.
    /// </summary>
    public static class StatisticsExtensions
    {
        /// <summary>
        /// The coalesce.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        public static IEnumerable<T> Coalesce<T>(this IEnumerable<T?> source) where T : struct
        {
            // Nulls are dropped rather than replaced, so the result can be shorter than the
            // source; an all-null or empty source yields an empty sequence.
            return (source.Where((x) => x.HasValue).Select((x) => x.Value));
        }

        /// <summary>
        /// The covariance.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public static double Covariance(this IEnumerable<double> source, IEnumerable<double> other)
        {
            // Both sequences are counted here and read again below, so each is enumerated several
            // times; a lazy source that yields different items on each pass gives an inconsistent
            // result.
            int count = source.Count();
            if (count != other.Count())
            {
                throw new ArgumentException("Collections are not of the same length", "other");
            }

            // Average throws InvalidOperationException on an empty sequence, so two empty inputs
            // fail here even though their lengths match.
            double avg1 = source.Average();
            double avg2 = other.Average();

            double covariance = 0;
            // ElementAt on a plain IEnumerable restarts from the beginning each time, so this loop
            // is quadratic in the length unless the source is a list or array.
            for (int i = 0; i < count; i++)
            {
                // (sourceX[i] — meanX) (otherY[i] — meanY) + (sourceX[i+1] — meanX) (otherY[i+1] — meanY) + ... + (sourceX[n] — meanX) (otherY[n] — meanY)
                covariance += (source.ElementAt(i) - avg1) * (other.ElementAt(i) - avg2);
            }

            // Dividing by N gives the population covariance, which pairs with StandardDeviationP
            // in Pearson. For source {1, 2, 3} and other {2, 4, 6}, the means are 2 and 4, the
            // products sum to 2 + 0 + 2 = 4, and 4 / 3 ≈ 1.333.
            return covariance / count; // sum of products of deviations divided by N
        }

        /// <summary>
        /// The median.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        public static decimal Median(this IEnumerable<decimal> source)
        {
            // OrderBy is deferred, so the sort runs again on the Count call and on every ElementAt
            // call below.
            IOrderedEnumerable<decimal> sortedNumbers = source.OrderBy((number) => number);

            int numberCount = sortedNumbers.Count();
            int halfIndex = numberCount / 2;

            // An even count averages the two middle items: {1, 2, 3, 4} gives count 4, halfIndex
            // 2, and (3 + 2) / 2 = 2.5. On an empty source the count is 0 and ElementAt(-1) throws
            // ArgumentOutOfRangeException.
            if ((numberCount % 2) == 0)
            {
                return (sortedNumbers.ElementAt(halfIndex) + sortedNumbers.ElementAt(halfIndex - 1)) / 2;
            }

            // With an odd count, halfIndex is the exact middle: {5, 1, 9} gives count 3, halfIndex
            // 1, so the sorted {1, 5, 9} returns 5.
            return sortedNumbers.ElementAt(halfIndex);
        }

        /// <summary>
        /// The median.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double Median(this IEnumerable<double> source)
        {
            IOrderedEnumerable<double> sortedNumbers = source.OrderBy((number) => number);

            int numberCount = sortedNumbers.Count();
            int halfIndex = numberCount / 2;

            if ((numberCount % 2) == 0)
            {
                // NaN sorts first under the default double comparer, so it can land in the middle
                // and make the median NaN.
                return (sortedNumbers.ElementAt(halfIndex) + sortedNumbers.ElementAt(halfIndex - 1)) / 2;
            }

            return sortedNumbers.ElementAt(halfIndex);
        }

        /// <summary>
        /// The median.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="float"/>.
        /// </returns>
        public static float Median(this IEnumerable<float> source)
        {
            IOrderedEnumerable<float> sortedNumbers = source.OrderBy((number) => number);

            int numberCount = sortedNumbers.Count();
            int halfIndex = numberCount / 2;

            if ((numberCount % 2) == 0)
            {
                return (sortedNumbers.ElementAt(halfIndex) + sortedNumbers.ElementAt(halfIndex - 1)) / 2;
            }

            return sortedNumbers.ElementAt(halfIndex);
        }

        /// <summary>
        /// The median.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double Median(this IEnumerable<int> source)
        {
            // The values are cast to double before averaging so that an even count keeps its
            // fraction, and so the sum of two large values cannot overflow int: {1, 2} gives 1.5,
            // not 1.
            IEnumerable<double> sortedNumbers = source.OrderBy((number) => number).Select((number) => (double)number);

            int numberCount = sortedNumbers.Count();
            int halfIndex = numberCount / 2;

            if ((numberCount % 2) == 0)
            {
                return (sortedNumbers.ElementAt(halfIndex) + sortedNumbers.ElementAt(halfIndex - 1)) / 2;
            }

            return sortedNumbers.ElementAt(halfIndex);
        }

        /// <summary>
        /// The median.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double Median(this IEnumerable<long> source)
        {
            // Long values beyond 2^53 lose precision in the cast to double.
            IEnumerable<double> sortedNumbers = source.OrderBy((number) => number).Select((number) => (double)number);

            int numberCount = sortedNumbers.Count();
            int halfIndex = numberCount / 2;

            if ((numberCount % 2) == 0)
            {
                return (sortedNumbers.ElementAt(halfIndex) + sortedNumbers.ElementAt(halfIndex - 1)) / 2;
            }

            return sortedNumbers.ElementAt(halfIndex);
        }

        /// <summary>
        /// The range.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static decimal Range(this IEnumerable<decimal> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Max and Min each enumerate the source and throw InvalidOperationException when it is
            // empty.
            return source.Max() - source.Min();
        }

        /// <summary>
        /// The range.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double Range(this IEnumerable<double> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.Max() - source.Min();
        }

        /// <summary>
        /// The range.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="float"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static float Range(this IEnumerable<float> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return source.Max() - source.Min();
        }

        /// <summary>
        /// The range.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static int Range(this IEnumerable<int> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // This subtraction is unchecked in a default build, so a wide spread wraps around:
            // {int.MinValue, int.MaxValue} returns -1.
            return source.Max() - source.Min();
        }

        /// <summary>
        /// The range.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="long"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static long Range(this IEnumerable<long> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // The same wrap-around applies to long when the values span more than long.MaxValue.
            return source.Max() - source.Min();
        }

        /// <summary>
        /// Returns the most common elements in the source, ignoring null values.
        /// </summary>
        /// <typeparam name="T">
        /// Any value type (<![CDATA[struct]]>) which implements <see cref="IComparable{T}"/>.
        /// </typeparam>
        /// <param name="source">
        /// A <see cref="IEnumerable{T}"/> containing nullable <typeparamref name="T"/> values.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> of most common objects in the source.
        /// If the source holds no values, the result is empty.
        /// </returns>
        public static IEnumerable<T> Modes<T>(this IEnumerable<T?> source) where T : struct
        {
            // Without the Any check, an all-null source would reach the loop in the non-nullable
            // overload; with it, that case returns empty directly.
            var coalesced = Coalesce(source);
            return coalesced.Any() ? Modes(coalesced) : Enumerable.Empty<T>();
        }

        /// <summary>
        /// Returns the most common elements in the source.
        /// </summary>
        /// <typeparam name="T">
        /// Any value type (<![CDATA[struct]]>) which implements <see cref="IComparable{T}"/>.
        /// </typeparam>
        /// <param name="source">
        /// A <see cref="IEnumerable{T}"/> containing <typeparamref name="T"/> values.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> of most common objects in the source.
        /// If no element is common in the source, the result is empty.
        /// </returns>
        public static IEnumerable<T> Modes<T>(this IEnumerable<T> source) where T : struct
        {
            List<T> modes = new List<T>();
            
            IEnumerable<T> leftover = source;
            int topCount = 0;
            // Each pass removes every copy of the current mode and looks again, and a mode less
            // frequent than the first ends the search, so the list collects only the values tied
            // for the highest frequency. For {1, 1, 1, 2, 2, 3} it returns {1}. The loop stops once no
            // value repeats or at most one item is left.
            for (T? mode = leftover.Mode(); mode.HasValue && leftover.Count() > 1; mode = leftover.Mode())
            {
                int modeCount = leftover.Count((x) => x.Equals(mode.Value));
                if (modeCount < topCount)
                {
                    break;
                }

                topCount = modeCount;
                modes.Add(mode.Value);
                // ToArray fixes the filtered set so the captured mode variable, which changes on
                // the next pass, does not alter the earlier filters.
                leftover = leftover.Where((x) => !x.Equals(mode)).ToArray();
            }

            return modes;
        }

        /// <summary>
        /// The mode.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public static T? Mode<T>(this IEnumerable<T?> source) where T : struct
        {
            var coalesced = Coalesce(source);
            return coalesced.Any() ? Mode(coalesced) : null;
        }

        /// <summary>
        /// The mode.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <typeparam name="T">
        /// </typeparam>
        /// <returns>
        /// The <see cref="object"/>.
        /// </returns>
        public static T? Mode<T>(this IEnumerable<T> source) where T : struct
        {
            // Sorting puts equal values next to each other, so one pass counting runs of equal
            // values finds the longest run.
            IOrderedEnumerable<T> orderedNumbers = source.OrderBy((number) => number);

            int tempCount = 0, count = 0;
            T tempValue = default(T), value = default(T);

            foreach (T number in orderedNumbers)
            {
                // tempValue starts as default(T) while tempCount starts at 0, so a leading run of
                // default values counts one short: {0, 0, 5} gives a count of 1 for the zeros.
                if (!tempValue.Equals(number))
                {
                    tempValue = number;
                    tempCount = 1;
                }
                else
                {
                    tempCount += 1;
                }

                // The strict greater-than keeps the first longest run, so on a tie the smallest
                // value wins.
                if (tempCount > count)
                {
                    count = tempCount;
                    value = tempValue;
                }
            }

            // A best count of 1 or less means no value repeats, and null signals that there is no
            // mode.
            return count <= 1 ? null : (T?)value;
        }

        /// <summary>
        /// The pearson.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        public static decimal Pearson(this IEnumerable<decimal> source, IEnumerable<decimal> other)
        {
            // The calculation runs in double, so precision beyond double is lost, and a NaN result
            // from constant input throws OverflowException in the cast back to decimal.
            return
                (decimal)
                Pearson(source.Select((x) => (double)x), other.Select((x) => (double)x));
        }

        /// <summary>
        /// The pearson.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// </exception>
        public static double Pearson(this IEnumerable<double> source, IEnumerable<double> other)
        {
            if (source.Count() != other.Count())
            {
                throw new ArgumentException("Collections are not of the same length", "other");
            }

            // Covariance and the standard deviations both use population (N) divisors, so the N
            // cancels and the result lies in [-1, 1]. A constant input gives a deviation of 0, and
            // the division yields NaN.
            return source.Covariance(other) / (source.StandardDeviationP() * other.StandardDeviationP());
        }

        /// <summary>
        /// The pearson.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="float"/>.
        /// </returns>
        public static float Pearson(this IEnumerable<float> source, IEnumerable<float> other)
        {
            return (float)Pearson(source.Select((x) => (double)x), other.Select((x) => (double)x));
        }

        /// <summary>
        /// The pearson.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double Pearson(this IEnumerable<int> source, IEnumerable<int> other)
        {
            return Pearson(source.Select((x) => (double)x), other.Select((x) => (double)x));
        }

        /// <summary>
        /// The pearson.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        public static double Pearson(this IEnumerable<long> source, IEnumerable<long> other)
        {
            return Pearson(source.Select((x) => (double)x), other.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static decimal StandardDeviation(this IEnumerable<decimal> source)
        {
            return (decimal)StandardDeviation(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double StandardDeviation(this IEnumerable<double> source)
        {
            return Math.Sqrt(source.Variance());
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static float StandardDeviation(this IEnumerable<float> source)
        {
            return (float)StandardDeviation(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double StandardDeviation(this IEnumerable<int> source)
        {
            return StandardDeviation(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double StandardDeviation(this IEnumerable<long> source)
        {
            return StandardDeviation(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="decimal"/>.
        /// </returns>
        public static decimal StandardDeviationP(this IEnumerable<decimal> source)
        {
            return (decimal)StandardDeviationP(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double StandardDeviationP(this IEnumerable<double> source)
        {
            return Math.Sqrt(source.VarianceP());
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static float StandardDeviationP(this IEnumerable<float> source)
        {
            return (float)StandardDeviationP(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double StandardDeviationP(this IEnumerable<int> source)
        {
            return StandardDeviationP(source.Select((x) => (double)x));
        }

        /// <summary>
        /// The standard deviation.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The standard deviation in value units.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double StandardDeviationP(this IEnumerable<long> source)
        {
            return StandardDeviationP(source.Select((x) => (double)x));
        }

        /// <summary>
        /// Returns the sample variance.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        public static double Variance(this IEnumerable<double> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Returning 0 here keeps an empty source from reaching Average, which would throw.
            if (source.None())
            {
                return 0;
            }

            double avg = source.Average();

            // The += inside the lambda only returns the new total; the accumulator is not changed
            // outside the call.
            double d = source.Aggregate(0.0, (total, next) => total += (next - avg) * (next - avg));

            // The N - 1 divisor gives the sample variance. A single item makes this 0 / 0, which
            // is NaN. For {2, 4, 6} the squared deviations sum to 8, so 8 / 2 = 4.
            return d / (source.Count() - 1);
        }

        /// <summary>
        /// Returns the population variance.
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        /// <returns>
        /// The <see cref="double"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// </exception>
        /// <remarks>
        /// Reference: http://www.emathhelp.net/articles/population-and-sample-standard-deviation#population-standard-deviation
        /// </remarks>
        public static double VarianceP(this IEnumerable<double> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (source.None())
            {
                return 0;
            }

            double avg = source.Average();

            double d = source.Aggregate(0.0, (total, next) => total += (next - avg) * (next - avg));

            // Dividing by N gives the population variance, so one item gives 0. For {2, 4, 6} this
            // is 8 / 3 ≈ 2.667.
            return d / (source.Count());
        }
    }
}

/*
 * Builds a WPF Thickness from a short string of letters, each letter selecting one of five spacing
 * sizes. One letter sets all four sides, two letters set horizontal then vertical, and four
 * letters set left, top, right and bottom in order. Any other length, or a null, empty or
 * whitespace string, yields a Thickness of all zeros. The sizes are static properties shared by
 * every use and fall back to built-in constants until assigned, so an assignment only affects
 * values provided after it.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Talsara.Wpf.MarkupExtensions
{
    public class Margin : MarkupExtension
    {
        public Margin()
        {
        }

        /// <summary>
        /// Lets XAML pass the letter string as a positional argument instead of naming Config.
        /// </summary>
        public Margin(string config)
        {
            Config = config;
        }

        #region Static Properties

        private const double DISTANCE_HUGE_DEFAULT = 60;
        private const double DISTANCE_LARGE_DEFAULT = 30;
        private const double DISTANCE_MEDIUM_DEFAULT = 10;
        private const double DISTANCE_SMALL_DEFAULT = 5;
        private const double DISTANCE_ZERO_DEFAULT = 0;

        /// <summary>
        /// Each field stays null until its public setter runs, and until then the matching getter
        /// returns the constant default.
        /// </summary>
        private static double? _distanceH;
        private static double? _distanceL;
        private static double? _distanceM;
        private static double? _distanceS;
        private static double? _distanceZero;

        public static double DistanceH { get { return _distanceH ?? DISTANCE_HUGE_DEFAULT; } set { _distanceH = value; } }
        public static double DistanceL { get { return _distanceL ?? DISTANCE_LARGE_DEFAULT; } set { _distanceL = value; } }
        public static double DistanceM { get { return _distanceM ?? DISTANCE_MEDIUM_DEFAULT; } set { _distanceM = value; } }
        public static double DistanceS { get { return _distanceS ?? DISTANCE_SMALL_DEFAULT; } set { _distanceS = value; } }
        public static double DistanceZero { get { return _distanceZero ?? DISTANCE_ZERO_DEFAULT; } set { _distanceZero = value; } }

        #endregion

        #region Properties

        public string Config { get; set; }

        #endregion
        
        #region Methods

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // default(Thickness) has all four sides set to zero.
            if (string.IsNullOrWhiteSpace(Config))
                return default(Thickness);

            // A length of three is not a listed case, so it falls to the default branch.
            switch (Config.Length)
            {
                case 1:
                    {
                        double distance = GetDistance(Config[0]);

                        return new Thickness(distance);
                    }
                // Example with default sizes: "LS" gives left 30, top 5, right 30, bottom 5.
                case 2:
                    {
                        double horizontalDistance = GetDistance(Config[0]);
                        double verticalDistance = GetDistance(Config[1]);

                        return new Thickness(horizontalDistance, verticalDistance, horizontalDistance, verticalDistance);
                    }
                // Example with default sizes: "MZHs" gives left 10, top 0 because Z is not a size
                // letter, right 60 and bottom 5.
                case 4:
                    {
                        double left = GetDistance(Config[0]);
                        double top = GetDistance(Config[1]);
                        double right = GetDistance(Config[2]);
                        double bottom = GetDistance(Config[3]);

                        return new Thickness(left, top, right, bottom);
                    }
                default:
                    return default(Thickness);
            }
        }
        /// <summary>
        /// The four size letters match in either case; any other character, including digits and
        /// spaces, maps to DistanceZero rather than throwing.
        /// </summary>
        private static double GetDistance(char distanceKey)
        {
            switch (distanceKey)
            {
                case 'H':
                case 'h':
                    return DistanceH;
                case 'L':
                case 'l':
                    return DistanceL;
                case 'M':
                case 'm':
                    return DistanceM;
                case 'S':
                case 's':
                    return DistanceS;
                default:
                    return DistanceZero;
            }
        }

        #endregion

    }
}

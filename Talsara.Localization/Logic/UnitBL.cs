using Talsara.Units;

namespace Talsara.Localization.Logic {
    /// <summary>
    /// Container for the localization information about units (kilogram, meter)
    /// </summary>
    public static class UnitBL {
        /// <summary>
        /// Application wide accessible property to set the system 
        /// of units for all controls and elements.
        /// </summary>
        public static UnitSystem CurrentUnitSystem { get; set; }

        /// <summary>
        /// Set if the unit manager has been initialized
        /// </summary>
        private static bool _isInitialized;

        /// <summary>
        /// Initializes unit manager to recognize elements from Talsara.Units
        /// </summary>
        public static void Initialize() {
            // Guards against registering the units assembly twice; the flag is set before
            // registration, so a failed registration is not retried.
            if ( _isInitialized ) return;
            _isInitialized = true;
            UnitManager.RegisterByAssembly( typeof ( UnitManager ).Assembly );
        }

        /// <summary>
        /// Converts kilogram to pounds. Example: 2.333 kg -> 5.1434 lbs.
        /// </summary>
        public static double Kilogram2Pounds( double kilogram ) {
            // Every conversion calls Initialize first, so unit names resolve even if no caller
            // initialized the manager.
            Initialize();
            var kg = new Amount( kilogram, "kilogram" );
            return kg.ConvertedTo( "pound" ).Value;
        }

        /// <summary>
        /// Converts pounds to kilograms. Example: 0.28 lb -> 0.127 kg.
        /// </summary>
        public static double Pounds2Kilograms( double pounds ) {
            Initialize();
            var lb = new Amount( pounds, "pound" );
            return lb.ConvertedTo( "kilogram" ).Value;
        }

        /// <summary>
        /// Helper function to calculate the weight of an item corresponding to 
        /// the currently selected <see cref="UnitSystem"/>.
        /// </summary>
        /// <param name="kilograms">Weight measured in kilogram.</param>
        public static double GetLocalizedWeight( double kilograms ) {
            // Any system other than Metric is treated as imperial and converted to pounds.
            return CurrentUnitSystem == UnitSystem.Metric ? kilograms : Kilogram2Pounds( kilograms );
        }

        /// <summary>
        /// Helper function to format the weight corresponding to 
        /// the currently selected <see cref="UnitSystem"/>.
        /// </summary>
        /// <param name="kilograms">Weight measured in kilogram</param>
        public static string GetDisplayWeight( double kilograms ) {
            var weight = GetLocalizedWeight( kilograms );
            // Both branches round to two decimals, e.g. 2.333 kg shows as "2.33 kg" or "5.14 lbs".
            return CurrentUnitSystem == UnitSystem.Metric
                       ? string.Format( "{0:F2} kg", weight )
                       : string.Format( "{0:F2} lbs", weight );
        }

        /// <summary>
        /// Converts inch to meter. Example: 10 in = 0.254 m.
        /// </summary>
        /// <param name="inch">Inch measured according to US and UK system.</param>
        /// <returns></returns>
        public static double Inch2Meter( double inch ) {
            Initialize();
            var kg = new Amount( inch, "in" );
            return kg.ConvertedTo( "meter" ).Value;
        }

        /// <summary>
        /// Converts meter to inch. Example: 15 m = 590.55 in.
        /// </summary>
        /// <param name="meter">Meter measured according to SI units.</param>
        /// <returns>Meter converted to inch according to US and UK system.</returns>
        public static double Meter2Inch( double meter ) {
            Initialize();
            var gr = new Amount( meter, "meter" );
            return gr.ConvertedTo( "in" ).Value;
        }

        /// <summary>
        /// Converts meter to foot. Example: 15 m = 49.2126 foot.
        /// </summary>
        /// <param name="meter">Meter measured according to SI units.</param>
        /// <returns>Meter converted to foot according to US and UK system.</returns>
        public static double Meter2Foot( double meter ) {
            Initialize();
            var gr = new Amount( meter, "meter" );
            return gr.ConvertedTo( "foot" ).Value;
        }

        /// <summary>
        /// Converts foot to meter. Example: 12 foot = 3.6576 meter.
        /// </summary>
        /// <param name="feet">Length in foot.</param>
        /// <returns>Length converted to meter.</returns>
        public static double Foot2Meter( double feet ) {
            Initialize();
            var ft = new Amount(feet, "foot");
            return ft.ConvertedTo("meter").Value;
        }

        /// <summary>
        /// Helper function to calculate the length of an item corresponding to 
        /// the currently selected <see cref="UnitSystem"/>.
        /// </summary>
        /// <param name="meter">Length measured in meter.</param>
        public static double GetLocalizedLength( double meter ) {
            // Imperial lengths are given in inches, not feet, so 15 m becomes about 590.55.
            return CurrentUnitSystem == UnitSystem.Metric ? meter : Meter2Inch( meter );
        }

        /// <summary>
        /// Helper function to format the length of an item corresponding to 
        /// the currently selected <see cref="UnitSystem"/>.
        /// </summary>
        /// <param name="meter">Length measured in meter.</param>
        public static string GetDisplayLength( double meter ) {
            var length = GetLocalizedLength( meter );
            // Both branches round to two decimals, e.g. 1.6 m shows as "1.60 m", and inches
            // keep two decimals.
            return CurrentUnitSystem == UnitSystem.Metric
                       ? string.Format( "{0:F2} m", length )
                       : string.Format( "{0:F2} inch", length );
        }

        /// <summary>
        /// Number of decimals that should be displayed in number controls.
        /// </summary>
        public static int Accuracy { get; set; }
    }
}

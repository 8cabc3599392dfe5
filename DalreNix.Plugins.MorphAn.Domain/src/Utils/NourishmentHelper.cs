namespace DalreNix.Plugins.MorphAn.Domain.Utils
{
    /// <summary>
    /// Helper methods for dealing with nourishments.
    /// </summary>
    public static class NourishmentHelper
    {
        /// <summary>
        /// Determines if the <paramref name="nourishmentType"/> string contains any supported underwater nourishment types
        /// like 'Oever', 'Onder water' or 'Onderwater'.
        /// </summary>
        public static bool IsSupportedNourishmentAtWater(string nourishmentType)
        {
            // A null type string throws here; matching ignores case and accepts the type word
            // anywhere in the text.
            var nourishmentLower = nourishmentType.ToLower();

            return nourishmentLower.Contains("oever") || nourishmentLower.Contains("onderwater") || nourishmentLower.Contains("onder water");
        }

        /// <summary>
        /// Determines if the <paramref name="nourishmentType"/> string contains any supported 'duin' nourishment.
        /// like 'Duin', 'Duin1' or 'Duin2'.
        /// </summary>
        public static bool IsSupportedNourishmentAtDune(string nourishmentType)
        {
            // Any text containing "duin" in any case matches, so "Duin1" and "Duin2" are both
            // accepted.
            return nourishmentType.ToLower().Contains("duin");
        }

        /// <summary>
        /// Determines if a location lies within the bounds of the nourishment defined by its start and end locations.
        /// </summary>
        public static bool IsNourishmentForLocation(Nourishment nourishment, TransectLocation location)
        {
            // Only the start location's AreaId is checked, and the offset bounds are inclusive at
            // both ends.
            return nourishment.StartLocation.AreaId == location.AreaId && nourishment.StartLocation.Offset <= location.Offset
                   && location.Offset <= nourishment.EndLocation.Offset;
        }
    }
}

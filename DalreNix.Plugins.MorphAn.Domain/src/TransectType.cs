using System;

namespace DalreNix.Plugins.MorphAn.Domain
{
#region Transect type descriptors

    /// <summary>
    /// Predefined transect types
    /// DryMeasurement: read from file at beginning of data cycle e.g. drydata or dry survey, located above waterline
    /// WetMeasurement: read from file at beginning of data cycle e.g. wetdata, below waterline
    /// Interpolated: constructed from several different data cycles, in this case preferably this enum ought to be split in several other types
    /// JarkusMeasurement: as a suclass of interpolated: containing data from the csv m-file from Jarkus. The bottom part is located below waterline, top part is located above.
    /// </summary>
    [Serializable]
    public enum TransectType
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so inserting or reordering members changes the
        /// numbers of all later ones.
        /// </summary>
        DryMeasurement = 0,
        WetMeasurement,
        Interpolated,
        JarkusMeasurement,
        ExtendedGroin,
        HelpGroin,
        Edited,
    }
#endregion
}

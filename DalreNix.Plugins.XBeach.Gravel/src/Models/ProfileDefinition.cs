/*
 * Holds the inputs for one cross-shore profile. It keeps a measured transect, which is used when
 * ConstructFromMeasurement is true, and also crest, land, toe and depth levels with three slopes
 * for building a schematized profile. DeepClone copies every member and then gives the copy a new
 * Transect built from the original.
 */
using ObraZo.Shell.Core;
using ObraZo.Utils;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Data;
using ObraZo.Utils.Reflection;
using DalreNix.Plugins.MorphAn.Domain;

namespace DalreNix.Plugins.XBeach.Gravel.Models
{
    [Entity]
    public class ProfileDefinition : Unique<long>, IProjectItemOwned
    {
        public virtual bool ConstructFromMeasurement { get; set; }

        [NoNotifyPropertyChange]
        [NoNotifyCollectionChange]
        public IProjectItem Owner { get; set; }

        /// <summary>
        /// The name is fixed, and any value assigned is ignored.
        /// </summary>
        [NoNotifyPropertyChange]
        public string Name { get { return "Profile"; } set { } }

        public virtual ITransect MeasuredTransect
        {
            get; set;
        }

        public virtual double CrestLevel { get; set; }
        public virtual double LandLevel { get; set; }
        public virtual double ToeDepth { get; set; }
        public virtual double OffshoreDepth { get; set; }
        public virtual double Width { get; set; }
        public virtual double ForeShoreSlope { get; set; }
        public virtual double BeachSlope { get; set; }
        public virtual double BackSlope { get; set; }

        /// <summary>
        /// The defaults are a crest at 5 that is 10 wide, land at 0, toe at -5, offshore bottom at
        /// -12, and slopes of 1:8 for the beach, 1:15 behind the crest and 1:100 for the foreshore.
        /// </summary>
        public ProfileDefinition()
        {
            ConstructFromMeasurement = false;
            MeasuredTransect = new Transect();

            CrestLevel = 5;
            Width = 10;
            BeachSlope = 0.125;
            BackSlope = 1.0/15;
            ToeDepth = -5;
            LandLevel = 0;
            OffshoreDepth = -12;
            ForeShoreSlope = 0.01;
        }

        public object DeepClone()
        {
            var clone = this.MemberwiseClone<ProfileDefinition>();

            clone.MeasuredTransect = new Transect(MeasuredTransect);

            return clone;
        }
    }
}

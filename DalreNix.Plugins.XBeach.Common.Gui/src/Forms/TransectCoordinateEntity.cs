using ObraZo.Utils.Aop;
using DalreNix.Plugins.MorphAn.Domain;

namespace DalreNix.Plugins.XBeach.Common.Gui.Forms
{
    /// <summary>
    /// To be able to have the x/z properties as both. They are fields in the database context, but must fire
    /// PropertyChanged. That is why we add a property X to the class that forwards all gets/sets to the original instance.
    /// 
    /// So, the instance of this object only lives in memory and does not need to be persisted to database.
    /// </summary>
    [Entity]
    public class TransectCoordinateEntity : TransectCoordinate
    {
        /// <summary>
        /// All reads and writes of X and Z go to this instance, so edits reach the stored point,
        /// not the fields this object inherits.
        /// </summary>
        private readonly TransectCoordinate coordinate;

        /// <summary>
        /// Without a point to wrap, a fresh one is made, so edits land on an unsaved new
        /// coordinate.
        /// </summary>
        public TransectCoordinateEntity() : this(new TransectCoordinate()) {}

        public TransectCoordinateEntity(TransectCoordinate coordinate)
        {
            this.coordinate = coordinate;
        }

        /// <summary>
        /// Hides the inherited X so the wrapper forwards to the stored point.
        /// </summary>
        public double X
        {
            get => coordinate.X;
            set => coordinate.X = value;    // fire property changed / etc implemented with ObraZo.Utils.Aop
        }

        public double Z
        {
            get => coordinate.Z;
            set => coordinate.Z = value;    // fire property changed / etc implemented with ObraZo.Utils.Aop
        }
    }
}

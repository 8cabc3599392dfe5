/*
 * Supplies a constant operand, Value, to the pointwise operation from ValueOperationBase. The
 * Value and OperationType setters each reject a change that would leave Divide paired with 0,
 * logging an error instead.
 */
using ObraZo.Functions.Generic;
using ObraZo.Utils.Aop;
using GeoAPI.Extensions.Coverages;
using GisSharpBlog.NetTopologySuite.Geometries;
using log4net;
using SharpMap.Api.SpatialOperations;

namespace SharpMap.SpatialOperations
{
	[Entity]
	public class SetValueOperation : ValueOperationBase
	{
		private readonly ILog logger = LogManager.GetLogger(typeof (SetValueOperation));

		public SetValueOperation()
		{
		}

		private double valueToSet;

		public virtual double Value
		{
			get { return valueToSet; }
			set
			{
				// A rejected value is only logged: the old value stays and SetDirty is not called.
				if ((OperationType == PointwiseOperationType.Divide) && 0 == value)
				{
					logger.Error("Cannot set value to 0, because the operator is set to division. This will cause a divide by 0 error.");
					return;
				}

				valueToSet = value;
				SetDirty();
			}
		}

		public override PointwiseOperationType OperationType
		{
			get { return base.OperationType; }
			set
			{
				// Value starts at 0, so switching to Divide fails until a nonzero Value has been
				// set first.
				if ((Value == 0) && (value == PointwiseOperationType.Divide))
				{
					logger.Error(
						"Cannot set operator to division, because the value to set is 0. This will cause a divide by 0 error.");
					return;
				}

				base.OperationType = value;
				SetDirty();
			}
		}

		/// <summary>
		/// The location is ignored; every point gets the same operand.
		/// </summary>
		protected override double GetValueForFeature(double x, double y)
		{
			//just return a constant value
			return Value;
		}

		public override string ToString()
		{
			return Name + " : " + Value;
		}
	}
}

using System;
using ObraZo.Units.Properties;
using ObraZo.Utils.Aop;
using ObraZo.Utils.Data;

namespace ObraZo.Units
{
    /// <summary>
    /// Represents generic parameter that have value, default value, valid range and unit.
    /// </summary>
    [Entity]
    public abstract class Parameter : Unique<long>, IMeasurable, IEquatable<Parameter>, ICloneable, IComparable<Parameter>, IComparable
    {
        public Parameter()
        {
            Unit = new Unit();
            Enabled = true;
        }

        public virtual string Description { get; set; }

        public virtual object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual bool Enabled { get; set; }

        public virtual object Clone()
        {
            // The concrete type needs a public parameterless constructor, or CreateInstance
            // throws. Values that implement ICloneable are copied deeply; any other value is
            // shared with the copy.
            var clone =(Parameter)Activator.CreateInstance(GetType());
            clone.ValueType = ValueType;
            clone.DefaultValue = DefaultValue is ICloneable ? ((ICloneable)DefaultValue).Clone() : DefaultValue;
            clone.MinValidValue = MinValidValue is ICloneable ? ((ICloneable)MinValidValue).Clone() : MinValidValue;
            clone.MaxValidValue = MaxValidValue is ICloneable ? ((ICloneable)MaxValidValue).Clone() : MaxValidValue;
            clone.Value = Value is ICloneable ? ((ICloneable)Value).Clone() : Value;
            clone.Unit = Unit != null ? (IUnit)Unit.Clone() : null;
            clone.Enabled = Enabled;
            // In the copy, a null Description or Name becomes an empty string.
            clone.Description = Description != null ? Description.Clone() as string : "";
            clone.Name = Name != null ? Name.Clone() as string : "";
            return clone;
        }
        
        public virtual int CompareTo(object obj)
        {
            var other = obj as Parameter;
            // Null or a non-Parameter returns -1, so this instance sorts before it.
            if (other == null)
            {
                return -1;
            }
            return CompareTo(other);
        }

        public virtual int CompareTo(Parameter other)
        {
            // other must not be null. The comparison is left to Value's own IComparable, which
            // receives other.Value as it is.
            if (Value is IComparable)
            {
                return ((IComparable) Value).CompareTo(other.Value);
            }
            // Thrown when Value is null or not comparable.
            throw new ArgumentException(String.Format(Resources.Parameter_CompareTo_Parameter__0__is_not_comparable_, Value));
        }

        /// <summary>
        /// Only Unit, Value and Name are compared. Description, Enabled, the default value and the
        /// valid range are ignored.
        /// </summary>
        public virtual bool Equals(Parameter parameter)
        {
            if (parameter == null)
            {
                return false;
            }

            if (!Object.Equals(Unit, parameter.Unit))
            {
                return false;
            }

            if (!Object.Equals(Value, parameter.Value))
            {
                return false;
            }

            if (!Object.Equals(Name, parameter.Name))
            {
                return false;
            }

            return true;
        }

        protected Object defaultValue;
        
        public virtual Object DefaultValue
        {
            set { defaultValue = value; }
            get { return defaultValue; }
        }

        protected Object minValidValue;
        
        public virtual Object MinValidValue
        {
            set { minValidValue = value; }
            get { return minValidValue; }
        }

        protected Object maxValidValue;

        public virtual Object MaxValidValue
        {
            set { maxValidValue = value; }
            get { return maxValidValue; }
        }

        public virtual IUnit Unit
        {
            get { return unit; }
            set { unit = value; }
        }
        
        public virtual Type ValueType
        {
            get { return valueType; }
            set
            {
                valueType = value;
                // Setting ValueType replaces DefaultValue: a value type gets its default instance
                // (typeof(int) gives 0), while a reference type or null gives null. Set
                // DefaultValue after ValueType.
                DefaultValue = ValueType != null && ValueType.IsValueType ? Activator.CreateInstance(ValueType) : null;
            } 
        }

        public virtual string Name { get; set; }

        IMeasurable IMeasurable.Clone()
        {
            return (IMeasurable)Clone();
        }

        public virtual string DisplayName
        {
            // Name "Pressure" with unit symbol "bar" gives "Pressure [bar]". With no unit it gives
            // "Pressure [-]".
            get { return String.Format("{0} [{1}]", Name, Unit != null ? Unit.Symbol : "-"); }
        }

        private object value;
        private Type valueType;
        private IUnit unit;
    }
}

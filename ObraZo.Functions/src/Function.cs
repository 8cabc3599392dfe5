/*
 * Keeps a named function as two event-raising lists of variables, its arguments and its
 * components, and hooks their events so that list changes, value changes and property changes of
 * those variables come out of this object's own PropertyChanged and ValuesChanged. Every component
 * is handed the function's argument list. Reads and writes of values go to the first component.
 * The indexer and Evaluate reach argument and component values through internal members that the
 * base class does not support.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ObraZo.Functions.Filters;
using ObraZo.Functions.Generic;
using ObraZo.Utils.Collections;
using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Functions
{
    /// <summary>
    /// A function of its arguments: its components share its argument list, and their values are
    /// shaped by the arguments' values. Changes of names and values are told by PropertyChanged
    /// (sender: the variable that changed) and ValuesChanged.
    /// </summary>
    public class Function : IFunction
    {
        private string name;
        private IEventedList<IVariable> arguments;
        private IEventedList<IVariable> components;
        private IFunctionStore store;

        public Function() : this(null)
        {
        }

        public Function(string name)
        {
            this.name = name;
            Attributes = new Dictionary<string, string>();
            // Arguments is set before Components: the Arguments setter skips its component loop
            // while components is still null, and the Components setter then hands each component
            // this argument list.
            Arguments = new EventedList<IVariable>();
            Components = new EventedList<IVariable>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<FunctionValuesChangingEventArgs> ValuesChanged;

        public virtual string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public IDictionary<string, string> Attributes { get; set; }

        public virtual IEventedList<IVariable> Arguments
        {
            get { return arguments; }
            set
            {
                // Handlers come off the old list and its arguments before the new list is hooked
                // up, so a replaced list no longer reports into this function.
                if (arguments != null)
                {
                    arguments.CollectionChanged -= ArgumentsCollectionChanged;
                    arguments.PropertyChanged -= VariablePropertyChanged;
                    foreach (var argument in arguments)
                    {
                        argument.ValuesChanged -= ArgumentValuesChanged;
                    }
                }
                arguments = value;
                arguments.CollectionChanged += ArgumentsCollectionChanged;
                // A function that is itself a variable does not forward property changes of its
                // arguments; any other function raises them through PropertyChanged with the
                // argument as sender.
                if (!(this is IVariable))
                {
                    arguments.PropertyChanged += VariablePropertyChanged;
                }
                foreach (var argument in arguments)
                {
                    argument.ValuesChanged += ArgumentValuesChanged;
                }
                if (components != null)
                {
                    foreach (var component in components)
                    {
                        // Each component is given the new list object, so the arguments stay
                        // common to the function and its components.
                        component.Arguments = arguments;
                    }
                }
                OnArgumentsChanged();
            }
        }

        public virtual IEventedList<IVariable> Components
        {
            get { return components; }
            set
            {
                if (components != null)
                {
                    components.CollectionChanged -= ComponentsCollectionChanged;
                    components.PropertyChanged -= VariablePropertyChanged;
                    foreach (var component in components)
                    {
                        component.ValuesChanged -= ComponentValuesChanged;
                    }
                }
                components = value;
                components.CollectionChanged += ComponentsCollectionChanged;
                components.PropertyChanged += VariablePropertyChanged;
                foreach (var component in components)
                {
                    component.Arguments = Arguments;
                    component.ValuesChanged += ComponentValuesChanged;
                }
            }
        }

        /// <summary>
        /// Where the values of the arguments and components come from; null for values held in
        /// memory.
        /// </summary>
        public virtual IFunctionStore Store
        {
            get { return store; }
            set
            {
                store = value;
                // The store is pushed down to the arguments and components present now; variables
                // added later are not given it by this setter.
                foreach (var variable in Arguments.Concat(Components))
                {
                    variable.Store = value;
                }
            }
        }

        public virtual object this[params object[] argumentValues]
        {
            get
            {
                // Each argument value is looked up in the argument at the same position: for
                // arguments x and y, this[2.0, 5] finds 2.0 in x and 5 in y, giving for example
                // index [1, 0]. IndexOfValue and GetValueAt throw NotSupportedException in this
                // class, so the argument and component types must override them.
                var index = argumentValues.Select((v, i) => ((Function)Arguments[i]).IndexOfValue(v)).ToArray();
                // A value missing from its argument gives -1, and any -1 makes the result null
                // without reading the component.
                return index.Any(i => i < 0) ? null : ((Function)Components[0]).GetValueAt(index);
            }
            set
            {
                // Writing inserts argument values that are not present yet, so the component can
                // then store the value at the resulting index.
                var index = argumentValues.Select((v, i) => ((Function)Arguments[i]).IndexOfOrInsertValue(v)).ToArray();
                ((Function)Components[0]).SetValueAt(index, value);
            }
        }

        public virtual IMultiDimensionalArray GetValues(params IVariableFilter[] filters)
        {
            return Components[0].GetValues(filters);
        }

        public virtual IMultiDimensionalArray<T> GetValues<T>(params IVariableFilter[] filters)
        {
            return Components[0].GetValues<T>(filters);
        }

        public virtual void SetValues<T>(IEnumerable<T> values, params IVariableFilter[] filters)
        {
            Components[0].SetValues(values, filters);
        }

        /// <summary>
        /// The first component at the argument value of the first value filter: linear (or, for
        /// an argument with constant interpolation, stepwise) between the argument's values, and
        /// held at the first or last value outside them. An empty function gives default(T).
        /// </summary>
        public virtual T Evaluate<T>(params IVariableFilter[] filters)
        {
            // Only the first value filter counts, and only its first value; First throws
            // InvalidOperationException when no value filter is given.
            var filter = filters.OfType<IVariableValueFilter>().First();
            var xs = filter.Variable.Values.Cast<object>().Select(ToDouble).ToArray();
            var ys = Components[0].Values.Cast<object>().Select(ToDouble).ToArray();
            var x = ToDouble(filter.Values[0]);
            if (xs.Length == 0)
            {
                return default(T);
            }

            double y;
            // Outside the argument values the end values are held. With xs = [0, 10, 20] and ys =
            // [1, 3, 7], x = -5 gives 1 and x = 25 gives 7.
            if (x <= xs[0])
            {
                y = ys[0];
            }
            else if (x >= xs[xs.Length - 1])
            {
                y = ys[ys.Length - 1];
            }
            else
            {
                // i is the last argument value not above x; it is at least 0 because xs[0] < x,
                // and below the last index because the last value is above x, so i + 1 exists. For
                // x = 15 above, i = 1.
                var i = Array.FindLastIndex(xs, v => v <= x);
                // The interpolation type is read from the filtered argument, which must be a
                // Function. For x = 15: constant gives ys[1] = 3, linear gives 3 + (7 - 3) * (15 -
                // 10) / (20 - 10) = 5; an exact hit on an argument value returns its component
                // value directly.
                y = ((Function)filter.Variable).Interpolation == InterpolationType.Constant || xs[i] == x
                        ? ys[i]
                        : ys[i] + (ys[i + 1] - ys[i]) * (x - xs[i]) / (xs[i + 1] - xs[i]);
            }
            // Convert.ChangeType throws when double can not be converted to T.
            return (T)Convert.ChangeType(y, typeof(T));
        }

        /// <summary>
        /// A function in memory with the values that the filters select.
        /// </summary>
        public virtual IFunction Filter(params IVariableFilter[] filters)
        {
            var result = new Function(Name) { Attributes = new Dictionary<string, string>(Attributes) };
            foreach (var argument in Arguments)
            {
                // Each argument is copied with Clone's default of no value copying, and its Values
                // are then set to the argument's values under the filters.
                var filtered = (IVariable)((Function)argument).Clone();
                filtered.Values = argument.GetValues(filters);
                result.Arguments.Add(filtered);
            }
            foreach (var component in Components)
            {
                var filtered = (IVariable)((Function)component).Clone();
                // The component is added before its values are set, so ComponentsCollectionChanged
                // has already given it the result's filtered arguments when the values arrive.
                result.Components.Add(filtered);
                filtered.Values = component.GetValues(filters);
            }
            return result;
        }

        /// <summary>
        /// Removes all argument values, and so all component values.
        /// </summary>
        public virtual void Clear()
        {
            // When there are arguments, only they are cleared; a function without arguments clears
            // its components directly.
            foreach (var variable in Arguments.Count > 0 ? Arguments : Components)
            {
                variable.Clear();
            }
        }

        /// <summary>
        /// A function of the same type with copies of the arguments and components, with their
        /// values when copyValues is set.
        /// </summary>
        public virtual object Clone(bool copyValues = false, bool skipArguments = false, bool skipComponents = false)
        {
            // With nonPublic true, CreateInstance needs a parameterless constructor of the runtime
            // type, public or not, so subclasses are cloned as their own type.
            var clone = (Function)Activator.CreateInstance(GetType(), true);
            clone.Name = Name;
            clone.Attributes = new Dictionary<string, string>(Attributes);
            // Arguments are set before Components, so the Components setter gives each cloned
            // component the clone's argument list in place of the list it was cloned with.
            clone.Arguments = new EventedList<IVariable>(skipArguments
                ? Enumerable.Empty<IVariable>()
                : Arguments.Select(a => (IVariable)((Function)a).Clone(copyValues)));
            clone.Components = new EventedList<IVariable>(skipComponents
                ? Enumerable.Empty<IVariable>()
                : Components.Select(c => (IVariable)((Function)c).Clone(copyValues)));
            return clone;
        }

        object ICloneable.Clone()
        {
            // Through ICloneable the copy carries the values, unlike the default of the public
            // Clone.
            return Clone(true);
        }

        public override string ToString()
        {
            return Name;
        }

        internal virtual InterpolationType Interpolation
        {
            get { return InterpolationType.Linear; }
        }

        /// <summary>
        /// These four members are the hooks the indexer uses; this class supports none of them.
        /// </summary>
        internal virtual int IndexOfValue(object value)
        {
            throw new NotSupportedException();
        }

        internal virtual int IndexOfOrInsertValue(object value)
        {
            throw new NotSupportedException();
        }

        internal virtual object GetValueAt(int[] index)
        {
            throw new NotSupportedException();
        }

        internal virtual void SetValueAt(int[] index, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Called when arguments are added or removed, or the argument list is replaced.
        /// </summary>
        protected virtual void OnArgumentsChanged()
        {
        }

        /// <summary>
        /// Called when the values of an argument changed.
        /// </summary>
        protected virtual void OnArgumentValuesChanged(IVariable argument, FunctionValuesChangingEventArgs e)
        {
            // By default argument value changes are raised as ValuesChanged with the argument as
            // sender.
            OnValuesChanged(argument, e);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            ForwardPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void ForwardPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call can not leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        protected void OnValuesChanged(object sender, FunctionValuesChangingEventArgs e)
        {
            var handler = ValuesChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private static double ToDouble(object value)
        {
            return value is DateTime ? ((DateTime)value).Ticks : Convert.ToDouble(value);
        }

        private void ArgumentsCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (sender != arguments)
            {
                return;
            }
            // On Add and Remove the item's value handler is attached or detached; other actions
            // change no handlers but still reach OnArgumentsChanged.
            var argument = (IVariable)e.Item;
            if (e.Action == NotifyCollectionChangeAction.Add)
            {
                argument.ValuesChanged += ArgumentValuesChanged;
            }
            else if (e.Action == NotifyCollectionChangeAction.Remove)
            {
                argument.ValuesChanged -= ArgumentValuesChanged;
            }
            OnArgumentsChanged();
        }

        private void ComponentsCollectionChanged(object sender, NotifyCollectionChangingEventArgs e)
        {
            if (sender != components)
            {
                return;
            }
            var component = (IVariable)e.Item;
            if (e.Action == NotifyCollectionChangeAction.Add)
            {
                component.Arguments = Arguments;
                component.ValuesChanged += ComponentValuesChanged;
            }
            else if (e.Action == NotifyCollectionChangeAction.Remove)
            {
                component.ValuesChanged -= ComponentValuesChanged;
            }
        }

        private void ArgumentValuesChanged(object sender, FunctionValuesChangingEventArgs e)
        {
            OnArgumentValuesChanged((IVariable)sender, e);
        }

        private void ComponentValuesChanged(object sender, FunctionValuesChangingEventArgs e)
        {
            OnValuesChanged(sender, e);
        }

        private void VariablePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ForwardPropertyChanged(sender, e);
        }
    }
}

/*
 * A unit with a name and a symbol; a clone copies both, and the unit's text is its symbol.
 */
namespace ObraZo.Units
{
    /// <summary>
    /// A unit of measure, shown by its symbol.
    /// </summary>
    public class Unit : IUnit
    {
        /// <summary>
        /// Leaves Name and Symbol null, so ToString returns null until Symbol is set.
        /// </summary>
        public Unit()
        {
        }

        public Unit(string name, string symbol)
        {
            Name = name;
            Symbol = symbol;
        }

        public string Name { get; set; }

        public string Symbol { get; set; }

        public object Clone()
        {
            return new Unit(Name, Symbol);
        }

        public override string ToString()
        {
            return Symbol;
        }
    }
}

using System;

namespace ObraZo.Functions
{
    /// <summary>
    /// A function of time: it has one argument, "Time", of DateTime values.
    /// </summary>
    public class TimeSeries : Function
    {
        public TimeSeries()
        {
            Arguments.Add(new Variable<DateTime>("Time"));
        }
    }
}

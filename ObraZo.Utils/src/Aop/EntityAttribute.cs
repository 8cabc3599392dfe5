using System;

namespace ObraZo.Utils.Aop
{
    /// <summary>
    /// Marks a persistent domain class. Its property setters raise PropertyChanged: the class
    /// derives from a base that implements INotifyPropertyChanged, and the build weaves the setters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EntityAttribute : Attribute
    {
    }
}

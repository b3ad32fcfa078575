/*
 * Marks a class with a load-balance cluster Id; the parameterless constructor leaves Id null until
 * the property is set.
 */
using System;

namespace DorleRen.Structure.Model.LoadBalance
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DataSourceClusterAttribute : Attribute
    {
        public DataSourceClusterAttribute()
        {
        }

        public DataSourceClusterAttribute(string Id)
        {
            this.Id = Id;
        }

        public string Id
        {
            get; set;
        }
    }
}

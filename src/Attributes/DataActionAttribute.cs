using System;

namespace Belveza.Forms.Attributes
{
    /// <summary>
    /// An action offered for a class; ActionType implements IDataAction and has a parameterless
    /// constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class DataActionAttribute : Attribute
    {
        public string Caption { get; set; }
        public string Tooltip { get; set; }
        public Type ActionType { get; set; }
    }
}

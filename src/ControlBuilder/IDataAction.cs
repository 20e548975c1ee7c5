namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// An action named by a DataActionAttribute.
    /// </summary>
    public interface IDataAction
    {
        void Execute(object context);
    }
}

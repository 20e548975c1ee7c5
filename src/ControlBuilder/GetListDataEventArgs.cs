using System;

namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// Asks a GetListDataEventHandler for the list of items of ItemType.
    /// </summary>
    public class GetListDataEventArgs : EventArgs
    {
        public GetListDataEventArgs(Type itemType)
        {
            ItemType = itemType;
        }

        public Type ItemType { get; private set; }
    }
}

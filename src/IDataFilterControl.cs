/*
 * Defines an interface for controls that expose a readable and writable filter string and a
 * FilterChanged event.
 */
using System;


namespace Belveza.Forms
{
    public interface IDataFilterControl
    {
        event EventHandler FilterChanged;
        string SqlFilter { get; set; }
    }
}

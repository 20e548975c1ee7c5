/*
 * Declares a handler type that returns an IList when given a sender and event arguments.
 */
using System;
using System.Collections;

namespace Belveza.Forms.ControlBuilder
{
	public delegate IList GetListDataEventHandler(Object sender,EventArgs e);
}

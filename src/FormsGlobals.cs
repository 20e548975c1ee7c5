using System;

namespace Belveza.Forms {
    /// <summary>
    /// Values shared with code that reaches the library without referencing its types directly.
    /// </summary>
    public static class FormsGlobals {
        public static Type DialogToolsClass { get; set; }
    }
}

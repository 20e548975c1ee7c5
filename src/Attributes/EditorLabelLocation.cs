/*
 * Where an editor's caption label is placed relative to its editor.
 */
namespace Belveza.Forms.Attributes
{
    public enum EditorLabelLocation
    {
        Default,
        Left,
        Right,
        Top,
        Bottom
    }
}

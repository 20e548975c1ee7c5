/*
 * Selects a special editor kind for a property instead of the default.
 */
namespace Belveza.Forms.Attributes
{
    public enum EditorType
    {
        Default,
        Memo,
        MemoEx,
        Password,
        Color
    }
}

/*
 * A byte-backed enum with three values; None is zero, so it is the default value.
 */
namespace MenuVALMETRA
{
    public enum ItemCurViewEnum : byte
    {
        None,
        Up,
        Down
    }
}

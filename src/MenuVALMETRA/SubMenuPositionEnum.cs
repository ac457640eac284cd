/*
 * A byte-backed enum of two values; Intersect, being zero, is the default.
 */
namespace MenuVALMETRA
{
    public enum SubMenuPositionEnum : byte
    {
        Intersect,
        Paging
    }
}

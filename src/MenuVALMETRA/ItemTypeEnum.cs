/*
 * A byte-sized enum of three values; None, being zero, is what an unset field holds.
 */
namespace MenuVALMETRA
{
    public enum ItemTypeEnum : byte
    {
        None,
        Next,
        Exec
    }
}

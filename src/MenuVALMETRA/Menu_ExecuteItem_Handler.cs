/*
 * A delegate type that takes a MenuItemClass and returns a bool to its caller.
 */
namespace MenuVALMETRA
{
    public delegate bool Menu_ExecuteItem_Handler( MenuItemClass Item );
}

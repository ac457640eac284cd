/*
 * A delegate type for callbacks that are handed a SubMenuPanel and return nothing.
 */
namespace MenuVALMETRA
{
    public delegate void Menu_BeforeRedraw_Handler( SubMenuPanel Panel );
}

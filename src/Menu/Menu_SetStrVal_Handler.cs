/*
 * A delegate type for callbacks that take one string and return nothing.
 */
namespace Menu
{
    public delegate void Menu_SetStrVal_Handler( string Val );
}

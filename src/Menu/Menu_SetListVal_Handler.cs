/*
 * A delegate type for callbacks that receive one byte value and return nothing.
 */
namespace Menu
{
    public delegate void Menu_SetListVal_Handler( byte Val );
}

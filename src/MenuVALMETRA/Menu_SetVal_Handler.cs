/*
 * A delegate type for callbacks that take no parameters and return no value.
 */
namespace MenuVALMETRA
{
    public delegate void Menu_SetVal_Handler();
}

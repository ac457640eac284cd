/*
 * A parameterless delegate type whose callbacks each return a string.
 */
namespace MenuVALMETRA
{
    public delegate string Menu_GetStrVal_Handler( );
}

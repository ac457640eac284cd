/*
 * A parameterless delegate type whose callbacks return a System.Drawing Color value.
 */
using System.Drawing;

namespace MenuVALMETRA
{
    public delegate Color Menu_GetColorVal_Handler( );
}

/*
 * A delegate type for callbacks that take a TimeSpan, which comes from System, and return nothing.
 */
using System;

namespace Menu
{
    public delegate void Menu_SetTimeVal_Handler( TimeSpan Val );
}

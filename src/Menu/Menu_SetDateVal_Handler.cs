using System;

namespace Menu
{
    /// <summary>
    /// Receives a date and time value as one DateTime.
    /// </summary>
    public delegate void Menu_SetDateVal_Handler( DateTime Val );
}

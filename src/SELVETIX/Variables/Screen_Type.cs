namespace SELVETIX.Variables
{
    /// <summary>
    /// Тип экранной формы (значение ScreenClass.Type, в порядке Constants_Enums.ScreenType)
    /// </summary>
    public enum Screen_Type : byte
    {
        Graphic,
        Histogram,
        Table
    }
}

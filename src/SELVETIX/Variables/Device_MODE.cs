namespace SELVETIX.Variables
{
    /// <summary>
    /// Режим работы с прибором (значение DeviceVariables.MODE)
    /// </summary>
    public enum Device_MODE : byte
    {
        /// <summary>
        /// Прибор на связи
        /// </summary>
        Right = 0,
        /// <summary>
        /// Нет связи с прибором
        /// </summary>
        NoLink = 1
    }
}

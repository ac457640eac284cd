namespace Menu
{
    /// <summary>
    /// Receives the source index i and the data index j chosen in a data dialog.
    /// </summary>
    public delegate void AddData_Handler( int i, int j );
}

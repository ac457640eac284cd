namespace SELVETIX
{
    /// <summary>
    /// Represents the method that will handle an error event.
    /// </summary>
    public delegate void ERROREventHandler(
		object sender, 
		PortErrorEventArgs e
	);
}

namespace SELVETIX
{
    /// <summary>
    /// Represents the method that will handle an input event.
    /// </summary>
    public delegate void InputEventHandler(
        object sender, 
        PortInputEventArgs e
    );
}

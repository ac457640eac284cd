/*
 * A delegate type for handlers that receive a sender object and an EVENTEventArgs.
 */
namespace SELVETIX
{
    public delegate void VarEVENTEventHandler(object sender, EVENTEventArgs e);
}

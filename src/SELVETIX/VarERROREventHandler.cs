/*
 * A delegate type for handlers that receive a sender object and an ErrorEventArgs.
 */
namespace SELVETIX
{
    public delegate void VarERROREventHandler(object sender, ErrorEventArgs e);
}

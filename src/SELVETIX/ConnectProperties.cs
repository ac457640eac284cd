namespace SELVETIX
{
	/// <summary>
	/// Форма настроек подключения (меню только создаёт её)
	/// </summary>
	public class ConnectProperties : System.Windows.Forms.Form
	{
	}
}

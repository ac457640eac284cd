/*
 * Event argument types carry a message text and a numeric kind to the handlers of error, general
 * and port events. The error and general constructors turn the kind into a display colour once, so
 * every handler shows the same colour for the same kind. The port types carry either a numeric
 * code with the text or nothing at all.
 */
using System;
using System.Drawing;

namespace SELVETIX
{
	/// <summary>
	/// Аргументы события ошибки
	/// </summary>
	public class ErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Текст сообщения
		/// </summary>
		public string ErrorParcel;
		/// <summary>
		/// Тип ошибки
		/// </summary>
		public int ErrorType;
		/// <summary>
		/// Цвет отображения
		/// </summary>
		public Color color;

		public ErrorEventArgs(string ErrorParcel, int ErrorType)
		{
			this.ErrorParcel = ErrorParcel;
			this.ErrorType = ErrorType;

			// Kinds 1, 2 and 3 each get their own colour. Any other number falls to black,
			// including the kind 0 that the callers in this document always pass.
			switch( ErrorType )
			{
				case 1:
					color = Color.Red;
					break;
				case 2:
					color = Color.Chocolate;
					break;
				case 3:
					color = Color.BlueViolet;
					break;
				default:
					color = Color.Black;
					break;
			}
		}
	}

	/// <summary>
	/// Аргументы события
	/// </summary>
	public class EVENTEventArgs : EventArgs
	{
		/// <summary>
		/// Текст сообщения
		/// </summary>
		public string EVENTParcel;
		/// <summary>
		/// Тип события
		/// </summary>
		public int EVENTType;
		/// <summary>
		/// Цвет отображения
		/// </summary>
		public Color color;

		public EVENTEventArgs(string EVENTParcel, int EVENTType)
		{
			this.EVENTParcel = EVENTParcel;
			this.EVENTType = EVENTType;

			// Kinds 1 through 8 each get their own colour. Zero, negatives and anything above 8
			// are shown in black, so a kind of 9 looks the same as kind 0.
			switch( EVENTType )
			{
				case 1:
					color = Color.Orange;
					break;
				case 2:
					color = Color.MediumBlue;
					break;
				case 3:
					color = Color.Red;
					break;
				case 4:
					color = Color.Green;
					break;
				case 5:
					color = Color.Gold;
					break;
				case 6:
					color = Color.Brown;
					break;
				case 7:
					color = Color.DarkViolet;
					break;
				case 8:
					color = Color.MediumSlateBlue;
					break;
				default:
					color = Color.Black;
					break;
			}
		}
	}

	/// <summary>
	/// Аргументы события ошибки обмена через порт
	/// </summary>
	public class PortErrorEventArgs : EventArgs
	{
		/// <summary>
		/// Код ошибки
		/// </summary>
		public uint ErrorCode;
		/// <summary>
		/// Текст сообщения
		/// </summary>
		public string ErrorParcel;

		public PortErrorEventArgs(uint ErrorCode, string ErrorParcel)
		{
			this.ErrorCode = ErrorCode;
			this.ErrorParcel = ErrorParcel;
		}
	}

	/// <summary>
	/// Аргументы события приёма посылки из порта
	/// </summary>
	public class PortInputEventArgs : EventArgs
	{
	}
}

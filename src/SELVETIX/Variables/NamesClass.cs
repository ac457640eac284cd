/*
 * Base for named objects: it provides a name with a change flag, a few state fields, and string
 * conversion helpers that never throw. Each helper reports its outcome through an out code: 0 for
 * success, 1 for an empty string, 2 when conversion fails and 3 for null. On failure the helpers
 * return 0, 0.0 or year-1 midnight.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace SELVETIX.Variables
{
	/// <summary>
	/// Service functions Class
	/// </summary>
	public class NamesClass
	{
		/// <summary>
		/// Имя объекта
		/// </summary>
		public virtual string Name { get; set; }
		/// <summary>
		/// Флаг что имя изменилось
		/// </summary>
		[NonSerialized]
		public bool Name_new = false; // флаг -имя посылается в прибор обработчиком CommandThread
		/// <summary>
		/// Переменная типа double
		/// </summary>
		[NonSerialized]
		public double pValue = 0;
		/// <summary>
		/// Состояние
		/// </summary>
		[NonSerialized]
		public byte State = 0;
		/// <summary>
		/// Состояние линии для двоичных сигналов
		/// </summary>
		[NonSerialized]
		public byte LineState = 0;
		/// <summary>
		/// Флаг 
		/// </summary>
		public bool Deleted = false;

		/// <summary>
		/// Запись имени с установкой Name_new = true
		/// </summary>
		public void Set_Name( string val )
		{
			try
			{
				// The input is trimmed and cut to 20 characters. It is stored, and Name_new set,
				// only when the result is non-empty and differs from Name. A null input throws
				// inside the try and is ignored.
				string str = val.Trim();

				if( str.Length > 20 )
				{
					str = str.Substring(0,20);
				}

				if( str != Name && str.Length > 0)
				{
					//delete "." from the string
					while( str[ str.Length-1] == '.' )
					{
						str = str.Remove( str.Length-1, 1 );
						str = str.Trim();
					}

					Name = str;
					Name_new = true;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Чтение имени 
		/// </summary>
		/// <returns> Строка</returns>
		public string Get_Name()
		{
			return Name;
		}
		/// <summary>
		/// Convert string to byte
		/// </summary>
		/// <param name="val"> Convering string </param>
		/// <param name="Err"> Error code ( byte value </param>
		/// <returns></returns>
		public byte StrToByte( string val, out byte Err)
		{
			if( val==null )
			{
				Err=3;
				return 0;
			}

			byte B = 0;

			if(val.Length>0)
			{
				try
				{
					B = Convert.ToByte(val);
				}
				catch
				{
					Err = 2;
					return 0;
				}
			}
			else
			{
				Err = 1;
				return 0;
			}
			Err=0;
			return B;
		}
		/// <summary>
		/// Convert string to integer
		/// </summary>
		/// <param name="val"> Convering string </param>
		/// <param name="Err"> Error code ( byte value </param>
		/// <returns></returns>
		public int StrToInt( string val, out byte Err)
		{
			if( val==null )
			{
				Err=3;
				return 0;
			}

			int B = 0;


			if(val.Length>0)
			{
				try
				{
				  // Text with decimals or outside the Int32 range fails conversion and yields code
				  // 2.
				  B = Convert.ToInt32(val);
				}
				catch
				{
					Err = 2;
					return 0;
				}
			}
			else
			{
				Err = 1;
				return 0;
			}
			Err=0;
			return B;
		}
		/// <summary>
		/// Convert string to double
		/// </summary>
		/// <param name="val"> Convering string </param>
		/// <param name="Err"> Error code ( byte value </param>
		/// <returns></returns>
		public double StrToFloat( string val, out byte Err)
		{
			double B = 0.0;

			if( val==null )
			{
				Err=3;
				return 0.0;
			}

			if(val.Length>0)
			{
				try
				{
					B = Convert.ToDouble(val);
				}
				catch
				{
					Err = 2;
					return 0.0;
				}
			}
			else
			{
				Err = 1;
				return 0.0;
			}
			Err=0;
			return B;
		}
		/// <summary>
		/// Convert string to DateTime
		/// </summary>
		/// <param name="val"> Convering string </param>
		/// <param name="Err"> Error code ( byte value </param>
		/// <returns></returns>
		public DateTime StrToDateTime( string val, out byte Err)
		{
			// Every failure returns this value, midnight on 1 January of year 1, which equals
			// DateTime.MinValue.
			DateTime B = new DateTime(1, 1, 1);

			if( val==null )
			{
				Err=3;
				return B;
			}

			if(val.Length>0)
			{
				try
				{
					B = Convert.ToDateTime(val);
				}
				catch
				{
					Err = 2;
					return B;
				}
			}
			else
			{
				Err = 1;
				return B;
			}
			Err=0;
			return B;
		}
	}
}

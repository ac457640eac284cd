using System;
using System.Globalization;
using System.IO.Ports;
using System.Text;

namespace SELVETIX
{
	// Класс обмена с прибором через последовательный порт.
	// Посылку строит вызывающий: ":<адрес>;<команда>;<объект><параметр>;[<значение>;]",
	// Transmit добавляет в конец Terminator.
	// Ответ прибора: "!<адрес>;<команда>;<данные>;" и Terminator; данные - число в
	// шестнадцатеричном виде (старшим байтом вперёд), текст или "$<код COMerr>".
	// Текст на линии - в кодировке 1251.
	public class COM_port
	{
		private const char Terminator = '\r';	// Признак конца посылки и ответа
		private const char ReplyMarker = '!';	// Первый символ ответа прибора

		private SerialPort Port = null;
		private string SentAddress = "";	// Адрес прибора из последней посылки
		private string SentCommand = "";	// Команда из последней посылки

		public bool stop = true;	// Порт закрыт
		public int MaxRecieveRepeated = 2;	// Сколько раз повторить посылку, если нет ответа

		// Открыть порт; timeout - время ожидания ответа, мс
		public bool Open( string PortName, int BaudRate, int Timeout )
		{
			Close();
			try
			{
				Port = new SerialPort( PortName, BaudRate, Parity.None, 8, StopBits.One );
				Port.ReadTimeout = Timeout;
				Port.WriteTimeout = Timeout;
				Port.Encoding = Encoding.GetEncoding( 1251 );
				Port.Open();
			}
			catch
			{
				Port = null;
				return false;
			}
			stop = false;
			return true;
		}

		public bool Close()
		{
			stop = true;
			if( Port == null )
				return true;
			try
			{
				Port.Close();
			}
			catch
			{
				return false;
			}
			finally
			{
				Port = null;
			}
			return true;
		}

		// Отправить посылку; 0 - отправлена
		public int Transmit( string Parcel )
		{
			if( stop || (Port == null) )
				return 1;
			string[] fields = Parcel.Split( ';' );
			SentAddress = fields[0].TrimStart( ':' );
			SentCommand = (fields.Length > 1) ? fields[1] : "";
			try
			{
				// Ответ на прежнюю посылку, пришедший после тайм-аута, не должен попасть в ответ на эту
				Port.DiscardInBuffer();
				Port.Write( Parcel + Terminator );
			}
			catch
			{
				return 2;
			}
			return 0;
		}

		// Принять ответ (без Terminator); "" - ответ не пришёл за время ожидания
		public string Receive()
		{
			if( stop || (Port == null) )
				return "";
			try
			{
				return Port.ReadTo( Terminator.ToString() );
			}
			catch
			{
				return "";
			}
		}

		// Разбор ответа: 0 - не ответ на последнюю посылку, иначе в Data - данные ответа,
		// в ParcelType - команда
		public byte ParcelAnalize( string Parcel, ref byte ParcelType, ref string Data )
		{
			if( (Parcel.Length < 2) || (Parcel[0] != ReplyMarker) || (Parcel[Parcel.Length - 1] != ';') )
				return 0;
			int adr = Parcel.IndexOf( ';' );
			int cmd = Parcel.IndexOf( ';', adr + 1 );
			if( (cmd < 0) || (cmd == Parcel.Length - 1) )
				return 0;
			if( (Parcel.Substring( 1, adr - 1 ) != SentAddress) || (Parcel.Substring( adr + 1, cmd - adr - 1 ) != SentCommand) )
				return 0;
			if( !byte.TryParse( SentCommand, out ParcelType ) )
				return 0;
			Data = Parcel.Substring( cmd + 1, Parcel.Length - cmd - 2 );
			return 1;
		}

		// Count байт с адреса Data в шестнадцатеричный текст, старшим байтом вперёд
		public unsafe void HexToStr( byte* Data, ref string Str, int Count )
		{
			Str = "";
			for( int i = Count - 1; i >= 0; i-- )
				Str += Data[i].ToString( "X2" );
		}

		public unsafe void HexToStr( ref byte Data, ref string Str, int Count )
		{
			fixed( byte* p = &Data )
				HexToStr( p, ref Str, Count );
		}

		// Обратное HexToStr: Count значений по Digits шестнадцатеричных цифр из Str в байты по адресу Data
		public unsafe bool StrToHex( byte* Data, string Str, int Digits, int Count )
		{
			byte b;
			if( (Digits <= 0) || (Digits % 2 != 0) || (Str.Length < Digits * Count) )
				return false;
			for( int k = 0; k < Count; k++ )
			{
				for( int i = 0; i < Digits / 2; i++ )
				{
					if( !byte.TryParse( Str.Substring( k * Digits + Digits - 2 - 2 * i, 2 ), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out b ) )
						return false;
					Data[k * Digits / 2 + i] = b;
				}
			}
			return true;
		}
	}
}

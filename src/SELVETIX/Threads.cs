using System;
using System.Threading;
using System.Windows.Forms;
using SELVETIX.Variables;

namespace SELVETIX 
{
//Класс, содержащий определения потоков
	public class Threads 
	{
		public static DeviceVariables Device;
		public static System.Threading.Timer WatchDog_interface;
		public static Thread FindPeriferals_interface = null;
		public static Thread intCOM_interface = null;
		private static bool RefreshDevTreeEnable = false;

		public class FindPeriferalsThread
		{
			public static void Work()
			{
				try
				{
					Device.FindState = 0;
					Device.StopFind = false;
					Device.Progress = 0;
					MainForm.MForm.FindDevices();
				}
				catch( Exception Ex )
				{
					// On failure the search reports FindState 1 with the message in FindResult and
					// resets progress to zero.
					Device.Progress = 0;
					Device.FindState = 1;
					Device.FindResult = "Ошибка: " + Ex.Message;
				}
				finally
				{
					FindPeriferals_interface = null;
				}

			}
		}
		// Прототип трока-пустышки
		public class intCOM_thread
		{
			public static bool tRunning = true;  //Признак запущенного потока

			//Данный класс содержит методы  работы с посылками, которые необходимо использовать в потоке взаимодействия
			public static COM_port Port = null;	// Объект класса последовательного порта

			// Метод предназначен для записи в прибор
			public static bool WriteParameters( string Parcel )
			{
				int ErrCounter = 0;	// Счетчик ошибок	
				string Result = "";	// Строка, в которую записывается ответ, полученный от прибора
				byte ParcelType = 0;	// Переменная для определения типа посылки
				string resultparcel = "";
				bool bResult = false;
				if( Port == null )
					return false;
				try
				{
					// Starting at -1 means the first pass raises the counter to 0, so the exchange
					// runs up to MaxRecieveRepeated + 1 times in all.
					ErrCounter = -1;
					do{
						ErrCounter ++;
						// The lock holds transmit and receive together so no other thread's parcel
						// can come between a request and its reply.
						lock( Port )
						{
							if( Port.Transmit( Parcel ) != 0 )
								return false;
							Result = Port.Receive();
						}
						// A reply that ParcelAnalize rejects is cleared so the loop sends the
						// parcel again, the same as when no reply arrives.
						if( (Result.Length > 0)&&(Port.ParcelAnalize( Result,ref ParcelType, ref resultparcel) == 0) ) 
							Result = "";
					}while( (Result == "") &&(ErrCounter < Port.MaxRecieveRepeated) ); //пока нет ответа повторять
					if( Result == "" ) 
						return false;
					if( resultparcel.Length > 1 )
					{
						if( resultparcel[0] == '$' )
						{
							// A '$' reply counts as success only for the codes 0, 6 and 5; any
							// other code is reported through OnCOMPortExchangeError and the write
							// fails.
							if( (resultparcel[1] == '0')||(resultparcel[1] == '6')||(resultparcel[1] == '5') )
								bResult = true;
							else
							{
								MainForm.MForm.OnCOMPortExchangeError(Port,new PortErrorEventArgs( 0xFFFFFFFF,Result + "-Прибор ответил ошибкой "+ resultparcel));
								return false;
							}
						}
						else
							bResult = false;
					}
					else
						bResult = false;
				}
				catch{bResult = false;}
				return bResult;
			}
			// Метод предназначен для чтения из прибора числа или числа с плавающей точкой
			public static unsafe bool ReadParameters( string Parcel, ref int IntData,ref double FloatData)
			{
				int Int32Data = 0;
				int ErrCounter = 0;	// Счетчик ошибок
				string Result = "";	// Строка, в которую записывается ответ, полученный от прибора
				byte ParcelType = 0;	// Переменная для определения типа посылки
				string resultparcel ="";
				float Data = 0;
				byte ByteData = 0;

				if( Port == null )
					return false;
				ErrCounter = -1;
				Thread.Sleep(10);
				do{
					ErrCounter ++;
					lock( Port )
					{
						if( Port.Transmit( Parcel ) != 0 )
							return false;
						Result = Port.Receive();
					}
					if( (Result.Length > 0)&&(Port.ParcelAnalize( Result,ref ParcelType, ref resultparcel) == 0) ) 
						Result = "";
				}while( (Result == "") &&(ErrCounter < Port.MaxRecieveRepeated) ); //пока нет ответа повторять
				if( Result == "" )
				{
					MainForm.MForm.OnCOMPortExchangeError(Port,new PortErrorEventArgs( 0xFFFFFFFF,"Parcel - Нет ответа от прибора "));
					return false;
				}
				if( resultparcel.Length>0)
				{
					// Replies shorter than 8 characters are an error ('$' first) or a 2- or
					// 4-digit hex integer; exactly 8 digits are read as a float; longer replies
					// are rejected.
					if( resultparcel.Length < 8 )
					{
						if( resultparcel[0] == '$' )
						{
							Variables.Constants_Enums.SetErrorWrEvent(null,new ErrorEventArgs(Parcel+"->Прибор ответил ошибкой "+resultparcel,0));
							return false;							//При требовании int пришло сообщение об ошибке
						}
						if( resultparcel.Length == 2 )
						{
							if(Port.StrToHex( &ByteData,resultparcel,2,1 ) != true )
								return false;
							IntData = ByteData;
							return true;								//При требовании int пришло одно байтное значение
						}
						if( resultparcel.Length == 4 )
						{
							// Only 4 hex digits go into the 4-byte Int32Data, which starts at
							// zero, so the upper two bytes stay zero and the result fits in
							// 0..65535.
							if(Port.StrToHex( (byte*)&Int32Data,resultparcel,4,1 ) != true )
								return false;
							IntData = Int32Data;
							return true;								//При требовании int пришло двух байтное значение
						}

						return false;
					}
					if( resultparcel.Length > 8 )
						return false;
					if(Port.StrToHex( (byte*)&Data,resultparcel,8,1 ) != true )
						return false;	
					// Multiplying by 1000 while still a float, then dividing by 1000.0 after
					// widening to double, makes the double come from the scaled float value rather
					// than widening the raw float directly; a zero reading skips the division.
					Data = Data*1000;
					FloatData = Data;
					if( FloatData != 0)
						FloatData = FloatData/1000.0;
					return true;
				}
				return false;
			}
			// Метод предназначен для чтения из прибора строки символов
			public static string ReadStrParameters( string Parcel )
			{
				int ErrCounter = 0;	// Счетчик ошибок
				string Result = "";	// Строка, в которую записывается ответ, полученный от прибора
				byte ParcelType = 0;	// Переменная для определения типа посылки

				string resultparcel = "";
				if( Port == null )
					return "";
				ErrCounter = -1;
				do{
					ErrCounter ++;
					lock( Port )
					{
						if( Port.Transmit( Parcel ) != 0 )
							return "";
						Result = Port.Receive();
					}
				}while( (Result == "")& (ErrCounter < Port.MaxRecieveRepeated) ); //пока нет ответа повторять
				if( Result == "" ) 
					return "";
				if( Port.ParcelAnalize( Result,ref ParcelType, ref resultparcel ) == 0) 
					return "";
				if( resultparcel.Length > 0 )
				{
					if( resultparcel[0] == '$' )
						return "";
					return resultparcel;
				}
				return "";
			}
			// Метод предназначен для обмена с прибором без предварительного формирования посылки
			public static string DirectExchange( string Transmit )
			{
				int ErrCounter = 0;	// Счетчик ошибок
				string Result = "";	// Строка, в которую записывается ответ, полученный от прибора
				byte ParcelType = 0;	// Переменная для определения типа посылки
				string resultparcel = "";
				// DirectExchange always returns a string, never null: a '$' code on failure, or
				// the raw reply data on success.
				if( Port == null )
					return "$"+((byte)5).ToString();
				ErrCounter = -1;
				do{
					ErrCounter ++;
					lock( Port )
					{
						if( Port.Transmit( Transmit ) != 0 )
							return "$"+((byte)5).ToString();
						Result = Port.Receive();
					}
				}while( (Result == "")& (ErrCounter < Port.MaxRecieveRepeated) ); //пока нет ответа повторять
				if( Result == "" ) 
					return "$214";
				if( Port.ParcelAnalize( Result,ref ParcelType, ref resultparcel ) == 0) 
					return "$215";
				if( resultparcel.Length > 0 )
				{
					if( resultparcel[0] == '$' )
					{
						if( resultparcel.Length >1 )
						{
							if( resultparcel[1] == '0' )
								return "$0";
							resultparcel = resultparcel.Substring(1);
							if( resultparcel.Length > 1 )
								return "$2" + resultparcel;
							else
								return "$20" + resultparcel;
						}
						return "$215";
					}
					
					return resultparcel;
				}
				return "$215";
			}

		}


		public static void ReceivedParcelAnalize(object sender,PortInputEventArgs e)
		{
		}
		//Данная функция стартует поток поиска периферийных устройств
		public static void StartFindThread()
		{
			// A second search is not started while one is running; Work clears the field in
			// finally, which allows a new search.
			if( FindPeriferals_interface == null )
			{
				FindPeriferals_interface = new Thread(new ThreadStart(FindPeriferalsThread.Work));
				FindPeriferals_interface.Start();
			}
			
		}
		public static void StartThreads()
		{
		}
		// Данная функция останавливает все потоки приложения
		public static bool StopThreads()
		{
			RefreshDevTreeEnable = true;
			intCOM_thread.tRunning = false;
			int l=0;
			// Waits at 100 ms steps for intCOM_interface to be cleared, giving up after about 60
			// seconds with false; this method never clears the field itself.
			while( (intCOM_interface != null) )
			{
				Thread.Sleep(100);
				l++;
				if( l> 600 )
					return false;
			}
			return true;
		}
	}
}

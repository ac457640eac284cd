/*
 * Keeps the registered users and tracks which one is active, selecting that user by position in
 * the User list. Each user holds a name, a password and a list of granted access indices. A user
 * can be saved to and loaded from a per-user text file under the project folder, or exchanged with
 * the device over a COM link. Changing the active user raises a general event naming the old and
 * new user, while load and save failures raise error events or return codes instead of throwing.
 * Password checks, access checks and transfers all work on the same UserClass instance, which is
 * why its AccessList is locked wherever it is read or changed.
 */
using System;
using System.Collections;
using System.IO; 
using System.Windows.Forms;


/// <summary>
/// Класс идентификации пользователя
/// </summary>
namespace SELVETIX.Variables 
{
	// класс содержит ссылку на текущего пользователя и список пользователей
	/// <summary>
	/// Класс Идентификации пользователей
	/// </summary>
	public class Identify_User_class
	{
		// помимо списка зарегистрированных пользователей должен быть
		// еще пользователь , который содержит текущие установки и права
		private int pCurrentUserID = -1;				// id текущего пользователя

		// свойство
		/// <summary>
		/// Текущий идентификатор пользователя
		/// </summary>
		public int CurrentUserID
		{
			get 
			{
				return pCurrentUserID;
			}
			set
			{
				string LastUserName = "";
				string NewUserName = "";

				// Assigning the position already held does nothing, so repeating a selection
				// raises no event.
				if( value != pCurrentUserID)
				{
					if( CurrentUser != null )
					{
						LastUserName = CurrentUser.Name;
					}
					else
					{
						LastUserName = "";
					}

					// The old name must be read before this assignment and the new one after it,
					// because CurrentUser looks up User by the stored position on every read.
					pCurrentUserID = value;

					// The event fires only when the new position resolves to an existing user, so
					// setting -1 or a position at or past User.Count changes the selection
					// silently. A switch from no user reports an empty old name before the arrow.
					if( CurrentUser != null )
					{
						NewUserName = CurrentUser.Name;
						Constants_Enums.SetEVENTEvent(this, new EVENTEventArgs("Вход в меню/смена пользователя: " + LastUserName + "->" + NewUserName, 0 ) );
					}
				}
			}
		}
		// свойство
		/// <summary>
		/// Ссылка на текущего пользователя
		/// <return> МенеджерПользователей.UserClass </return>
		/// </summary>
		public UserClass CurrentUser
		{
			get
			{
				// Returns null for -1 and for any position at or beyond User.Count, so a position
				// left over after the list shrinks reads as null instead of throwing. A negative
				// value other than -1 reaches the ArrayList indexer, which throws.
				if( CurrentUserID == -1 )
				{
					return null;
				}
				else
				{
					if( CurrentUserID >= User.Count )
					{
						return null;
					}
					else
					{
						return (UserClass)User[CurrentUserID];
					}
				}
			}
		}

		// массив зарегистрированных пользователей
		/// <summary>
		/// Список зарегистрированных пользователей
		/// </summary>
		public ArrayList User = new ArrayList();
		/// <summary>
		/// Макимальное количество пользователей, которые можно работать с прибором через COM-порт
		/// </summary>
		public int MaxUserCount = 20;


		/// <summary>
		///  Класс пользователя
		/// </summary>
		public class UserClass : NamesClass
		{
			/// <summary>
			/// Id пользователя
			/// </summary>
			public int Index = 0;		// id пользователя
			/// <summary>
			/// Supplies the project folder for the settings file and the COM object, address and
			/// port settings. The file and COM methods dereference it, so it must be set before
			/// they are called.
			/// </summary>
			public DeviceVariables ParentDevice;
			/// <summary>
			/// Пароль
			/// </summary>
			public string Password = "";
			/// <summary>
			/// Only IsCorrectPassword changes this flag.
			/// </summary>
			private bool pSupervizored = false;
			private string SupervizorPassword = "<SUPERVISOR_PASSWORD>";
			private string SupervizorPassword1 = "<SUPERVISOR_PASSWORD_1>";
			/// <summary>
			/// Список разрешенных позиций
			/// </summary>
			public ArrayList AccessList = new ArrayList();

			public string Getstr_Pass()
			{
				return Password;
			}

			/// <summary>
			/// Конструктор
			/// </summary>
			/// <param name="Name">Имя</param>
			/// <param name="Password">Пароль</param>
			public UserClass(DeviceVariables ParentDevice, string Name, string Password )
			{
				// Name is assigned directly, bypassing Set_Name, so it is not trimmed or truncated
				// and Name_new stays false. The password is kept even when empty, and an empty
				// password makes IsCorrectPassword accept any input.
				this.ParentDevice = ParentDevice;
				this.Name = Name;
				this.Password = Password;

				AccessList.TrimToSize();
			}

			/// <summary>
			/// Установка пароля
			/// </summary>
			public void Setstr_Pass(string pss)
			{
				Password = pss;
			}
			/// <summary>
			/// Запись непустого пароля
			/// </summary>
			/// <param name="val">пароль</param>
			public void Set_Password(string val)
			{
				// An empty value leaves the current password unchanged, so a blank password line
				// in the user file keeps whatever password the object already had.
				if( val.Length > 0 )
				{
					Password = val;
				}
			}

			/// <summary>
			/// Свойство Supervizored доступно только для чтения
			/// </summary>
			public bool Supervizored
			{
				get
				{
					return pSupervizored;
				}
				set
				{

				}
			}

			/// <summary>
			/// Вернуть результат сравнения
			/// <th> </th>
			/// <tr>Пароль</tr>
			/// <tr>Пароль для выполнения детальной диагностики отказов</tr>
			/// <tr>Еще пароль для входа в детальную диагностику</tr>
			/// <tr>Если пароль совпал с одним из паролей, поднять флаг  pSupervizored</tr>
			/// </summary>
			public bool IsCorrectPassword(string Pass)
			{
				// The flag is cleared on every call, so it reflects only the latest check, and a
				// later ordinary login resets it.
				pSupervizored = false;

				// Either supervisor password is accepted for any user and is checked before the
				// user's own password. It is the only path that raises the flag.
				if( Pass == SupervizorPassword || Pass == SupervizorPassword1 )
				{
					pSupervizored = true;
					return true;
				}

				// если пароль здешнего пользователя пустой - возвратть истина
				if( Password == "" )
				{
					return true;
				}

				// если трока пандида == паролю нициального пользователя
				if( Pass == Password )
				{
					return true;
				}

				// false во всех остальных случаях
				return false;
			}
			/// <summary>
			/// Добавить разрешенный отдельный параметр или всю группу
			/// </summary>
			/// <param name="NewElement"></param>
			public void AddAccessedElement( int NewElement )
			{
				// Int32.MaxValue marks full access. It is stored as its own entry with a fixed
				// name instead of indexing AccessArray, and AccessGrantedFor treats it as matching
				// every level.
				if( NewElement == Int32.MaxValue )
				{
					lock( AccessList.SyncRoot )
					{
						AccessList.Add( new AccessClass("Полный доступ",NewElement) );
					  }
				}
				else
				{
					// Indices past the end of AccessArray are clamped to its last entry: with a
					// 10-entry array, an index of 15 is stored as 9. Negative indices are not
					// clamped, and repeated indices are added again as separate entries.
					if( NewElement  >= Constants_Enums.AccessArray.Length )
					{
						NewElement  = Constants_Enums.AccessArray.Length - 1;
					}

					lock( AccessList.SyncRoot )
					{
						AccessList.Add( new AccessClass(Constants_Enums.AccessArray[NewElement],NewElement) );
					}
				}
			}

			/// <summary>
			/// Удалить разрешение с номером Index
			/// </summary>
			/// <param name="index"></param>
			public void RemoveAccessedElement(int index)
			{
					// Removes by position in AccessList, not by access index.
					lock( AccessList.SyncRoot )
					{
					AccessList.RemoveAt(index);
				}
			}


			public bool AccessGrantedFor( int Level )
			{
				// Succeeds on the first exact match or on a full-access entry, and an empty list
				// grants nothing.
				lock( AccessList.SyncRoot )
				{
					foreach ( AccessClass a in AccessList)
					{
						if( a.AccessIndex == Level || a.AccessIndex == Int32.MaxValue )
						{
							return true;
						}
					}
				}
				return false;
			}

			// класс пользовательского разрешения
			/// <summary>
			/// Класс пользовательского разрешения
			/// </summary>
			public class AccessClass : NamesClass
			{
				// индекс разрешенного элемента
				/// <summary>
				/// Индекс разрешенного элемента
				/// </summary>
				public int AccessIndex = 0;
		
				// конструктор
				/// <summary>
				/// Конструктор
				/// </summary>
				/// <param name="Name">Имя разрешения</param>
				/// <param name="ID">Индекс параметра</param>
				public AccessClass(string Name, int ID)
				{
					this.Name = Name;
					AccessIndex = ID;
				}
			}

			public bool LoadSettings()
			{
				string ParString = "";
				byte err = 0;
				StreamReader r = null;
				bool resol = true;
				int AU = 0;

				// Each user has a folder named by its Index under the project's Users folder; for
				// example, Index 3 reads PrjName\Users\3\User.selvetix.
				string FilePath = ParentDevice.PrjName + "\\Users\\" + Index.ToString();
				try
				{
					// A missing folder returns false without an error event, whereas a folder that
					// lacks the file reports one.
					if( Directory.Exists( FilePath ) == false )
						return false;

					if( File.Exists( FilePath+"\\User.selvetix" ) == false )
					{
						Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл пользователя не найден.", 0 ) );
						return false;
					}

					// The file layout is the name line, then the password line, then one access
					// index per line, which matches what SaveSettings writes.
					r = new StreamReader( FilePath + "\\User.selvetix" );
					Set_Name(r.ReadLine());
					Set_Password(r.ReadLine());

					ParString = r.ReadLine();

					while( ParString != null )
					{
                        // Lines that do not parse as integers, including blank ones, are skipped.
                        // Parsed entries are appended to whatever AccessList already holds.
                        AU = StrToInt( ParString, out err );
						if( err == 0 )
						{
						AddAccessedElement(AU);
						}
						ParString = r.ReadLine();
					}
				}
				catch( Exception ex )
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров пользователя " + Name + "." + ex.Message, 0 ) );
					resol = false;
				}
				finally
				{
					if( r != null)
				{
					r.Close(); 
				}
				}
				return resol;
			}

			public bool SaveSettings()
			{
				StreamWriter w = null;
				bool resol = true;
				string FilePath = ParentDevice.PrjName + "\\Users\\" + Index.ToString();

				try
				{
					// CreateDirectory also creates a missing Users parent folder. File.Create
					// truncates an existing file, so every save rewrites the whole user record.
					if( Directory.Exists( FilePath ) == false )
					{
					Directory.CreateDirectory(FilePath);
				  	}

					FileStream fs = File.Create( FilePath + "\\User.selvetix" );
				
					w = new StreamWriter( fs );

					w.WriteLine( Name );
					w.WriteLine( Password );

					lock( AccessList.SyncRoot )
					{
						foreach ( AccessClass a in AccessList )
						{
							w.WriteLine( a.AccessIndex.ToString() );
						}
					}
				}
				catch( Exception ex )
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров пользователя " + Name + "." + ex.Message, 0 ) );
					resol = false;
				}
				finally
				{
				  // If File.Create throws, w is still null and nothing needs closing; otherwise
				  // buffered lines are flushed before the close.
				  if( w != null )
					{
					w.Flush();
					w.Close(); 
				}
				}
				return resol;
			}

			public void DeleteSettings()
			{
				string FilePath = ParentDevice.PrjName + "\\Users\\" + Index.ToString();

				try
				{
					if( Directory.Exists( FilePath ) )
					{
						// A recursive delete removes the whole user folder along with its file,
						// and a missing folder is not treated as an error.
						Directory.Delete( FilePath, true );
					}
				}
				catch( Exception ex )
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров пользователя " + Name + "." + ex.Message, 0 ) );
				}
			}

			public unsafe int LoadCOMSettings()
			{
				int err = 0;
				byte idNum = 0;
				string id = "00";

				try
				{
					// The port is opened with a 1000 timeout only when oCOM.stop is set. A failed
					// open or a failed selection returns 1, an exception returns Int32.MaxValue,
					// and 0 means success.
					if( ParentDevice.oCOM.stop == true )
					{
						if( ParentDevice.oCOM.Open( Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ ParentDevice.OutCOM_BaudRate ], 1000 ) == false )
						{
							return 1;
						}
					}

					// перевести id в в байты
					idNum = (byte)(Index + 1);
					// Index 0 is sent as user number 1. HexToStr fills id from that one byte, and
					// id is then joined with 0001 in the name request and with 0002 in the
					// password request.
					ParentDevice.oCOM.HexToStr( &idNum, ref id, 1 );

					// послать выбор пользователя
					if( Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;000000;04;" ) == false )
					{
						return 1;
					}

					// запросить имя 37
					Set_Name( Threads.intCOM_thread.ReadStrParameters(":"+ParentDevice.DevAddress+";37;" + id + "0001;"  ) );

					// запросить пароль 37
					Setstr_Pass( Threads.intCOM_thread.ReadStrParameters(":"+ParentDevice.DevAddress+";37;" + id + "0002;"  ) ); 
				}
				catch( Exception ex )
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров пользователя " + Name + "." + ex.Message, 0 ) );
					
					err = Int32.MaxValue;
				}

				return err;
			}

			public unsafe int SaveCOMSettings()
			{
				int err = 0;
				byte idNum = 0;
				string id = "00";

				// Here the port open and the id conversion sit outside the try, so exceptions from
				// them reach the caller. Inside the try, each failure adds one to the returned
				// count.
				if( ParentDevice.oCOM.stop == true )
				{
					if( ParentDevice.oCOM.Open( Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ ParentDevice.OutCOM_BaudRate ], 1000 ) == false )
					{
						return 1;
					}
				}

				// перевести id в в байты
				idNum = (byte)(Index + 1);
				ParentDevice.oCOM.HexToStr( &idNum, ref id, 1 );

				try
				{					
					// послать выбор пользователя
					if( Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;000000;04;" ) == false )
					{
						return 1;
					}

					// разрешения пока-что не отсылаются

					// Password
					if( Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;" + id + "0002;" + Password + ";" ) == false )
					{
						// A failed password write is reported through ParentDevice.SendError and
						// counted, and the method still returns normally.
						ParentDevice.SendError( ("Ошибка записи пользователя "+Name+": пароль " ));
						err++;
					}		
			
				}
				catch( Exception ex )
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. пароля пользователя " + Name + "." + ex.Message, 0 ) );
					err++;
				}

				return err;
			}
		}

	}
}

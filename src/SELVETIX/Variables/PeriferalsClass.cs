/*
 * Keeps an extension board of a device and its channels in memory, in a per-board folder of text
 * files, and in the device over a serial link. PeriferalsClass owns an ArrayList of nested
 * Channal_class objects. Each channel points back to its board and, through it, to ParentDevice,
 * whose project path, port, device address and profile list every file and device method uses.
 * Board methods handle their own fields first and then loop over the channels, calling the
 * matching channel method, so board and channel file layouts and parameter codes must stay in
 * step. Device reads are sent as ";37;" requests and writes as ";38;", and each write sequence
 * starts with the command the code's comments describe as switching the board to config mode.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace SELVETIX.Variables
{
	/// <summary>
	/// класс переферийных устройств
	/// </summary>
	public class PeriferalsClass:NamesClass
	{
		/// <summary>
		/// Owning device. Its PrjName builds the board's folder path, its oCOM and DevAddress
		/// address every device exchange, and its Profile list seeds each new channel's
		/// ProfileValues.
		/// </summary>
		public DeviceVariables ParentDevice;
		/// <summary>
		/// Тип устройства
		/// </summary>
		public string Types="Плата аналоговых входов [37]MT6-01-IA6Ex";
		/// <summary>
		/// Интефейсный номер устройства (не записывается в памяти ПМТ)
		/// </summary>
		public int Index;
		/// <summary>
		/// Saved as the last line of Periferal.selvetix, "1" for true and "0" for false. On load,
		/// any line other than "1" gives false, and a missing line leaves the field as it was.
		/// </summary>
		public bool ExternalDevice;
		/// <summary>
		/// Номер платы
		/// </summary>
		public byte pType=37;
		/// <summary>
		/// Собственный адрес на линии
		/// </summary>
		public byte Address=1;
		/// <summary>
		/// Номер протокола обмена для внешних устройств
		/// </summary>
		public byte OutCOM_Protocol;
		/// <summary>
		/// Количество дискретных входов
		/// </summary>
		public byte DInCount;
		/// <summary>
		/// Количество релейных выходов
		/// </summary>
		public byte RelayCount;
		/// <summary>
		/// Маска сотояния релейных реле
		/// </summary>
		[NonSerialized]
		private byte RelayStateMass;
		/// <summary>
		/// Количество АЦП
		/// </summary>
		public byte ADCCount;
		/// <summary>
		/// Количество токовых выходов
		/// </summary>
		public byte PVICount;
		/// <summary>
		/// Не используется
		/// </summary>
		public byte MissingParcels;
		/// <summary>
		/// Коллекция всех каналов платы
		/// </summary>
		public ArrayList Channal=new ArrayList();

		/// <summary>
		/// Only the name and owner are set here. Types, pType 37 and Address 1 keep their
		/// initializer values, and Channal stays empty until Set_TypeS, AddChannal, LoadSettings or
		/// GetCOMParamsFromDevice fills it.
		/// </summary>
		public PeriferalsClass(DeviceVariables ParentDevice,string name)
		{
			this.Name=name;
			this.ParentDevice=ParentDevice;
		}

		public string Get_TypeS() {return Types;}

		/// <summary>
		/// Maps a list position (0 to 3) to a board code and, after a Yes in the confirmation box,
		/// rebuilds the channel list for that position. If the chosen entry equals the current
		/// Types, the &amp;&amp; short-circuits: no box appears and nothing changes. Example: val 1
		/// gives code 38, clears channels and counters, then adds eight channels of kind 1 and
		/// eight of kind 2, so DInCount and RelayCount end at 8 and Index runs 0 to 15.
		/// </summary>
		public void Set_TypeS(byte val) 
		{
			byte NewType=0;
			//Код типа платы
			switch(val)
			{
				case 0: NewType=37;break;
				case 1: NewType=38;break;
				case 2: NewType=38;break;
				case 3: NewType=42;break;
			}
			if(val>=Constants_Enums.DeviceTypeArray.Length) val=(byte)(Constants_Enums.DeviceTypeArray.Length-1);

			if(Types!=Constants_Enums.DeviceTypeArray[val] && MessageBox.Show(Constants_Enums.ChangePerifTypeStrText,Constants_Enums.ChangePerifTypeStrCaption,MessageBoxButtons.YesNo)==DialogResult.Yes)
			{
				// The Type setter also rewrites Types, but for code 38 it always picks entry 1.
				// The next line overwrites Types with entry val, so position 2, which shares code
				// 38, keeps its own name.
				Type=NewType;
				//Записываем в соответствии с новым типом
				Types=Constants_Enums.DeviceTypeArray[val];
				//Чистим каналы
				Channal.Clear();
				//Опции устройства
				DInCount=0;
				// Counters are zeroed before any AddChannal call because AddChannal numbers and
				// names each new channel from them. Without the reset, the new names would
				// continue from the old board's counts.
				RelayCount=0;
				ADCCount=0;
				PVICount=0;
				//Добавляем каналы в соответствии с типом платы
				switch(val)
				{
					// Kind codes are passed as text: "0" ADC, "1" discrete input, "2" relay, "3"
					// current output, matching Channal_class.Type.
					case 0: for(int i=0;i<6;i++)
									AddChannal("0");
								break;
					case 1: for(int i=0;i<8;i++)
									AddChannal("1");
								for(int i=0;i<8;i++)
									AddChannal("2");
								break;
					case 2: for(int i=0;i<8;i++)
									AddChannal("2");
								break;
					case 3: for(int i=0;i<6;i++)
									AddChannal("3");
								break;
				}
			}
		}
		/// <summary>
		/// Тип платы
		/// </summary>
		public byte Type 
		{
			get 
			{
				return pType;
			}
			set 
			{
				pType=value;
				switch(pType)
				{
					case 0x25: Types=Constants_Enums.DeviceTypeArray[0];break;
					case 0x26: Types=Constants_Enums.DeviceTypeArray[1];break;
					case 0x2A: Types=Constants_Enums.DeviceTypeArray[3];break;
				}
			}
		}

		public string Get_Address() {return Address.ToString();}
		/// <summary>
		/// Accepts only whole numbers 1 to 240 that StrToInt parses without error. Anything else,
		/// such as 0, 241 or non-numeric text, is ignored silently and Address keeps its old value.
		/// </summary>
		public void Set_Address(string val) 
		{
			byte bError;
			int k=0;
			k=StrToInt(val,out bError);
			if(k>0 && k<=240 && bError==0)
				Address=(byte)k;
		}
		/// <summary>
		/// Добавляем канал в устройство
		/// </summary>
		public void AddChannal(string Type)
		{
			// Creates one channel from a kind code, numbers and names it from that kind's counter,
			// gives it the next free Index and attaches one profile value per device profile.
			// Example: with two ADC channels already present, AddChannal("0") makes ADCCount 3,
			// Number 3 and Name ChanName[0]+" 3". Codes outside 0 to 3, such as "255", take the
			// default branch: no counter moves, Number is Channal.Count+1 and the name is "Канал
			// N". The loaders rely on this so that counts read earlier stay intact. Text
			// Convert.ToByte cannot parse throws.
			byte NewID;
			int v;
			// The AddNewStr entry is mapped to kind "0", so choosing it adds an ADC channel.
			if(Type==Constants_Enums.AddNewStr)
				Type="0";
			byte Number=(byte)(Channal.Count+1);
			string Name="";

			NewID=Convert.ToByte(Type);
			if(NewID<Constants_Enums.ChanName.Length)
				Name=Constants_Enums.ChanName[NewID];
			switch(NewID)
			{
				case 0: ADCCount++;Name=Name+" "+ADCCount.ToString();Number=ADCCount;break;
				case 1: DInCount++;Name=Name+" "+DInCount.ToString();Number=DInCount;break;
				case 2: RelayCount++;Name=Name+" "+RelayCount.ToString();Number=RelayCount;break;
				case 3: PVICount++;Name=Name+" "+PVICount.ToString();Number=PVICount;break;
				default:Name="Канал "+Number.ToString();break;
			}
			
			// Index is one more than the largest Index present, not Count. With indexes 0, 1 and 5
			// the new channel gets 6, and an empty list gives 0. Loaders overwrite it right after
			// with the folder or device index.
			v=-1;
			foreach(Channal_class a in Channal)
			{
				if(a.Index>v)
					v=a.Index;
			}
			v++;
			int ch=Channal.Add(new Channal_class(Number,NewID));

			((Channal_class)Channal[ch]).Index=v;
			((Channal_class)Channal[ch]).Name=Name;
			((Channal_class)Channal[ch]).Type=NewID;
			((Channal_class)Channal[ch]).ParentPeriferal=this;
			// Each device profile gets a ProfileValClass seeded with the channel's Calc text,
			// which is "0" for a new channel.
			foreach(ProfileClass Pr in ParentDevice.Profile)
			{
				((Channal_class)Channal[ch]).ProfileValues.Add(new ProfileValClass(Pr,(Channal_class)Channal[ch],((Channal_class)Channal[ch]).Calc));
			}
			Channal.TrimToSize();
		}
		/// <summary>
		/// Записываем состояние реле
		/// </summary>
		/// <param name="Addr"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public unsafe bool SetRelayState(byte Addr,bool state)
		{
			// Sets or clears one bit of the cached relay mask and sends the whole byte to the
			// device. Addr is 1-based from 1 to 8; 0 or above 8 returns false with nothing sent.
			// Example: Addr 3 gives mask 0x04, and switching it on over a cached 0x01 sends 0x05.
			// The cache starts at 0, is not serialized, and changes only after WriteParameters
			// succeeds, so a failed write leaves it at what the device last accepted.
			string StrPepar="";
			byte RelayMask=0x01;
			byte StateByte=RelayStateMass;

			if(Addr>8 || Addr==0)
				return false;
			RelayMask<<=(Addr-1);
			if(state==false)
				StateByte&=(byte)(~RelayMask);
			else
				StateByte|=RelayMask;
			// HexToStr renders the single byte of StateByte into StrPepar for the message text;
			// passing its address is why the method is unsafe.
			ParentDevice.oCOM.HexToStr(&StateByte,ref StrPepar,1);
			if(!Threads.intCOM_thread.WriteParameters(((char)0x3A).ToString()+ParentDevice.DevAddress.ToString()+";38;000020;"+StrPepar+";"))
				return false;
			RelayStateMass=StateByte;
			return true;
		}
		/// <summary>
		/// Записываем параметр АЦП платы
		/// </summary>
		/// <returns></returns>
		public unsafe bool SetParamToADC(string ChID,string ParID,byte* pHex,int len)
		{
			// Sends len bytes at pHex, rendered by HexToStr, as one write whose address is the
			// caller's channel and parameter strings joined together. Any exception, including one
			// from HexToStr, becomes false. The caller owns the buffer and must keep len bytes
			// valid during the call.
			string Val="";

			try
			{
				ParentDevice.oCOM.HexToStr(pHex,ref Val,len);
				if(Threads.intCOM_thread.WriteParameters(((char)0x3A).ToString()+ParentDevice.DevAddress.ToString()+";38;"+ChID+ParID+";"+Val+";")==false)
					return false;
			}
			catch{return false;}
			return true;
		}
		/// <summary>
		/// Получаем параметры платы из прибора
		/// </summary>
		/// <returns></returns>
		public int GetCOMParamsFromDevice()
		{
			// Reads the board name, type and four channel counts from the device, then creates one
			// channel per counted input or output and has each load its own settings. Returns the
			// number of failures, or 1 if the port cannot be opened or config mode cannot be set.
			// A failed PVICount read is not counted and sets the count to 0. Channels are appended
			// with kind "255" so that AddChannal leaves the counters read from the device
			// untouched.
			int Errors=0;
			int pValI=0;
			int k=0;
			double pValD=0;
			string ConfPerAdr="00";

			// The port is opened only when oCOM reports it stopped, using the device's port and
			// baud indexes into the constant tables and a 1000 timeout argument.
			if(ParentDevice.oCOM.stop)
			{
				if(ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId],Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate],1000)==false)
					return 1;
			}

			// The board address is Index+1 in decimal, padded to two digits: Index 0 gives "01",
			// Index 8 gives "09" and Index 9 gives "10". An Index above 98 gives three digits.
			if(Index<9)
				ConfPerAdr="0"+(Index+1).ToString();
			else
				ConfPerAdr=(Index+1).ToString();

			//Добиваемся вывода платы и канала в конфиг режим
			if(!Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress.ToString()+";38;000000;00;"))
				return 1;

			// The name comes straight from ReadStrParameters with no success check, so whatever
			// that call returns goes to Set_Name.
			Set_Name(Threads.intCOM_thread.ReadStrParameters(":"+ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+"0001;"));
			// Assigning through the Type setter refreshes Types for codes 0x25, 0x26 and 0x2A; any
			// other code leaves Types as it was. The byte cast keeps only the low byte of larger
			// values.
			if(Threads.intCOM_thread.ReadParameters(":"+ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+"0002;",ref pValI,ref pValD)==false)
				Errors++;
			else
				Type=(byte)pValI;
			if(Threads.intCOM_thread.ReadParameters(":"+ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+"0003;",ref pValI,ref pValD)==false)
				Errors++;
			else
				ADCCount=(byte)pValI;
			if(Threads.intCOM_thread.ReadParameters(":"+ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+"0004;",ref pValI,ref pValD)==false)
				Errors++;
			else
				DInCount=(byte)pValI;
			if(Threads.intCOM_thread.ReadParameters(":"+ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+"0005;",ref pValI,ref pValD)==false)
				Errors++;
			else
				RelayCount=(byte)pValI;
			if(Threads.intCOM_thread.ReadParameters(":"+ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+"0006;",ref pValI,ref pValD)==false)
				PVICount=0;
			else
				PVICount=(byte)pValI;
			// Channel Index is set to a running k across the four groups, in the order ADC,
			// discrete, relay, current output. With 6 ADC, 0 discrete, 2 relays and 0 outputs, the
			// indexes are 0 to 5, then 6 and 7. Index must be set before LoadCOMSettings because
			// it forms the channel address. A channel whose load returns int.MaxValue still adds
			// only 1 here.
			for(k=0;k<ADCCount;k++)
			{
				AddChannal("255");
				((Channal_class)Channal[Channal.Count-1]).Index=k;
				//Загружаем настройки для каждого датчика(канала)
				if(((Channal_class)Channal[Channal.Count-1]).LoadCOMSettings()!=0)
					Errors++;
			}
			for(k=ADCCount;k<DInCount+ADCCount;k++)
			{
				AddChannal("255");
				((Channal_class)Channal[Channal.Count-1]).Index=k;
				//Загружаем настройки для каждого датчика(канала)
				if(((Channal_class)Channal[Channal.Count-1]).LoadCOMSettings()!=0)
					Errors++;
			}
			for(k=ADCCount+DInCount;k<DInCount+ADCCount+RelayCount;k++)
			{
				AddChannal("255");
				((Channal_class)Channal[Channal.Count-1]).Index=k;
				//Загружаем настройки для каждого датчика(канала)
				if(((Channal_class)Channal[Channal.Count-1]).LoadCOMSettings()!=0)
					Errors++;
			}
			for(k=ADCCount+DInCount+RelayCount;k<DInCount+ADCCount+RelayCount+PVICount;k++)
			{
				AddChannal("255");
				((Channal_class)Channal[Channal.Count-1]).Index=k;
				//Загружаем настройки для каждого датчика(канала)
				if(((Channal_class)Channal[Channal.Count-1]).LoadCOMSettings()!=0)
					Errors++;
			}

			// The summary goes out through SetErrorWrEvent only when at least one read failed.
			if(Errors!=0)
				Constants_Enums.SetErrorWrEvent(this,new ErrorEventArgs(Name+"->Ошибки чтения параметров: "+Errors.ToString(),0));
			return Errors;
		}

		/// <summary>
		/// Marks the board and each channel Deleted, then empties the list. The board lock is taken
		/// first and the list's SyncRoot second.
		/// </summary>
		public void SetDeleted()
		{
			lock(this)
			{
				Deleted=true;
				lock(Channal.SyncRoot)
				{
					//Отмечаем все датчики как удаленные
					foreach(Channal_class Ch in Channal) 
					{
						Ch.Deleted=true;
					}
					Channal.Clear();
				}
			}
		}

		/// <summary>
		/// Загружаем параметры платы
		/// </summary>
		/// <returns></returns>
		public bool LoadSettings(bool ADCLoad)
		{
			// Reads Periferal.selvetix from Periferals\<Index> in the project folder and rebuilds
			// Channal from the numbered subfolders of Channals. ADCLoad is passed to each channel,
			// where true skips the analog parameters. Returns false when the folder or file is
			// missing or an exception occurs; the exception is reported through SetErrorEvent, and
			// the reader is closed in finally. Line order matches SaveSettings: name, type text,
			// code, address, discrete, relay, ADC and output counts, protocol, external flag.
			string ReadStr="";
			StreamReader oSR=null;
			int k=0;
			int i=0;
			int j=0;
			int u=0;
			byte r=0;
			byte Res=0;
			ArrayList arDel=new ArrayList();
			string[] ChDirArr;
			bool ret=true;

			string NewPath=ParentDevice.PrjName+"\\Periferals\\"+Index.ToString();
			try
			{
				//Если отсутствует проект отваливаемся
				if(!Directory.Exists(NewPath))
					return false;
				if(!File.Exists(NewPath+"\\Periferal.selvetix"))
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Файл устройства не найден. Загрузка настроек невозможна.",0));
					return false;
				}

				oSR=new System.IO.StreamReader(NewPath+"\\Periferal.selvetix");
				//читаем
				Set_Name(oSR.ReadLine());
				// The code goes to pType past the Type setter, so the saved Types line stays: code 38
				// fits two entries of DeviceTypeArray.
				Types=oSR.ReadLine();
				// A line StrToByte rejects (nonzero Res) leaves the field's previous value; the
				// counts below follow the same pattern.
				ReadStr=oSR.ReadLine();
				r=StrToByte(ReadStr,out Res);
				if(Res==0) pType=r;
				
				// The address goes through Set_Address, so a stored value outside 1 to 240 is
				// dropped.
				Set_Address(oSR.ReadLine());
				ReadStr=oSR.ReadLine();
				r=StrToByte(ReadStr,out Res);
				if(Res==0) this.DInCount=r;
				ReadStr=oSR.ReadLine();
				r=StrToByte(ReadStr,out Res);
				if(Res==0) this.RelayCount=r;
				ReadStr=oSR.ReadLine();
				r=StrToByte(ReadStr,out Res);
				if(Res==0) this.ADCCount=r;
				ReadStr=oSR.ReadLine();
				r=StrToByte(ReadStr,out Res);
				if(Res==0) this.PVICount=r;
				ReadStr=oSR.ReadLine();
				r=StrToByte(ReadStr,out Res);
				if(Res==0)
				{
					// Protocol numbers beyond the table are pulled down to its last entry: with a
					// three-entry table, a stored 7 becomes 2.
					if(r>=Constants_Enums.ComProtocolArray.Length)
						r=(byte)(Constants_Enums.ComProtocolArray.Length-1);						
					OutCOM_Protocol=r;
				}
				ReadStr=oSR.ReadLine();
				if(ReadStr!=null)
				{
					if(ReadStr=="1")
					{
						ExternalDevice=true;
					}
					else
					{
						ExternalDevice=false;
					}
				}
				
				// The list is cleared but the counts just read stay, because the channels below
				// are added with kind "255", which moves no counter.
				Channal.Clear();

				//Проверяем наличие папки с датчиками
				if(Directory.Exists(ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\Channals"))
				{
					ChDirArr=Directory.GetDirectories(ParentDevice.PrjName+"\\Periferals\\"+Index.ToString()+"\\Channals");
					j=(byte)ChDirArr.Length;
					//Загружаем в базу датчиков данные из папок
					lock(Channal.SyncRoot)
					{

						if(j>0)
						{
							arDel.Clear();
							//Оставляем только имя папки
							for(i=0;i<j;i++)
							{
								// Each path is cut down to the folder name, and names that do not
								// parse as integers are left out.
								k=ChDirArr[i].LastIndexOf(Path.DirectorySeparatorChar);
								if(ChDirArr[i].Length>(k+1))
									ChDirArr[i]=ChDirArr[i].Substring(k+1);
								ReadStr=ChDirArr[i];
								u=StrToInt(ReadStr,out Res);
								if(Res==0) arDel.Add(u);
							}
							// Sorting the parsed numbers rather than the names gives numeric
							// order: folders "10", "2" and "0" load as 0, 2, 10.
							arDel.Sort();
							foreach(int index in arDel)
							{
								// Index must be assigned before the channel's LoadSettings, which
								// builds its folder path from it; the Index AddChannal chose is
								// replaced.
								AddChannal("255");
								((Channal_class)Channal[Channal.Count-1]).Index=index;
								((Channal_class)Channal[Channal.Count-1]).LoadSettings(ADCLoad);
							}
							arDel.Clear();
						}
					}
				}
			}
			catch(Exception ex)
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. параметров устройства "+Name+"."+ex.Message,0));
				ret=false;
			}
			finally
			{
				if(oSR!=null) oSR.Close();
			}
			return ret;
		}
		/// <summary>
		/// сохраняем параметры коммуникаций в прибор
		/// </summary>
		/// <returns></returns>
		public int SaveCOMSettings()
		{
			// Writes the board name, then each channel's settings through
			// Channal_class.SaveCOMSettings, summing their error counts. Returns 1 at once if the
			// port cannot be opened or config mode cannot be set. An exception adds 1 after
			// SetErrorEvent. Each channel repeats the config-mode write itself.
			int Errors=0;
			string ConfPerAdr="00";


			if(ParentDevice.oCOM.stop)
			{
				if(ParentDevice.oCOM.Open(Constants_Enums.ComPort[this.ParentDevice.ComId],Constants_Enums.ComSpeed[this.ParentDevice.OutCOM_BaudRate],1000)==false)
					return 1;
			}

			// This is the same two-digit decimal board address GetCOMParamsFromDevice builds, so
			// reads and writes reach the same board.
			if(Index<9)
				ConfPerAdr="0"+(Index+1).ToString();
			else
				ConfPerAdr=(Index+1).ToString();
			try
			{
				//Перетаскиваем плату в конфиг режим
				if(!Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress.ToString()+";38;000000;00;"))
					return 1;
				
				// A failed name write is reported through SendError and counted, and saving goes
				// on with the channels.
				if(!Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+"0001;"+Name+";"))
				{
					ParentDevice.SendError("Ошибка записи: Имя - "+Name);
					Errors++;
				}

				// Channels are written under the list's SyncRoot, the same lock LoadSettings and
				// SetDeleted take while changing the list.
				lock(Channal.SyncRoot)
				{
					for(int i=0;i<Channal.Count;i++)
					{
						Errors+=((Channal_class)Channal[i]).SaveCOMSettings();
					}
				}
			}
			catch(Exception ex)
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров устройства "+Name+"."+ex.Message,0));
				Errors++;
			}
			return Errors;
		}
		/// <summary>
		/// Сохраняем параметры платы
		/// </summary>
		/// <returns></returns>
		public bool SaveSettings(bool Allsettings)
		{
			// Creates the board folder if needed and overwrites Periferal.selvetix with ten lines
			// in the order LoadSettings reads them. When Allsettings is true, each channel is also
			// saved into its own subfolder. Type is written as the numeric code and Types as the
			// display text. Returns false after reporting an exception; the writer is flushed and
			// closed in finally.
			StreamWriter oSW=null;
			string NewPath=ParentDevice.PrjName+"\\Periferals\\"+Index.ToString();
			bool retb=true;

			try
			{
				//если папки нет, создаем ее
				if(!Directory.Exists(NewPath))
					Directory.CreateDirectory(NewPath);
				//создаем файл
				FileStream res=File.Create(NewPath+"\\Periferal.selvetix");
				oSW=new StreamWriter(res);
				//Пишем
				oSW.WriteLine(Name);
				oSW.WriteLine(Types);
				oSW.WriteLine(Type.ToString());
				oSW.WriteLine(Address.ToString());
				oSW.WriteLine(DInCount.ToString());
				oSW.WriteLine(RelayCount.ToString());
				oSW.WriteLine(ADCCount.ToString());
				oSW.WriteLine(PVICount.ToString());
				oSW.WriteLine(OutCOM_Protocol.ToString());
				if(ExternalDevice==true)
				{
					oSW.WriteLine("1");
				}
				else
				{
					oSW.WriteLine("0");
				}

				// With Allsettings false, channel files on disk are left as they are, so only
				// board-level changes are saved.
				if(Allsettings==true)
				{
					lock(Channal.SyncRoot)
					{
						//Сохраняем каждый датчик(канал)
						for(int i=0;i<Channal.Count;i++)
						{
							((Channal_class)Channal[i]).SaveSettings();
						}
					}
				}
			}
			catch(Exception ex)
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров устройства "+Name+"."+ex.Message,0));
				retb=false;
			}
			finally 
			{
				//Все закрываем
				if(oSW!=null)
				{
					oSW.Flush();
					oSW.Close();
				}
			}
			return retb;
		}
		/// <summary>
		/// Удаление файла с параметрами устройства
		/// </summary>
		public void DeleteSettings()
		{
			// Removes the whole board folder recursively, including channel subfolders and
			// DPenData. A missing folder is not an error, and failures are reported rather than
			// thrown.
			string NewPath=ParentDevice.PrjName+"\\Periferals\\"+Index.ToString();
			try
			{
				if(Directory.Exists(NewPath))
				{
					Directory.Delete(NewPath,true);
				}
			}
			catch(Exception ex)
			{
				Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка удал. файла параметров устройства "+Name+"."+ex.Message,0));
			}
		}

		/// <summary>
		/// класс входных каналов
		/// </summary>
		[TypeConverterAttribute(typeof(ExpandableObjectConverter))]
		public class Channal_class:NamesClass
		{
			/// <summary>
			/// Интефейсный номер канала (не записывается в памяти ПМТ)
			/// </summary>
			public int Index;
			/// <summary>
			/// Указатель на родителя
			/// </summary>
			public PeriferalsClass ParentPeriferal;
			/// <summary>
			/// Номер записи в DataBase
			/// </summary>
			public long iW=-1;
			public int IndexDB=-1;
			public long iR=-1;

			/// <summary>
			/// Номер датчика(канала)
			/// </summary>
			public byte Number;
			
			/// <summary>
			/// Количество записей мгновенных значений для графиков
			/// </summary>
			[NonSerialized]
			public int MaxDataCount=20;
			/// <summary>
			/// Базай данных мгновенных значений для графиков
			/// </summary>
			public ArrayList Data=new ArrayList();
			/// <summary>
			/// Тип канала: 0-АЦП, 1-дискретный вход, 2-реле, 3-токовый выход
			/// </summary>
			public byte Type;
			/// <summary>
			/// Формула для вычисляемого датчика
			/// </summary>
			public string Calc="0";
			/// <summary>
			/// Вычислитель формулы
			/// </summary>
			public FuncCalc Func=new FuncCalc();
			/// <summary>
			/// Set by the Value setter: true when the new value is larger than the old one, false
			/// when it is smaller. Not serialized.
			/// </summary>
			[NonSerialized]
			public bool Direction=false;
			/// <summary>
			/// Флаг нового значения 
			/// </summary>
			[NonSerialized]
			public bool Value_new=false;
			/// <summary>
			/// Значение дискретного входа или состояние реле
			/// </summary>
			[NonSerialized]
			private bool cpDiskrValue=false;
			/// <summary>
			/// Флаг нового значения дискретного входа или состояния реле
			/// </summary>
			[NonSerialized]
			public bool DiskrValue_new=false;
			
			/// <summary>
			/// Read from and written to the device only for relay channels (Type 2), under code 16.
			/// Set_Major replaces out-of-range values with 0.
			/// </summary>
			public byte Major;
			[NonSerialized]
			public byte typedat;
			[NonSerialized]
			public byte Sxema;
			[NonSerialized]
			public double R0;
			[NonSerialized]
			public double Rprov;
			/// <summary>
			/// The setters clamp these fields: most to ±9999.99, Corr0 to ±999 and CorrDiap to 0.90
			/// to 1.10. Direct assignment, as in CopyTo and LoadCOMSettings, bypasses those
			/// setters.
			/// </summary>
			public double CorrPointMax;
			public double CorrPointMin;
			public double Corr0;
			public double CorrDiap=1;
			public double DiapMin;
			[NonSerialized]
			public double Pcomp0;
			[NonSerialized]
			public byte KvKor;
			[NonSerialized]
			public byte LinKvKor;
			public double dPL;

			[NonSerialized]
			public byte Usr=1;
			[NonSerialized]
			public byte CorrEnable=1;
			[NonSerialized]
			public double DiapMax=100;
			/// <summary>
			/// The ±9999 defaults lie just inside the ±9999.99 clamp the cut setters apply.
			/// </summary>
			public double CutLow=-9999;
			public double CutHi=9999;
			[NonSerialized]
			public byte typecomp=6;

			/// <summary>
			/// Максимальный ток выходя Токового ПРеобразователя
			/// </summary>
			public double dPH=100;
			/// <summary>
			/// Профили активных значений токовых выходов (Ток выхода)
			/// </summary>
			public ArrayList ProfileValues=new ArrayList();

			/// <summary>
			/// Список значений меток в канале
			/// </summary>
			public ArrayList arDB=new ArrayList();

			/// <summary>
			/// Создаем канал
			/// </summary>
			public Channal_class(byte Number,byte Type)
			{
				// AddChannal replaces the default "Канал N" name right after construction and also
				// sets Type, Index and the parent link. ParentPeriferal stays null until then, and
				// every method that reaches the device or the project path needs it.
				Name="Канал "+Number.ToString();
				this.Number=Number;
				this.Type=Type;
				Data.TrimToSize();
			}

			
			public string Get_Number() {return Number.ToString();}
			/// <summary>
			/// Accepts 0 to 255 parsed without error; any other input leaves Number unchanged
			/// without a message. For relays, Number is the bit position passed to SetRelayState.
			/// </summary>
			public void Set_Number(string val) 
			{
				byte bError;
				int k=0;
				k=StrToInt(val,out bError);
				if(k>=0 && k<256 && bError==0) Number=(byte)k;
			}

			/// <summary>
			/// Out-of-range kinds are clamped to the last ChanType entry rather than rejected.
			/// </summary>
			public void Set_Type(byte val)
			{
				if(val>=Constants_Enums.ChanType.Length) val=(byte)(Constants_Enums.ChanType.Length-1);
				Type=val;
			}

			public byte Get_Type() {return Type;}
			/// <summary>
			/// The display text comes from ChanName indexed by Type.
			/// </summary>
			public string Get_sType() {return Constants_Enums.ChanName[Type];}

			/// <summary>
			/// Empty text is ignored. Otherwise Calc is stored even when the formula fails, and the
			/// user only gets a warning box with Func.LastError. The test evaluation runs under the
			/// channel lock.
			/// </summary>
			public void Set_Calc(string val)
			{
				bool bError;

				lock(this)
				{
					if(val.Length>0) 
					{
						Calc=val;
						
						Func.Function=val;
						Func.GetFuncResult(out bError);
						if(bError)
							MessageBox.Show(Constants_Enums.ErrFuncText+Func.LastError,Constants_Enums.WarningCaption);
					}
				}
			}

			public string Get_Calc() {return Calc;}

			public double Value 
			{
				get 
				{
					return pValue;
				}
				// Nothing happens when the value is unchanged. For relay channels (Type 2), any
				// value above 0 switches relay Number on and anything else switches it off. If
				// SetRelayState fails, State becomes 140 and the error is reported only on the
				// first failure after State 0. The setter then returns before pValue changes, so
				// the shown value keeps the last confirmed state. Other kinds just update the
				// value and flags.
				set 
				{
					if(pValue!=value)
					{
						if(Type==2)
						{
							bool Valu=false;
							if(value>0) Valu=true;
							else Valu=false;
							lock(this)
							{
								if(!ParentPeriferal.SetRelayState(Number,Valu))
								{
									//Выводим ошибку если предидущая была без ошибки
									if(State==0)
										Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибка установки реле. Устройство не отвечает.",1));
									State=140;
									return;
								}
								else State=0;
							}
						}
                        if (pValue > value) Direction = false;
                        else Direction = true;

                        pValue = value;
                        
                        // DiskrValue follows value > 0 for every kind, so an ADC reading of 0.5
                        // sets it true and raises DiskrValue_new on the change.
                        if(pValue>0) DiskrValue=true;
						else DiskrValue=false;
						Value_new=true;
					}
				}
			}

			
			/// <summary>
			/// States 0 and 6 show the value rounded to six decimals, so 1.23456789 becomes
			/// "1.234568". States 1, 3 and 99 have their own labels, and any other state, such as
			/// the 140 set after a relay failure, shows "Ошибка".
			/// </summary>
			public string Val()
			{
				if((State==0) || (State==6))
					return Math.Round(pValue,6).ToString();
				else
					switch (State)
					{
						case 1: return "-AL-";
						case 3: return "Обрыв";
						case 99: return "Связь";
						default: return "Ошибка";
					}
			}

			

			/// <summary>
			/// Значение дискретного входа или состояние реле
			/// </summary>
			public bool DiskrValue
			{
				get {return cpDiskrValue;}
				set 
				{
					// The flag is raised only on a real change, and this class never clears it
					// again.
					if(cpDiskrValue!=value)
					{
						cpDiskrValue=value;
						DiskrValue_new=true;
					}
				}
			}

			/// <summary>
			/// Unlike the other selectors, an out-of-range Major falls back to 0 rather than to the
			/// last entry. The assignment runs under the channel lock.
			/// </summary>
			public void Set_Major(byte val)
			{
				if(val>=Constants_Enums.MajorType.Length) val=0;
				lock(this) Major=val;
			}
			public byte Get_Major() {return Major;}
			public string Get_sMajor() {return Constants_Enums.MajorType[Major];}
			public void Set_typedat(byte val)
			{
				if(val>=Constants_Enums.ChanDatType.Length) val=(byte)(Constants_Enums.ChanDatType.Length-1);
				typedat=val;
			}
			public byte Get_typedat() {return typedat;}
			public string Get_Stypedat() {return Constants_Enums.ChanDatType[typedat];}
			public void Set_Sxema(byte val)
			{
				if(val>=Constants_Enums.ChanSxema.Length) val=(byte)(Constants_Enums.ChanSxema.Length-1);
				Sxema=val;
			}
			public byte Get_Sxema() {return Sxema;}
			public string Get_SSxema() {return Constants_Enums.ChanSxema[Sxema];}
			/// <summary>
			/// Accepts 1 to 100; a value outside that range or unparsable text raises an error
			/// event naming the board and channel, and Usr keeps its value. Set_R0 (0 to 300),
			/// Set_Rprov and Set_Pcomp0 (both 0 to 200) follow the same pattern.
			/// </summary>
			public void Set_Usr(string val)
			{
				byte bError;
				int k=0;
				k=StrToInt(val,out bError);
				if(k>0 && k<101 && bError==0) 
				{
					Usr=(byte)k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Задано значение за пределами допустимого диапазона 1-100.",1));
			}
			public string Get_SUsr() {return Usr.ToString();}
			public void Set_R0(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k>=0 && k<=300 && bError==0) 
				{
					R0=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Задано значение за пределами допустимого диапазона 0-300.",1));
			}
			public string Get_SR0() {return Math.Round(R0,4).ToString();}
			public void Set_Rprov(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k>=0 && k<=200 && bError==0) 
				{
					Rprov=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Задано значение за пределами допустимого диапазона 0-200.",1));
			}
			public string Get_SRprov() {return Math.Round(Rprov,4).ToString();}
			/// <summary>
			/// The value is clamped first and the parse result checked second, so 12000 is stored
			/// as 9999.99. Unparsable text raises an event and leaves the field untouched, whatever
			/// StrToFloat returned. The double setters below follow this pattern with their own
			/// limits.
			/// </summary>
			public void Set_CorrPointMax(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0) 
				{
					CorrPointMax=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Точка корректировки макс - неверное значение",1));
			}
			public string Get_SCorrPointMax() {return Math.Round(CorrPointMax,4).ToString();}
			public void Set_CorrPointMin(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0) 
				{
					CorrPointMin=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Точка корректировки мин - неверное значение",1));
			}
			public string Get_SCorrPointMin() {return Math.Round(CorrPointMin,4).ToString();}
			public void Set_CorrEnable(byte val)
			{
				if(val>=Constants_Enums.YesNo.Length) val=(byte)(Constants_Enums.YesNo.Length-1);
				CorrEnable=val;
			}
			public byte Get_CorrEnable() {return CorrEnable;}
			public string Get_SCorrEnable() {return Constants_Enums.YesNo[CorrEnable];}
			public void Set_Corr0(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				// The zero correction is limited to ±999, so 1500 is stored as 999.
				if(k<=-999.00) k=-999.00;
				if(k>=999.00) k=999.00;
				if(bError==0) 
				{
					Corr0=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Корректировка нуля - неверное значение",1));
			}
			public string Get_SCorr0() {return Math.Round(Corr0,4).ToString();}
			public void Set_CorrDiap(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				// The range factor is held to 0.90 to 1.10: 1.5 is stored as 1.10 and 0.5 as 0.90.
				if(k<0.90) k=0.90;
				if(k>1.10) k=1.10;
				if(bError==0) 
				{
					CorrDiap=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Корректировка диапазона - неверное значение",1));
			}
			public string Get_SCorrDiap() {return Math.Round(CorrDiap,4).ToString();}
			public void Set_DiapMax(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0)
				{
					DiapMax=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Диапазон макс - неверное значение",1));
			}
			public string Get_SDiapMax() {return Math.Round(DiapMax,4).ToString();}
			public void Set_DiapMin(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0)
				{
					DiapMin=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Диапазон мин. - неверное значение",1));
			}
			public string Get_SDiapMin() {return Math.Round(DiapMin,4).ToString();}
			public void Set_CutLow(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0)
				{
					CutLow=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Обрыв низ - неверное значение",1));
			}
			public string Get_SCutLo() {return Math.Round(CutLow,4).ToString();}
			public void Set_CutHi(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0)
				{
					CutHi=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Обрыв верх - неверное значение",1));
			}
			public string Get_SCutHi() {return Math.Round(CutHi,4).ToString();}

			public void Set_typecomp(byte val)
			{
				// Bounded by ChanDatType, the same table typedat uses, and Get_Stypecomp takes its
				// text from that table too.
				if(val>=Constants_Enums.ChanDatType.Length) val=(byte)(Constants_Enums.ChanDatType.Length-1);
				typecomp=val;
			}
			public byte Get_typecomp() {return typecomp;}
			public string Get_Stypecomp() {return Constants_Enums.ChanDatType[typecomp];}
			public void Set_Pcomp0(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k>=0 && k<=200 && bError==0) 
				{
					Pcomp0=k;
				}
				else 
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Задано значение за пределами допустимого диапазона 0-200.",1));
			}
			public string Get_SPcomp0() {return Math.Round(Pcomp0,4).ToString();}
			public void Set_KvKor(byte val)
			{
				if(val>=Constants_Enums.YesNo.Length) val=(byte)(Constants_Enums.YesNo.Length-1);
				KvKor=val;
			}
			public byte Get_KvKor() {return KvKor;}
			public string Get_SKvKor() {return Constants_Enums.YesNo[KvKor];}
			public void Set_LinKvKor(byte val)
			{
				if(val>=Constants_Enums.LnKvKor.Length) val=(byte)(Constants_Enums.LnKvKor.Length-1);
				LinKvKor=val;
			}
			public byte Get_LinKvKor() {return LinKvKor;}
			public string Get_SLinKvKor() {return Constants_Enums.LnKvKor[LinKvKor];}
			
			/// <summary>
			/// Clamped to ±9999.99 like the other limits, but stored under the channel lock, as dPH
			/// is.
			/// </summary>
			public void Set_dPL(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0)
				{
					lock(this) dPL=k;
				}
				else
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Низ диапазона преобразования токового выхода dPL - неверное значение",1));
			}
			public string Get_SdPL() {return Math.Round(dPL,4).ToString();}
	
			public void Set_dPH(string val)
			{
				byte bError;
				double k=0;
				k=StrToFloat(val,out bError);
				if(k<=-9999.99) k=-9999.99;
				if(k>=9999.99) k=9999.99;
				if(bError==0)
				{
					lock(this) dPH=k;
				}
				else
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Верх диапазона преобразования токового выхода dPH - неверное значение",1));
			}
			public string Get_SdPH() {return Math.Round(dPH,4).ToString();}

			/// <summary>
			/// Clamped to the last ChanPVIType entry; LoadCOMSettings assigns the field directly
			/// instead.
			/// </summary>
			public void Set_PVIType(byte val)
			{
				if(val>=Constants_Enums.ChanPVIType.Length) val=(byte)(Constants_Enums.ChanPVIType.Length-1);
				PVIType=val;
			}
			public byte Get_PVIType() {return PVIType;}
			public string Get_SPVIType() {return Constants_Enums.ChanPVIType[PVIType];}

			public byte PVIType;

			/// <summary>
			/// Выбранный профиль значений выхода ПРТ
			/// </summary>
			public ProfileValClass SelectedProfileVal;

			/// <summary>
			/// A negative i or j is ignored. Each call adds one DPenClass tied to the device under
			/// the channel lock, and SaveSettings later writes these entries to DPenData for relay
			/// and current-output channels.
			/// </summary>
			public void AddData(int i,int j)
			{
				lock(this)
				{
					if(j<0 || i<0) return;
					this.Data.Add(new DPenClass(i,j,ParentPeriferal.ParentDevice));
					Data.TrimToSize();
				}
			}

			/// <summary>
			/// Flags the entry Deleted before removing it, so code still holding a reference can
			/// see it is gone. An index at or past Count is ignored.
			/// </summary>
			public void RemoveDataAt(int index)
			{
				lock(this)
				{
					if(index>=this.Data.Count) return;
					((DPenClass)this.Data[index]).Deleted=true;
					this.Data.RemoveAt(index);
				}
			}

			/// <summary>
			/// Загрузка настроек канала ПМТ
			/// </summary>
			/// <returns></returns>
			public bool LoadSettings(bool ADCLoad)
			{
				// Reads Channal.selvetix from Periferals\<board Index>\Channals\<Index>, in the
				// order SaveSettings writes it: name, number, kind, formula, Major, 18 analog
				// lines, dPL, dPH, PVIType, then profile pairs ending with "null". Analog lines
				// are applied only for kind 0 with ADCLoad false. Kinds 2 and above skip them and
				// read the output block, and kind 1 stops after Major. Values go through the
				// setters, so out-of-range ones raise events rather than failing the load.
				string ReadStr="";
				StreamReader oSR=null;
				byte pByte=0;
				byte Res=0;
				bool retb=true;
				
				string NewPath=ParentPeriferal.ParentDevice.PrjName+"\\Periferals\\"+ParentPeriferal.Index.ToString()+"\\Channals\\"+Index.ToString();

				try
				{
					//Если отсутствует проект отваливаемся
					if(!Directory.Exists(NewPath))
						return false;
					if(!File.Exists(NewPath+"\\Channal.selvetix"))
					{
						Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Файл канала не найден. Загрузка настроек невозможна.",0));
						return false;
					}
 					oSR=new System.IO.StreamReader(NewPath+"\\Channal.selvetix");
					//читаем
					Set_Name(oSR.ReadLine());
					Set_Number(oSR.ReadLine());
					//Задание типов и каналов должно идти до дальнейшего чтения
					ReadStr=oSR.ReadLine();
					pByte=StrToByte(ReadStr,out Res);
					if(Res==0) Set_Type(pByte);

					Set_Calc(oSR.ReadLine());
					ReadStr=oSR.ReadLine();
					pByte=StrToByte(ReadStr,out Res);
					if(Res==0) Set_Major(pByte);

					//Если это аналоговый вход - грузим типы
					if(Type==0)
					{
						// With ADCLoad true, the analog fields keep the values they already hold
						// and the rest of the file is not read.
						if(!ADCLoad)
						{
							ReadStr=oSR.ReadLine();
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0) Set_typedat(pByte);
							ReadStr=oSR.ReadLine();
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0) 
								Set_Sxema(pByte);
							Set_Usr(oSR.ReadLine());
							Set_R0(oSR.ReadLine());
							Set_Rprov(oSR.ReadLine());
							Set_CorrPointMax(oSR.ReadLine());
							Set_CorrPointMin(oSR.ReadLine());
							ReadStr=oSR.ReadLine();
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0) Set_CorrEnable(pByte);
							Set_Corr0(oSR.ReadLine());
							Set_CorrDiap(oSR.ReadLine());
							Set_DiapMax(oSR.ReadLine());
							Set_DiapMin(oSR.ReadLine());
							Set_CutLow(oSR.ReadLine());
							Set_CutHi(oSR.ReadLine());
							ReadStr=oSR.ReadLine();
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0) Set_typecomp(pByte);
							Set_Pcomp0(oSR.ReadLine());
							ReadStr=oSR.ReadLine();
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0) Set_KvKor(pByte);
							ReadStr=oSR.ReadLine();
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0) Set_LinKvKor(pByte);
						}
					}
						//Если токовый выход - грузим коэффициенты
					else if(Type>1)
					{
						//Пропускаем параметры АЦП
						for(int i=0;i<18;i++)
							ReadStr=oSR.ReadLine();
						
						// The 18 skipped lines are typedat through LinKvKor as SaveSettings writes
						// them; the count has to change with that list.
						Set_dPL(oSR.ReadLine());
						Set_dPH(oSR.ReadLine());
						ReadStr=oSR.ReadLine();
						pByte=StrToByte(ReadStr,out Res);
						if(Res==0) Set_PVIType(pByte);
						//Читаем профили
						//Чистим предидущий список профилей
						ProfileValues.Clear();
						// Clearing drops the per-profile entries AddChannal created, so only
						// profiles listed in the file and still on the device come back.
						ProfileClass Pr;
						// Pairs of lines are read: a profile index, then its value text. Reading
						// stops at "null", at end of file, or after MaxProfileCount pairs. A pair
						// whose index matches no profile is skipped.
						for(int i=0;i<ParentPeriferal.ParentDevice.MaxProfileCount;i++)
						{
							Pr=null;
							ReadStr=oSR.ReadLine();
							if(ReadStr=="null" || ReadStr==null) break;
							pByte=StrToByte(ReadStr,out Res);
							if(Res==0)
							{
								foreach(ProfileClass oPr in ParentPeriferal.ParentDevice.Profile) 
								{
									if(oPr.Index==pByte) 
									{
										Pr=oPr;
										break;
									}
								}
							}
							ReadStr=oSR.ReadLine();
							if(Pr!=null) ProfileValues.Add(new ProfileValClass(Pr,this,ReadStr));
						}
						ProfileValues.TrimToSize();
					}
				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. параметров канала "+Name+"."+ex.Message,0));
					retb=false;
				}
				finally
				{
					if(oSR!=null) oSR.Close();
				}

				return retb;
			}
			/// <summary>
			/// Загружаем параметры канала из прибора
			/// </summary>
			/// <returns></returns>
			public unsafe int LoadCOMSettings()
			{
				// Reads the channel's settings from the device under the address ReadAdr, choosing
				// codes by kind: 15 (formula) for relays and outputs, 16 (Major) for relays, 17 to
				// 19 for outputs, and 03 to 14 for analog inputs. Returns the failure count, 1 if
				// the port cannot be opened, and int.MaxValue on an exception or when the first
				// analog reads fail.
				int Errors=0;
				int pValI=0;
				double pValD=0;
				byte bByte;
				string ConfPerAdr="00";
				string ConfChanAdr="00";
				string ReadAdr;

				try
				{
					if(ParentPeriferal.ParentDevice.oCOM.stop)
					{
						if(ParentPeriferal.ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentPeriferal.ParentDevice.ComId],Constants_Enums.ComSpeed[ParentPeriferal.ParentDevice.OutCOM_BaudRate],1000)==false)
							return 1;
					}

					if(ParentPeriferal.Index<9)
						ConfPerAdr="0"+(ParentPeriferal.Index+1).ToString();
					else
						ConfPerAdr=(ParentPeriferal.Index+1).ToString();
					// The channel address is Index+1 rendered by HexToStr, unlike the board's
					// decimal padding; Index 0 gives byte 1.
					bByte=(byte)(Index+1);
					ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref ConfChanAdr,1);
					// Example: with DevAddress 5 and board Index 0, the prefix is ":5;37;01"
					// followed by the channel text, and each read appends a two-character code and
					// ";".
					ReadAdr=":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";37;"+ConfPerAdr+ConfChanAdr;

					Set_Name(Threads.intCOM_thread.ReadStrParameters(ReadAdr+"01;"));
					// The kind is read first because the branches below choose which codes to
					// read. If this read fails, the kind set earlier stays in force.
					if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"02;",ref pValI,ref pValD))
						Errors++;
					else
						Set_Type((byte)pValI);

					//Для реле и токовых выходов
					if(Type==2 || Type==3)
						Set_Calc(Threads.intCOM_thread.ReadStrParameters(ReadAdr+"15;"));

					if(Type==2)
					{
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"16;",ref pValI,ref pValD))
							Errors++;
						else
							Set_Major((byte)pValI);
					}

					if(Type==3)
					{
						// Output limits go through pValD.ToString() into the string setters, so
						// the ±9999.99 clamp applies to device values too.
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"18;",ref pValI,ref pValD))
							Errors++;
						else
							Set_dPH(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"17;",ref pValI,ref pValD))
							Errors++;
						else
							Set_dPL(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"19;",ref pValI,ref pValD))
							Errors++;
						else
							PVIType=(byte)pValI;
					}

					//Для аналоговых входов
					if(Type==0)
					{
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"03;",ref pValI,ref pValD))
							Errors++;
						else
							typedat=(byte)pValI;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"04;",ref pValI,ref pValD))
							Errors++;
						else
							Sxema=(byte)pValI;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"05;",ref pValI,ref pValD))
							Errors++;
						else
							Usr=(byte)pValI;
						// The count at this point includes a failed kind read. Reaching exactly 3
						// ends the read with int.MaxValue, for example when codes 03, 04 and 05
						// all fail after a good kind read.
						if(Errors==3)
							return int.MaxValue;
						// R0, Rprov, Pcomp0 and the byte flags are assigned directly, so the
						// setters' range checks and events do not apply to device values, and the
						// byte casts keep only the low byte.
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"06;",ref pValI,ref pValD))
							Errors++;
						else
							R0=pValD;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"07;",ref pValI,ref pValD))
							Errors++;
						else
							Rprov=pValD;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"08;",ref pValI,ref pValD))
							Errors++;
						else
							Set_CorrPointMax(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"09;",ref pValI,ref pValD))
							Errors++;
						else
							Set_CorrPointMin(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"0A;",ref pValI,ref pValD))
							Errors++;
						else
							CorrEnable=(byte)pValI;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"0B;",ref pValI,ref pValD))
							Errors++;
						else
							Set_Corr0(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"0C;",ref pValI,ref pValD))
							Errors++;
						else
							Set_CorrDiap(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"0D;",ref pValI,ref pValD))
							Errors++;
						else
							Set_DiapMax(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"0E;",ref pValI,ref pValD))
							Errors++;
						else
							Set_DiapMin(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"0F;",ref pValI,ref pValD))
							Errors++;
						else
							Set_CutLow(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"10;",ref pValI,ref pValD))
							Errors++;
						else
							Set_CutHi(pValD.ToString());
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"12;",ref pValI,ref pValD))
							Errors++;
						else
							Pcomp0=pValD;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"13;",ref pValI,ref pValD))
							Errors++;
						else
							KvKor=(byte)pValI;
						if(!Threads.intCOM_thread.ReadParameters(ReadAdr+"14;",ref pValI,ref pValD))
							Errors++;
						else
							LinKvKor=(byte)pValI;

						// The summary event is raised only for analog channels, after all their
						// codes are tried.
						if(Errors!=0)
							Constants_Enums.SetErrorWrEvent(this,new ErrorEventArgs(ParentPeriferal.Name+"."+Name+"->Ошибки чтения параметров: "+Errors.ToString(),0));
					}
				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. параметров канала "+Name+"."+ex.Message,0));
					Errors=int.MaxValue;
				}
				return Errors;
			}
			/// <summary>
			/// Загрузка меток канала
			/// </summary>
			public void LoadData()
			{
				// Rebuilds Data from the DPenData subfolders, loading each into a new DPenClass
				// tied to the device. Folder names are matched against 0, 1, … Count-1, which is
				// how SaveSettings names them, so entries load in numeric order and names outside
				// that run are not loaded. If the channel folder is missing, Data is left
				// untouched; exceptions are reported, not thrown.
				byte Count=0;
				int u=0;
				string[] ChDirArr;
				int j=0;
			

				string NewPath=ParentPeriferal.ParentDevice.PrjName+"\\Periferals\\"+ParentPeriferal.Index.ToString()+"\\Channals\\"+Index.ToString();
				try
				{
					//Если отсутствует папка отваливаемся
					if(!Directory.Exists(NewPath))
						return;

					Data.Clear();
					if(Directory.Exists(NewPath+"\\DPenData"))
					{
						ChDirArr=Directory.GetDirectories(NewPath+"\\DPenData");
						Count=(byte)ChDirArr.Length;
						//Загружаем в базу датчиков данные из папок
						lock(Data.SyncRoot)
						{
							if(Count>0)
							{
								//Оставляем только имя папки
								for(u=0;u<Count;u++)
								{
									j=ChDirArr[u].LastIndexOf(Path.DirectorySeparatorChar);
									if(ChDirArr[u].Length>(j+1))
										ChDirArr[u]=ChDirArr[u].Substring(j+1);
								}
								
								// Example: folders "1", "0" and "2" load in the order 0, 1, 2.
								for(int r=0;r<Count;r++)
								{	
									for(u=0;u<Count;u++)
									{
										if(r.ToString()==ChDirArr[u])
										{
											Data.Add(new DPenClass());
											((DPenClass)Data[Data.Count-1]).ParentDevice=this.ParentPeriferal.ParentDevice;
											((DPenClass)Data[Data.Count-1]).LoadSettings(NewPath+"\\DPenData\\"+ChDirArr[u]);
											break;
										}
									}
								}
							}
						}
					}
					Data.TrimToSize();
				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка загр. дискр. параметров реле "+Name+"."+ex.Message,0));
				}
			}
			/// <summary>
			/// Сохраняем параметры в прибор
			/// </summary>
			/// <returns></returns>
			public unsafe int SaveCOMSettings()
			{
				// Writes the channel's settings to the device under the same codes LoadCOMSettings
				// reads, plus code 11 for typecomp on analog inputs. Each failed write is reported
				// through SendError and counted, and writing continues. Returns 1 at once if the
				// port cannot be opened or config mode cannot be set. Bytes are sent as one byte
				// through HexToStr and doubles as 4-byte floats, so precision beyond float is
				// lost.
				int Errors=0;
				float cReal;
				byte bByte;
				string StrByte="";
				string ConfPerAdr="00";
				string ConfChanAdr="00";


				if(ParentPeriferal.ParentDevice.oCOM.stop)
				{
					if(ParentPeriferal.ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentPeriferal.ParentDevice.ComId],Constants_Enums.ComSpeed[ParentPeriferal.ParentDevice.OutCOM_BaudRate],1000)==false)
						return 1;
				}

				if(ParentPeriferal.Index<9)
					ConfPerAdr="0"+(ParentPeriferal.Index+1).ToString();
				else
					ConfPerAdr=(ParentPeriferal.Index+1).ToString();
				bByte=(byte)(Index+1);
				ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref ConfChanAdr,1);
	

				try
				{
					//Перетаскиваем плату в конфиг режим
					if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;000000;00;"))
						return 1;
				
					// The channel name goes first, under code 01, for every kind.
					if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"01;"+Name+";"))
					{
						ParentPeriferal.ParentDevice.SendError("Ошибка записи: Имя канала-"+ParentPeriferal.Name+"/"+Name);
						Errors++;
					}
					//Для реле и токовых выходов
					if(Type==2 || Type==3)
					{
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"15;"+Calc+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Формула: "+Calc);
							Errors++;
						}
					}

					if(Type==2)
					{
						bByte=Major;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"16;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Мажоритарная логика");
							Errors++;
						}
					}
					//Для аналоговых входов
					if(Type==0)
					{
						bByte=typedat;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"03;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Тип датчика");
							Errors++;
						}
						bByte=Sxema;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"04;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Схема включения");
							Errors++;
						}
						bByte=Usr;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"05;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Количество усреднений");
							Errors++;
						}
						// Casting the float's address to a byte pointer hands HexToStr the four
						// raw bytes of cReal in memory order.
						cReal=(float)R0;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"06;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Сопротивление в 0");
							Errors++;
						}

						cReal=(float)Rprov;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"07;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Сопротивление провода");
							Errors++;
						}

						cReal=(float)CorrPointMax;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"08;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Корр. макс.");
							Errors++;
						}
						cReal=(float)CorrPointMin;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"09;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Корр. мин.");
							Errors++;
						}
						bByte=CorrEnable;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"0A;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Учёт поправки");
							Errors++;
						}
						cReal=(float)Corr0;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"0B;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Корректировка нуля");
							Errors++;
						}
						cReal=(float)CorrDiap;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"0C;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Корректировка диапазона");
							Errors++;
						}
						cReal=(float)DiapMax;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"0D;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Диап. макс.");
							Errors++;
						}
						cReal=(float)DiapMin;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"0E;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Диап. мин.");
							Errors++;
						}
						cReal=(float)CutLow;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"0F;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Обрыв низ.");
							Errors++;
						}
						cReal=(float)CutHi;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"10;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Обрыв верх.");
							Errors++;
						}
						bByte=typecomp;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"11;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Тип компенсатора");
							Errors++;
						}
						cReal=(float)Pcomp0;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"12;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Сопр. комп. в нуле");
							Errors++;
						}
						bByte=KvKor;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"13;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Кв. корень");
							Errors++;
						}
						bByte=LinKvKor;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"14;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Лин. кв. корня");
							Errors++;
						}
					}
					//Для токовых выходов
					if(Type==3)
					{
						cReal=(float)dPL;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"17;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Ток. вых. низ диап. преобр.");
							Errors++;
						}
						cReal=(float)dPH;
						ParentPeriferal.ParentDevice.oCOM.HexToStr((byte*)&cReal,ref StrByte,4);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"18;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Ток. вых. верх диап. преобр.");
							Errors++;
						}
						bByte=PVIType;
						ParentPeriferal.ParentDevice.oCOM.HexToStr(&bByte,ref StrByte,1);
						if(!Threads.intCOM_thread.WriteParameters(":"+ParentPeriferal.ParentDevice.DevAddress.ToString()+";38;"+ConfPerAdr+ConfChanAdr+"19;"+StrByte+";"))
						{
							ParentPeriferal.ParentDevice.SendError("Ошибка записи "+ParentPeriferal.Name+"/"+Name+". Тип токового выхода");
							Errors++;
						}
					}
				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров канала "+Name+"."+ex.Message,0));
					Errors++;
				}
				return Errors;
			}
			/// <summary>
			/// Сохраняем параметры канала ПМТ
			/// </summary>
			/// <returns></returns>
			public bool SaveSettings()
			{
				// Overwrites Channal.selvetix with every field whatever the kind, so LoadSettings
				// can skip blocks by line count. Profile pairs (profile Index, value text) follow,
				// ended by "null". For relays and outputs, the DPenData folder is deleted and
				// rewritten with one subfolder per Data entry, named 0, 1, 2 and so on, which
				// LoadData relies on. Exceptions are reported and give false; the writer is
				// flushed and closed in finally.
				StreamWriter oSW=null;
				string NewPath=ParentPeriferal.ParentDevice.PrjName+"\\Periferals\\"+ParentPeriferal.Index.ToString()+"\\Channals\\"+Index.ToString();

				bool retb=true;

				try
				{
					//Если папки нет, создаем ее
					if(!Directory.Exists(NewPath))
						Directory.CreateDirectory(NewPath);
					//Создаем файл
					FileStream res=File.Create(NewPath+"\\Channal.selvetix");
					oSW=new StreamWriter(res);
					//Пишем
					oSW.WriteLine(Name);
					oSW.WriteLine(Number.ToString());
					oSW.WriteLine(Type.ToString());
					oSW.WriteLine(Calc.ToString());
					oSW.WriteLine(Major.ToString());
					//Параметры аналогового входа
					oSW.WriteLine(typedat.ToString());
					oSW.WriteLine(Sxema.ToString());
					oSW.WriteLine(Usr.ToString());
					oSW.WriteLine(R0.ToString());
					oSW.WriteLine(Rprov.ToString());
					oSW.WriteLine(CorrPointMax.ToString());
					oSW.WriteLine(CorrPointMin.ToString());
					oSW.WriteLine(CorrEnable.ToString());
					oSW.WriteLine(Corr0.ToString());
					oSW.WriteLine(CorrDiap.ToString());
					oSW.WriteLine(DiapMax.ToString());
					oSW.WriteLine(DiapMin.ToString());
					oSW.WriteLine(CutLow.ToString());
					oSW.WriteLine(CutHi.ToString());
					oSW.WriteLine(typecomp.ToString());
					oSW.WriteLine(Pcomp0.ToString());
					oSW.WriteLine(KvKor.ToString());
					oSW.WriteLine(LinKvKor.ToString());
					//Параметры токового выхода
					oSW.WriteLine(dPL.ToString());
					oSW.WriteLine(dPH.ToString());
					oSW.WriteLine(PVIType.ToString());
					//Изменяем список профилей, так как профили можно удалять
					foreach(ProfileValClass Pr in this.ProfileValues)
					{
						oSW.WriteLine(Pr.ParentProfile.Index.ToString());
						oSW.WriteLine(Pr.StrValue);
					}
					oSW.WriteLine("null");

					if(Type==2 || Type==3)
					{
						NewPath=NewPath+"\\DPenData";
						// Deleting first removes folders left from entries dropped since the last
						// save.
						if(Directory.Exists(NewPath))
							Directory.Delete(NewPath,true);

						Directory.CreateDirectory(NewPath);
						byte k=0;
						lock(this.Data.SyncRoot)
						{
							//Сохраняем метки в состав датчика
							foreach(DPenClass temp in this.Data)
							{
								temp.SaveSettings(NewPath+"\\"+k.ToString());
								k++;
							}
						}
					}

				}
				catch(Exception ex)
				{
					Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров канала "+Name+"."+ex.Message,0));
					retb=false;
				}
				finally  
				{
					if(oSW!=null) 
					{
						//Все закрываем
						oSW.Flush();
						oSW.Close();
					}
				}
				return retb;
			}

			/// <summary>
			/// Копируем параметры в другой канал
			/// </summary>
			/// <param name="Dest"></param>
			public void CopyTo(Channal_class Dest)
			{
				// Copies only the analog-input settings, by direct assignment with no range
				// checks. Name, number, kind, formula, Major, output settings, profiles and Data
				// stay as they are in Dest.
				Dest.typedat=typedat;
				Dest.Sxema=Sxema;
				Dest.Usr=Usr;
				Dest.R0=R0;
				Dest.Rprov=Rprov;
				Dest.CorrPointMax=CorrPointMax;
				Dest.CorrPointMin=CorrPointMin;
				Dest.CorrEnable=CorrEnable;
				Dest.Corr0=Corr0;
				Dest.CorrDiap=CorrDiap;
				Dest.DiapMax=DiapMax;
				Dest.DiapMin=DiapMin;
				Dest.CutLow=CutLow;
				Dest.CutHi=CutHi;
				Dest.typecomp=typecomp;
				Dest.Pcomp0=Pcomp0;
				Dest.KvKor=KvKor;
				Dest.LinKvKor=LinKvKor;
			}
		}
	}
}

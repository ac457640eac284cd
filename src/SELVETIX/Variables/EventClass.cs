/*
 * Holds one device event: its name, colour code, trigger formula, per-profile formula values and
 * the list of DPenClass signals tied to it. Settings move in two ways. LoadCOMSettings and
 * SaveCOMSettings exchange name, colour and formula with the device over the COM thread.
 * LoadSettings, LoadDataSettings and SaveSettings use the project folder PrjName\Events\<Index>,
 * with one numbered subfolder per signal under DPenData. Value drives the boolean Event, which
 * raises Event_new on every change. Most mutators lock on the instance, and Data is locked through
 * its SyncRoot.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace SELVETIX.Variables
{
	/// <summary>
	/// –ö–ª–∞—Å—Å, –æ—Ç–≤–µ—á–∞—é—â–∏–π –∑–∞ —Å–æ–±—ã—Ç–∏–µ
	/// </summary>
	public class EventClass: NamesClass
	{
		#region public fields
		public DeviceVariables ParentDevice;
		public int Index;
		public uint IndexDB;
		public long iW = -1;			//—Ñ–ª–∞–≥ –¥–ª—è —Ç–∞–±–ª–∏—Ü—ã –¥–∞–Ω–Ω—ã—Ö. SaveSettings –ø–æ–ª–∞–≥–∞–µ—Ç, —á—Ç–æ –¥–∞–Ω–Ω—ã–µ –µ—Å—Ç—å
		public long iR = -1;			//—Ñ–ª–∞–≥ –¥–ª—è —Ç–∞–±–ª–∏—Ü—ã –¥–∞–Ω–Ω—ã—Ö. SaveREAD –ø–æ–ª–∞–≥–∞–µ—Ç, —á—Ç–æ –¥–∞–Ω–Ω—ã–µ –µ—Å—Ç—å

		/// <summary>
		/// Both start at DateTime.MinValue.
		/// </summary>
		public DateTime onEvent=new DateTime(1,1,1);	//—Å–ø–∏—Å–æ–∫ –≤—Ä–µ–º–µ–Ω—Ä–∞–∑–Ω—ã—Ö –∑–Ω–∞—á–µ–Ω–∏–π —Å–æ–±—ã—Ç–∏—è
		public DateTime offEvent=new DateTime(1,1,1);
		public System.Drawing.Color Ccolor = Color.Cyan;	//—Ü–≤–µ—Ç –Ω–∞ –≥—Ä–∞—Ñ–∏–∫–µ
		
		[System.NonSerialized]
		private bool pEvent;					//—Ç–µ–∫—É—â–µ–µ —Å–æ–±—ã—Ç–∏–µ
		[System.NonSerialized]
		public bool Event_new;				//–Ω–æ–≤–æ–µ —Å–æ–±—ã—Ç–∏–µ –ø–µ—Ä–µ–∑—á–∏—Ç–∞–ª–∏ –µ–≥–æ –≤ –ø–µ—Ä–µ–º–µ–Ω–Ω—É—é fgfg
		public byte color=8;					//—Ü–≤–µ—Ç (–∫–æ–¥)
		public ArrayList arDB = new ArrayList();	//—Å–æ–±—ã—Ç–∏–µ (–ø–∞—Ä–∞–º–µ—Ç—Ä—ã) –∏–∑ –ë–î
		public string Calc = "0";					//–ö–æ—Ä–æ—Ç–∫–∞—è —Ñ–æ—Ä–º—É–ª–∞
		public FuncCalc Func = new FuncCalc();		//–æ–±—â–∏–π –¥–ª–∏–Ω–Ω–∞—è+–¥–ª–∏–Ω–Ω–∞—è
		public ProfileValClass SelectedProfileVal;	//–≤—ã–±—Ä–∞–Ω–Ω—ã–π –ø—Ä–æ—Ñ–∏–ª—å
		public ArrayList ProfileValues = new ArrayList();//–∑–Ω–∞—á–µ–Ω–∏–µ —Ñ–æ—Ä–º—É–ª—ã –≤ —Ä–∞–∑–Ω—ã—Ö –ø—Ä–æ—Ñ–∏–ª—è—Ö
		public int MaxDataCount=60;
		/// <summary>
		/// Holds DPenClass items. Their list position is the folder number used by SaveSettings and
		/// LoadDataSettings.
		/// </summary>
		public ArrayList Data = new ArrayList();	//–Ω–∞–±–æ—Ä –ø–∞—Ä (–ø–µ—Ä–æ, —Å–æ–±—ã—Ç–∏–µ/–ø–∞–º—è—Ç—å)
		#endregion
		#region private fields
		#endregion
		#region Properties
		/// <summary>
		/// Event_new is set only when the state actually flips. Repeated writes of the same value
		/// leave it unchanged, and nothing in this class clears it.
		/// </summary>
		public bool Event
		{
			set
			{
				lock (this)
				{
					if (pEvent!=value)
					{
						pEvent = value;
						Event_new=true;
					}
				}
			}
			get {return pEvent;}
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Out-of-range codes are clamped to the last palette entry. For example, with a 10-entry
		/// ColorList a code of 12 becomes 9. Ccolor is then looked up so both fields stay
		/// consistent.
		/// </summary>
		public void Set_color(byte val)
		{
			if (val > Constants_Enums.ColorList.Length-1)
			{
				val = (byte)(Constants_Enums.ColorList.Length-1);
			}
			color = val;
			Ccolor = Constants_Enums.ColorList[color];
		}
		public byte Get_color()
		{
			return color;
		}

		public System.Drawing.Color Get_Color()
		{
			return Ccolor;
		}

		public string Get_Calc()
		{
			return Calc;
		}
		/// <summary>
		/// An empty string is ignored and the previous formula is kept. Otherwise the formula is
		/// evaluated at once, and a blocking message box appears if evaluation fails. This also
		/// happens while settings are being loaded.
		/// </summary>
		public void Set_Calc(string val)
		{
			if (val.Length>0)
			//–ï—Å–ª–∏ –∑–Ω–∞—á–µ–Ω–∏–µ –Ω–µ –ø—É—Å—Ç–∞—è —Å—Ç—Ä–æ–∫–∞, –æ–ø–∏—Ä–µ–¥–µ–ª—è–µ–º –∫–æ–Ω—Å—Ç–∞–Ω—Ç—ã –∏ –¥–∞–Ω–Ω—ã–µ –∏ –≤—ã—á–∏—Å–ª—è–µ–º —Ñ–æ—Ä–º—É–ª—É
			{
				lock (this)
				{
					Calc = val;
					Func.Function = val;
					bool err;
					Func.GetFuncResult(out err);
					if (err) MessageBox.Show(Constants_Enums.ErrFuncText + Func.LastError, Constants_Enums.WarningCaption);
				}
			}
		}
		/// <summary>
		/// Only a changed value touches Event: a positive value sets it, and zero or a negative
		/// value clears it.
		/// </summary>
		public double Value
		{
			set
			{
				if (pValue!=value)
				{
					pValue = value;
					if (pValue>0)
					{
						Event=true;
					}
					else
					{
						Event=false;
					}
				}
			}
			get {return pValue;}
		}

		/// <summary>
		/// Negative indices are silently ignored. The pair is resolved into a concrete signal by
		/// the DPenClass constructor at the moment it is added.
		/// </summary>
		public void AddData(int i, int j)
		{
			lock (this)
			{
				if ((j<0)||(i<0)) return;
				Data.Add(new DPenClass(i,j,ParentDevice));
				Data.TrimToSize();
				return;
			}
		}
		/// <summary>
		/// The item is flagged Deleted before it leaves the list, so anything still holding it sees
		/// the removal through deleted() or the flag.
		/// </summary>
		public void RemoveDataAt(int index)
		{
			lock (this)
			{
				if (index >= Data.Count) return;
				((NamesClass)Data[index]).Deleted = true;
				Data.RemoveAt(index);
			}
		}

		/// <summary>
		/// Opens the port if it is stopped and returns 1 if opening or the initial command fails.
		/// Index+1 is converted by HexToStr into bufstr, which addresses this event in the
		/// following reads. Field 0001 gives the name, 0002 the colour and 0003 the formula. Only a
		/// failed colour read is counted. Any exception returns Int32.MaxValue.
		/// </summary>
		public int LoadCOMSettings()
		{
			int err=0;
			int tmp=0;
			double dbl=0;
			byte rec;
			string bufstr = "00";
			try
			{
				if (ParentDevice.oCOM.stop)
				{
					if (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId],Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate],1000))
					{
						return 1;
					}
				}			
				rec=(byte)(Index+1);
				ParentDevice.oCOM.HexToStr(ref rec, ref bufstr, 1);
				if (!(Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;000000;02;")))
				{
					return 1;
				}
				Set_Name(Threads.intCOM_thread.ReadStrParameters(":"+ParentDevice.DevAddress+";37;"+bufstr+"0001;"));
				if (!Threads.intCOM_thread.ReadParameters(":"+ParentDevice.DevAddress+";37;"+bufstr+"0002;",ref tmp,ref dbl))
				{
					err++;
				}
				else
				{
					Set_color((byte)(tmp));
				}
				Set_Calc(Threads.intCOM_thread.ReadStrParameters(":"+ParentDevice.DevAddress+";37;"+bufstr+"0003;"));
				
				if (err>0) 
					Constants_Enums.SetErrorWrEvent(this, new ErrorEventArgs("Ошибка загр. параметров события "+ Name + ":" + err.ToString(), 0));
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров события "+ Name + "." + E.Message, 0));
				err = Int32.MaxValue;
			}
			return err;
		}

		/// <summary>
		/// The file holds the name, the colour code, the formula, then pairs of lines (profile
		/// index, value) ending at "null", at end of file, or after MaxProfileCount pairs.
		/// </summary>
		public bool LoadSettings()
		{
			string Str="";
			StreamReader aFile = null;
			byte err = 0;
			byte rec= 0;
			bool ret = true;
			string Dir = ParentDevice.PrjName + "\\Events\\" + Index.ToString();

			try 
			{
				if (!Directory.Exists(Dir))
				{
					return false;
				}
				if (!File.Exists(Dir + "\\Event.selvetix"))
				{
					Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл события не найден. Загрузка настроек невозможна.", 0));
					return false;
				}
				aFile = new StreamReader(Dir + "\\Event.selvetix");
				
				Set_Name(aFile.ReadLine());
				Str = aFile.ReadLine();
				rec = StrToByte(Str, out err);
				if (err==0)
				{
					Set_color(rec);
				}
				Set_Calc(aFile.ReadLine());
				ProfileValues.Clear();
				ProfileClass profile=null;
				//—á–∏—Ç–∞–µ–º –ø–æ–∑–∏—Ü–∏–∏ –¥–ª—è –∞–∫—Ç–∏–≤–Ω–æ–≥–æ —Å–æ–±—ã—Ç–∏—è
				int i;
				for (i=0;i<ParentDevice.MaxProfileCount;i++)
				{
					profile = null;
					Str = aFile.ReadLine();
					// A null Str means end of file, so an older or truncated file still loads the
					// profiles read so far.
					if ((Str=="null")||(Str==null)) break;
					rec = StrToByte(Str, out err);
					if (err==0)
					{
						foreach (ProfileClass prO in ParentDevice.Profile)
						{
							if (prO.Index==rec)
							{
								profile = prO;
								break;
							}
						}
					}
					// The value line is always consumed, even when the profile index matches no
					// profile, so the following pairs stay aligned.
					Str = aFile.ReadLine();
					if (profile != null) ProfileValues.Add(new ProfileValClass(profile, this, Str));
				}
				ProfileValues.TrimToSize();
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров события "+ Name + "." + E.Message, 0));
				ret=false;
			}
			finally
			{
				if (aFile!=null) 
				{
					aFile.Close();
				}
			}
			return ret;
		}

		/// <summary>
		/// Rebuilds Data from the numbered subfolders of DPenData and clears the formula parameters
		/// first. Folders are loaded in the order "0", "1", … up to the folder count. For example,
		/// with folders 0, 1 and 3 the count is 3, so folder 3 is never looked for. Each signal
		/// gets ParentDevice before LoadSettings, because loading resolves indices through it. The
		/// result of each signal's load is not checked.
		/// </summary>
		public bool LoadDataSettings()
		{
			byte count=0;
			byte i=0;
			int j=0;
			string[] dirs;
			string Dir = ParentDevice.PrjName + "\\Events\\" + Index.ToString();
			bool ret = true;
			try 
			{
				if (!Directory.Exists(Dir+"\\DPenData"))
				{
					return false;
				}
				Data.Clear();
				Func.ClrParam();
				if (Directory.Exists(Dir+"\\DPenData"))
				{
					dirs = Directory.GetDirectories(Dir + "\\DPenData");
					count = (byte)(dirs.Length);
					lock (Data.SyncRoot)
					{
						if (count > 0)
						{
							for (i=0; i<count; i++)
							{
								// Keeps only the last path segment so it can be compared with the
								// loop counter's text.
								j=dirs[i].LastIndexOf(Path.DirectorySeparatorChar);
								if (dirs[i].Length>j+1)
								{
									dirs[i] = dirs[i].Substring(j+1);
								}
							}
							for(i=0; i<count; i++)
							{
								for (j=0;j<count;j++)
								{
									if (i.ToString()==dirs[j])
									{
										//—á–∏—Ç–∞–µ–º –≤ –æ–±—ä–µ–∫—Ç –¥–∞–Ω–Ω—ã—Ö dirs[j]
										Data.Add(new DPenClass());
										((DPenClass)Data[Data.Count-1]).ParentDevice = ParentDevice;
										((DPenClass)Data[Data.Count-1]).LoadSettings(Dir+"\\DPenData\\"+dirs[j]);
										break;
									}
								}
							}
						}
					}
				}
				Data.TrimToSize();
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров данных пера "+ Name + "." + E.Message, 0));
				ret=false;
			}
			return ret;
		}

		/// <summary>
		/// Writes the name, the colour as hex, and the formula to fields 0001–0003 of this event,
		/// addressed by Index+1. Returns the number of failed writes, each one also reported
		/// through SendError. Returns 1 if the port cannot be opened or the initial command fails;
		/// the port is opened outside the try block.
		/// </summary>
		public int SaveCOMSettings()
		{
			int err=0;
			byte rec;
			string str="";
			string bufstr = "00";
			if (ParentDevice.oCOM.stop)
			{
				if (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId],Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate],1000))
				{
					return 1;
				}
			}
			rec=(byte)(Index+1);
			ParentDevice.oCOM.HexToStr(ref rec, ref bufstr, 1);
			try
			{
				if (!(Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;000000;02;")))
				{
					return 1;
				}
				if (!(Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;"+bufstr+"0001;"+Name+";")))
				{
					ParentDevice.SendError("Ошибка записи события " + Name + ": имя ");
					err++;
				}
				rec=this.color;
				ParentDevice.oCOM.HexToStr(ref rec, ref str, 1);
				if (!(Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;"+bufstr+"0002;"+str+";"))) 
				{
					ParentDevice.SendError("Ошибка записи события " + Name + ": цвет " + str);
					err++;
				}
				if (!(Threads.intCOM_thread.WriteParameters(":"+ParentDevice.DevAddress+";38;"+bufstr+"0003;"+Calc+";")))
				{
					ParentDevice.SendError("Ошибка записи события " + Name + ": имя " + Calc);
					err++;
				}
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров события "+ Name + "." + E.Message, 0));
				err++;
			}
			return err;
		}
		
		/// <summary>
		/// The final "null" line ends the profile loop in LoadSettings. DPenData is deleted and
		/// recreated, so signals removed from Data do not leave stale folders behind. The signals
		/// are written to subfolders 0, 1, 2 … in list order, which LoadDataSettings reproduces.
		/// </summary>
		public bool SaveSettings()
		{
			StreamWriter aFile=null;
			byte i=0;
			string Dir = ParentDevice.PrjName + "\\Events\\" + Index.ToString();
			bool ret= true;
			
			try
			{
				if (!Directory.Exists(Dir))
				{
					Directory.CreateDirectory(Dir);
				}
				FileStream fs = File.Create(Dir + "\\Event.selvetix");
				aFile = new StreamWriter(fs);
				aFile.WriteLine(Name);
				aFile.WriteLine(this.color.ToString());
				aFile.WriteLine(Calc);
				foreach (ProfileValClass val in ProfileValues)
				{
					aFile.WriteLine(val.ParentProfile.Index.ToString());
					aFile.WriteLine(val.StrValue);
				}
				aFile.WriteLine("null");
				Dir = ParentDevice.PrjName + "\\Events\\" + Index.ToString() + "\\DPenData";
				if (Directory.Exists(Dir))
				{
					Directory.Delete(Dir,true);
				}
				Directory.CreateDirectory(Dir);

				lock (Data.SyncRoot)
				{
					foreach (DPenClass af in Data)
					{
						af.SaveSettings(Dir+"\\"+i.ToString());
						i++;
					}
				}
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров события "+ Name + "." + E.Message, 0));
				ret=false;
			}
			finally
			{
				if (aFile!=null) 
				{
					aFile.Flush();
					aFile.Close();
				}
			}
			return ret;
		}

		/// <summary>
		/// Removes the event's whole folder, including all signal subfolders. A missing folder is
		/// not an error.
		/// </summary>
		public void DeleteSettings()
		{
			string Dir = ParentDevice.PrjName + "\\Events\\" + Index.ToString();
			try 
			{
				if (Directory.Exists(Dir))
				{
					Directory.Delete(Dir,true);
				}
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров события "+ Name + "." + E.Message, 0));
			}
		}
		#endregion
		#region private methods
		#endregion
		
		#region Constructors
		public EventClass(DeviceVariables ParentDevice, string name)
		{
			Name = name;
			this.ParentDevice = ParentDevice;
			Data.TrimToSize();
		}
		#endregion

	}
}

/*
 * Binds one discrete signal to a device object and saves or reloads that binding as a small text
 * file. The signal is one of four kinds: a pen's value, a pen's error flag, one of a pen's Ust or
 * Trend entries, an event, or a peripheral channel. The (i, j) constructor resolves an index pair
 * against the ParentDevice lists; LoadSettings resolves saved Index values against the same lists.
 * Name, GetNamesObject and deleted all derive their answers from whichever links are non-null, so
 * ParentDevice must be set before loading.
 */
using System;
using System.IO;

namespace SELVETIX.Variables
{
	/// <summary>
	/// –ö–ª–∞—Å—Å, –æ—Ç–≤–µ—á–∞—é—â–∏–π –∑–∞ –¥–∏—Å–∫—Ä–µ—Ç–Ω—ã–π —Å–∏–≥–Ω–∞–ª (–ø–µ—Ä–æ –∏–ª–∏ —Å–æ–±—ã—Ç–∏–µ)
	/// </summary>
	public class DPenClass: NamesClass
	{
		#region public fields
		public DeviceVariables ParentDevice;
		public PenClass Pen;
		public PenClass.UstClass    Ust;
		public PenClass.TrendClass Trend;
		public bool Error;
		public EventClass Event;
		public PeriferalsClass Periferal;
		public PeriferalsClass.Channal_class Channal;
		
		public int Xhi;
		public int Xlo;
		public int DataIndex;
		public bool LastPoint = false;
		#endregion
		#region private fields
		#endregion
		#region Properties
		/// <summary>
		/// The getter rebuilds the label from the current links on every call and never reads the
		/// stored name. Ust and Trend are checked before the bare pen, so a pen with a Ust shows
		/// "Pen | Ust" even when Error is set.
		/// </summary>
		public override string Name 
		{
			get
			{
				if ((Ust!=null)&&(Pen!=null)) return Pen.Name + " | " + Ust.Name;			
				if ((Trend!=null)&&(Pen!=null)) return Pen.Name + " | " + Trend.Name;			
				if (Pen!=null)
				{
					if (Error) return Pen.Name + " | " + "Ошибка";
					return Pen.Name + " | " + "Значение";
				}
				if (Event!=null) return Event.Name;
				if ((Channal!=null)&&(Periferal!=null)) return Periferal.Name + " | " + Channal.Name;
				return "";
			}
			set
			{
				base.Name = value;
			}
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Returns the object that actually carries the name, in the order Ust, Trend, Pen (or the
		/// pen's ErrorObject when Error is set), Event, Channal. Returns null when nothing is
		/// linked.
		/// </summary>
		public NamesClass GetNamesObject()
		{
			if (Ust!=null) return Ust;
			if (Trend!=null) return Trend;
			if (Pen!=null) 
			{
				if (Error) return Pen.ErrorObject;
				else return Pen;
			}
			if (Event!=null) return Event;
			if (Channal!=null) return Channal;
			return null;
		}

		/// <summary>
		/// True as soon as any linked object, including the peripheral, is flagged Deleted. Holders
		/// use this to drop signals whose target has gone.
		/// </summary>
		public bool deleted()
		{
			if ((Pen!=null)&&Pen.Deleted) return true;
			if ((Ust!=null)&&Ust.Deleted) return true;
			if ((Trend!=null)&&Trend.Deleted) return true;
			if ((Event!=null)&&Event.Deleted) return true;
			if ((Periferal!=null)&&Periferal.Deleted) return true;
			if ((Channal!=null)&&Channal.Deleted) return true;
			return false;
		}

		/// <summary>
		/// Writes eight lines in the order name, Pen, Ust, Trend, error flag ("1"/"0"), Event,
		/// Periferal, Channal. Each link is written as its Index, or as "null" when absent.
		/// LoadSettings reads them back in exactly this order. File.Create replaces any existing
		/// file.
		/// </summary>
		public void SaveSettings(string Dir)
		{
			StreamWriter aFile=null;
			try
			{
				if (!Directory.Exists(Dir))
				{
					Directory.CreateDirectory(Dir);
				}
				FileStream fs = File.Create(Dir + "\\DPen.selvetix");
				aFile = new StreamWriter(fs);
				aFile.WriteLine(Name);
				if (Pen!=null) aFile.WriteLine(Pen.Index.ToString());
				else aFile.WriteLine("null");
				if (Ust!=null) aFile.WriteLine(Ust.Index.ToString());
				else aFile.WriteLine("null");
				if (Trend!=null) aFile.WriteLine(Trend.Index.ToString());
				else aFile.WriteLine("null");
				if (Error) aFile.WriteLine("1");
				else aFile.WriteLine("0");
				
				if (Event!=null) aFile.WriteLine(Event.Index.ToString());			
				else aFile.WriteLine("null");			

				if (Periferal!=null) aFile.WriteLine(Periferal.Index.ToString());			
				else aFile.WriteLine("null");			
				if (Channal!=null) aFile.WriteLine(Channal.Index.ToString());			
				else aFile.WriteLine("null");			
			}
			catch(Exception E)
			{
				// Failures are reported through the error event and not rethrown, so the caller
				// cannot tell whether the save succeeded.
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров дискр. сигн. " + Name + "." + E.Message, 0));
			}
			finally
			{
				if (aFile!=null) 
				{
					aFile.Flush();
					aFile.Close();
				}
			}
		}

		/// <summary>
		/// Returns false without raising an error if the folder or file is missing. An index that
		/// matches no object, or that does not parse, leaves that link null and the load still
		/// returns true.
		/// </summary>
		public bool LoadSettings(string Dir)
		{
			string Str="";
			StreamReader aFile = null;
			byte err = 0;
			int rec= 0;
			bool ret = true;
			try 
			{
				if (!Directory.Exists(Dir))
				{
					return false;
				}
				if (!File.Exists(Dir + "\\DPen.selvetix"))
				{
					return false;
				}
				aFile = new StreamReader(Dir + "\\DPen.selvetix");
				
				// The stored name is restored, but the Name getter ignores it whenever a link
				// resolves.
				Set_Name(aFile.ReadLine());
				Str = aFile.ReadLine();
				if (Str!="null")
				{
					rec = StrToInt(Str, out err);
					if (err==0)
					{	
						lock (ParentDevice.Pen.SyncRoot)
						{
							foreach (PenClass o in ParentDevice.Pen)
							{
								if (o.Index==rec)
								{
									Pen = o;
									break;
								}
							}
						}
					}
				}
				Str = aFile.ReadLine();
				if (Str!="null")
				{
					rec = StrToInt(Str, out err);
					// Ust and Trend are looked up inside the pen just resolved, so they stay null
					// whenever the pen line was "null" or unknown.
					if ((err==0)&&(Pen!=null))
					{
						lock (Pen.Ust.SyncRoot)
						{
							foreach (PenClass.UstClass o in Pen.Ust)
							{
								if (o.Index==rec)
								{
									Ust = o;
									break;
								}
							}
						}
					}
				}
				Str = aFile.ReadLine();
				if (Str!="null")
				{
					rec = StrToInt(Str, out err);
					if ((err==0)&&(Pen!=null))
					{
						lock (Pen.Trend.SyncRoot)
						{
							foreach (PenClass.TrendClass o in Pen.Trend)
							{
								if (o.Index==rec)
								{
									Trend = o;
									break;
								}
							}
						}
					}
				}
				Str = aFile.ReadLine();
				// Any line other than "1", including a missing line, clears Error.
				if (Str=="1") Error=true;
				else Error=false;
				
				Str = aFile.ReadLine();
				if (Str!="null")
				{
					rec = StrToInt(Str, out err);
					if (err==0)
					{
						lock (ParentDevice.Event.SyncRoot)
						{
							foreach (EventClass o in ParentDevice.Event)
							{
								if (o.Index==rec)
								{
									Event = o;
									break;
								}
							}
						}
					}
				}

				Str = aFile.ReadLine();
				if (Str!="null")
				{
					rec = StrToInt(Str, out err);
					if (err==0)
					{
						lock (ParentDevice.Periferals.SyncRoot)
						{
							foreach (PeriferalsClass o in ParentDevice.Periferals)
							{
								if (o.Index==rec)
								{
									Periferal = o;
									break;
								}
							}
						}
					}
				}
				Str = aFile.ReadLine();
				if (Str!="null")
				{
					rec = StrToInt(Str, out err);
					// The channel is searched only within the resolved peripheral, matching the
					// parent/child order in which they were saved.
					if ((err==0)&&(Periferal!=null))
					{
						lock (Periferal.Channal.SyncRoot)
						{
							foreach (PeriferalsClass.Channal_class ch in Periferal.Channal)
							{
								if (ch.Index==rec)
								{
									Channal = ch;
									break;
								}
							}
						}
					}
				}
			}
			catch(Exception E)
			{
				Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров дискр. сигн. " + Name + "." + E.Message, 0));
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
		#endregion
		#region private methods
		#endregion
		public System.Collections.ArrayList TmpArray = new System.Collections.ArrayList();

		#region Constructors
		public DPenClass()
		{
			
		}

		/// <summary>
		/// i walks through the pens, then the events, then peripheral channels of Type 1. j picks
		/// the sub-signal. Example: with 3 pens having 2 Ust and 1 Trend entries each, (1,0) is pen
		/// 1's value and (1,1) is its error. (1,4) gives j-2=2, which is not below 2, so it becomes
		/// Trend[0].
		/// </summary>
		public DPenClass(int i, int j, DeviceVariables ParentDevice)
		{
			//–ø–æ—Å—Ç—Ä–æ–∏–º –∏–º—è –¥–ª—è –ø–∞—Ä—ã (i,j)
			//—Å–Ω–∞—á–∞–ª–∞ –ª–∏—Å—Ç —Ä–µ–ª–µ, —Ç.–µ. —Ç–∞–±–ª–∏—Ü—ã –ø–∞—Ä–∞–º–µ—Ç—Ä–æ–≤ —Ä–µ–ª–µ
			this.ParentDevice = ParentDevice;
			if (i<ParentDevice.Pen.Count)
			{	//–ª–∏—Å—Ç —Ä–µ–ª–µ
				Pen = (PenClass)ParentDevice.Pen[i]; 
			}
			else
			{	//–ø—Ä–æ–ø—É—Å—Ç–∏–º –≤—Å–µ —Ä–µ–ª–µ
				// Example: with 3 pens and 2 events, i=4 becomes 1 and selects Event[1]. i=5
				// becomes 2, then 0 after the events are removed, and falls through to the
				// peripherals.
				i-=ParentDevice.Pen.Count;

				if (i<ParentDevice.Event.Count)
				{	//–ª–∏—Å—Ç —Å–æ–±—ã—Ç–∏–π
					Event = (EventClass)ParentDevice.Event[i]; 
				}
				else
				{
					i-=ParentDevice.Event.Count;
					if (i<0)
					{
						//–æ—à–∏–±–∫–∞!
						return;
					}
					// While i>0, each peripheral that holds a Type-1 channel uses up one step of i
					// and the scan skips to the next peripheral. Once i is 0, j counts Type-1
					// channels across the remaining peripherals. If the scan runs out, Periferal
					// and Channal keep the last ones visited and no name is stored.
					for (byte k=0;k<ParentDevice.Periferals.Count;k++)
					{
						Periferal = (PeriferalsClass)ParentDevice.Periferals[k];
						for (byte l=0; l<Periferal.Channal.Count;l++)
						{
							Channal = (PeriferalsClass.Channal_class)Periferal.Channal[l];
							if (Channal.Type==1)
							{
								if (i==0)
								{
									if (j==0)
									{
										Name = Periferal.Name + " | " + Channal.Name;
										return;
									}
									else j--;
								}
								else 
								{
									i--;
									break;

								}
							}
						}
					}
				}
			}
			if (Pen!=null)
			{	//—Å–º–æ—Ç—Ä–∏–º –∫–∞–∫–æ–µ J
				switch (j)
				{
					case 0:
						Name = Pen.Name + " | " + "Значение";
						return;
					case 1:
						Error = true;
						Name = Pen.Name + " | " + "Ошибка";
						return;
					default:
						// Indices from 2 upward cover the Ust list first and the Trend list after
						// it. A j beyond both leaves only the pen linked.
						if (j-2<Pen.Ust.Count)
						{
							Ust = (PenClass.UstClass)Pen.Ust[j-2];
							Name = Pen.Name + " | " + Ust.Name;
							return;
						}
						else if (j-2-Pen.Ust.Count<Pen.Trend.Count)
						{
							Trend = (PenClass.TrendClass)Pen.Trend[j-2-Pen.Ust.Count];
							Name = Pen.Name + " | " + Trend.Name;
							return;
						}
						break;
				}
			}
			if (Event!=null)
			{
				Name = Event.Name;
				return;
			}
		}
		#endregion
	}
}

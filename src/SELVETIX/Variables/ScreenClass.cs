/*
 * Keeps the display settings of one device screen and moves them between memory, a folder under
 * the project directory and the device's serial link. A screen holds a pen list drawn from its
 * parent device, a list of DPenClass objects, and three nested sections for the chart, bar chart
 * and table. Each section keeps a back reference to the screen and builds its paths and requests
 * from the screen's Index and ParentDevice. LoadSettings and SaveSettings read and write text
 * files with one value per line in a fixed order, while LoadCOMSettings and SaveCOMSettings send
 * one request per value and return a failure count. Screen-level methods handle their own fields
 * first, then call the matching section methods.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;
using System.IO;
using Microsoft.Win32;
using System.Runtime.Serialization.Formatters.Binary;

namespace SELVETIX.Variables
{
    public class ScreenClass: NamesClass
    {
        /// <summary>
        /// Default limits that the constructor replaces with its MaxScreenPenCount and
        /// MaxScreenDPenCount arguments; AddPen and AddDPen do not consult them.
        /// </summary>
        public int MaxPenCount = 12;
        public int MaxDPenCount = 20;
        /// <summary>
        /// Device that owns this screen. Its project folder name, serial port, address and master
        /// pen list are all read through this field, and the nested sections reach it through their
        /// ParentScreen.
        /// </summary>
        public DeviceVariables ParentDevice;
        /// <summary>
        /// Zero-based screen position. It names the folder Screens\&lt;Index&gt; under the project,
        /// and Index + 1 is the screen number sent to the device, so screen 0 is addressed as 1.
        /// The constructor leaves it at 0, so the caller must set it before any load, save or
        /// delete, or every screen uses the same folder.
        /// </summary>
        public int Index;
        /// <summary>
        /// Holds entries taken from ParentDevice.Pen rather than pens created here. They are saved
        /// to disk by their Index property and found again by that Index on load.
        /// </summary>
        public ArrayList Pen = new ArrayList();
        /// <summary>
        /// DPenClass objects belonging to this screen; their list order decides which numbered
        /// subfolder each one is saved to.
        /// </summary>
        public ArrayList DPen = new ArrayList();
        /// <summary>
        /// Align and Type are indexes into Constants_Enums.ScreenAlign and ScreenType. The Getstr
        /// methods index those arrays directly, so these fields stay in range only while they are
        /// written through Set_Align and Set_Type, which clamp them.
        /// </summary>
        public byte Align;
        public byte Type;
        /// <summary>
        /// Set_RowCount accepts only 1 to 20 and Set_ColCount only 1 to 12, and each default sits
        /// at the top of its range.
        /// </summary>
        public byte RowCount = 20;
        public byte ColCount = 12;
        /// <summary>
        /// The constructor creates all three sections with this screen as parent, and they are not
        /// replaced afterwards. The Getstr_Graphic, Getstr_Gistogram and Getstr_Table methods and
        /// every load and save call assume the sections exist.
        /// </summary>
        public GraphicClass Graphic;
        public GistogramClass Gistogram;
        public TableClass Table;
        /// <summary>
        /// Clamps an out-of-range value to the last entry instead of rejecting it: with a
        /// four-entry ScreenAlign table, 9 is stored as 3. The store happens under lock(this), the
        /// same lock the list methods below take.
        /// </summary>
        public void Set_Align(byte val)
        {
            if (val >= Constants_Enums.ScreenAlign.Length)
                val = (byte)(Constants_Enums.ScreenAlign.Length - 1);
            lock (this)
            {
                Align = val;
            }
        }
        public byte Get_Align()
        {
            return Align;
        }
        /// <summary>
        /// Returns the display text for Align by a direct array lookup, which is valid only while
        /// Align is below ScreenAlign.Length.
        /// </summary>
        public string Getstr_Align()
        {
            return Constants_Enums.ScreenAlign[Align];
        }
        /// <summary>
        /// Follows the same clamping rule as Set_Align, checked against Constants_Enums.ScreenType.
        /// </summary>
        public void Set_Type(byte val)
        {
            if (val >= Constants_Enums.ScreenType.Length)
                val = (byte)(Constants_Enums.ScreenType.Length - 1);
            lock (this)
            {
                Type = val;
            }
        }
        public byte Get_Type()
        {
            return Type;
        }
        public string Getstr_Type()
        {
            return Constants_Enums.ScreenType[Type];
        }
        /// <summary>
        /// Uses the section's Visible byte as an index into Constants_Enums.OnOff. The section
        /// setters clamp Visible to that array, so any value set through them is in range.
        /// </summary>
        public string Getstr_Graphic()
        {
          return  Constants_Enums.OnOff[Graphic.Visible];
        }
        public string Getstr_Gistogram()
        {
          return  Constants_Enums.OnOff[Gistogram.Visible];
        }
        public string Getstr_Table()
        {
          return  Constants_Enums.OnOff[Table.Visible];
        }
        /// <summary>
        /// Parses the text with StrToInt and stores the number only when err is 0 and the value is
        /// 1 to 20. Anything else leaves RowCount unchanged instead of clamping it: "20" is stored,
        /// while "25" and "0" are ignored.
        /// </summary>
        public void Set_RowCount(string val)
        {
            byte err = 0;
            int mes = 0;
            mes = StrToInt(val,out err);
            if ((mes >= 1) && (mes < 21) && (err==0))
                RowCount = (byte)mes;
        }
        public string Getstr_RowCount()
        { return RowCount.ToString(); }
        /// <summary>
        /// Follows the same rule as Set_RowCount with the range 1 to 12: "12" is stored, while "13"
        /// leaves ColCount as it was.
        /// </summary>
        public void Set_ColCount(string val)
        {
            byte err = 0;
            int mes = 0;
            mes = StrToInt(val, out err);
            if ((mes >= 1) && (mes < 13) && (err == 0))
                ColCount = (byte)mes;
        }
        public string Getstr_ColCount()
        { return ColCount.ToString(); }
        /// <summary>
        /// Rejects a negative i or j; otherwise appends a new DPenClass built from both numbers and
        /// the parent device. Calling TrimToSize after each add keeps the list capacity equal to
        /// its count.
        /// </summary>
        public void AddDPen(int i, int j)
        {
            lock (this)
            {
                if ((j < 0) || (i < 0)) return;
                DPen.Add(new DPenClass(i, j, ParentDevice));
                DPen.TrimToSize();
            }
        }
        /// <summary>
        /// Appends the device pen at position i of ParentDevice.Pen. An i outside that list is
        /// ignored without an error.
        /// </summary>
        public void AddPen(int i, int j)
        {
            lock (this)
            {
                if ((i < 0) || (i >= ParentDevice.Pen.Count)) return;
                Pen.Add(ParentDevice.Pen[i]);
            }
        }
        /// <summary>
        /// Flags the DPenClass as Deleted before it leaves the list, so any other holder of that
        /// object can see that it was removed. An index at or past the end is ignored.
        /// </summary>
        public void RemoveDPenAt(int index)
        {
            lock (this)
            {
                if (index >= DPen.Count) return;
                ((DPenClass)DPen[index]).Deleted = true;
                DPen.RemoveAt(index);
            }
        }
        /// <summary>
        /// Takes lock(this) and then Pen.SyncRoot. Code that needs both locks should take them in
        /// this order, so that two threads cannot each hold one lock and wait for the other. An
        /// index at or past the end is ignored.
        /// </summary>
        public void RemovePenAt(int index)
        {
            lock (this)
            {
                if (index >= Pen.Count) return;
                lock (Pen.SyncRoot)
                {
                    Pen.RemoveAt(index);
                }
            }
        }
        /// <summary>
        /// Reads the screen's name, align and type from the device, then has the three sections
        /// read theirs, and returns the number of failed reads. A return of 1 can mean either that
        /// the port or the first request failed or that exactly one read failed. A normal count is
        /// at most 26 (2 here, 15 chart, 5 bar chart, 4 table), so 11111 can only mean an
        /// exception.
        /// </summary>
        public int LoadCOMSettings()
        {
            int errcount = 0;
            int mes = 0;
            double val = 0;
            byte screenNum = 0;
            string index = "00";
            try
            {
                // Opens the port only when oCOM.stop is set, using ComId and OutCOM_BaudRate as
                // indexes into the port and speed tables and 1000 as the last argument. Otherwise
                // the current connection is used as it is.
                if ((ParentDevice.oCOM.stop) &&
                    (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate], 1000)))
                    return 1;
                // Device screen numbers start at 1, so Index 0 is sent as screen 1 and Index 4 as
                // screen 5. The number must fit in a byte, so this scheme reaches only up to Index
                // 254.
                screenNum = (byte)(Index + 1);
                unsafe
                {
                    // HexToStr turns the single byte at screenNum into the text that goes in the screen
                    // field of every request below. It must run before any request is built, or
                    // they all go out with the "00" placeholder.
                    ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                }
                // This request goes out before any read. If it is refused, the method returns 1 at
                // once and no field is changed.
                if (Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;000000;03;") == false)
                    return 1;
                // Passes the name reply straight to Set_Name; a failed name read is not counted in
                // errcount.
                Set_Name(Threads.intCOM_thread.ReadStrParameters(":" + ParentDevice.DevAddress.ToString() + ";37;" + index + "0001;"));
                // Each read sends ':' plus the address plus ';37;', then the screen text and a
                // four-character parameter code. On success the integer reply in mes goes through
                // the setter, which clamps it; on failure the field keeps its old value and the
                // count grows by one.
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress.ToString() + ";37;" + index + "0002;", ref mes, ref val))
                    errcount++;
                else Set_Align((byte)mes);
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress.ToString() + ";37;" + index + "0004;", ref mes, ref val))
                    errcount++;
                else Set_Type((byte)mes);
                // Each section builds its own screen text from the same Index and adds its count
                // of failed reads. These calls run even when the screen's own reads failed.
                errcount += Graphic.LoadCOMSettings();
                errcount += Gistogram.LoadCOMSettings();
                errcount += Table.LoadCOMSettings();          
            }
            catch (Exception ee)
            {
                // Reports the exception through the error event and replaces the whole count with
                // 11111, so callers can tell it apart from ordinary read failures.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров экрана " + Name + "." + ee.Message, 0));
                errcount = 11111;
            }
            return errcount;
        }
        /// <summary>
        /// Reads the screen file, then the pen list, then the numbered DPen folders, then the three
        /// section files. It returns false when the folder or a required file is missing or an
        /// exception occurs. The Graph, Gist and Table loads report their own errors and do not
        /// change the result.
        /// </summary>
        public bool LoadSettings()       //загрузка настроек
        {
            string s = "";
            byte err = 0;
            byte mes = 0;
            StreamReader reader = null;
            int result = 0;
            string[] files;
            // The path is relative to ParentDevice.PrjName; with Index 3 the folder is
            // PrjName\Screens\3.
            string path = ParentDevice.PrjName + "\\Screens\\" + Index.ToString();
            bool OK = true;
            try
            {
                // A missing screen directory returns false with no error event. A directory that
                // exists without Screen.selvetix does raise the event.
                if (!System.IO.Directory.Exists(path))
                    return false;
                // This branch is reached only when the screen folder exists. It reports the
                // missing file and returns before any field of the screen has been changed.
                if (!System.IO.File.Exists(path + "\\Screen.selvetix"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл экрана не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                // The line order must match SaveSettings: name, align, type, row count, column
                // count. Align and type are applied only when StrToByte reports err 0, while the
                // row and column lines go through the string setters and their range checks.
                reader = new StreamReader(path + "\\Screen.selvetix");
                Set_Name(reader.ReadLine());
                s = reader.ReadLine();
                mes = StrToByte(s, out err);
                if (err == 0) Set_Align(mes);
                s = reader.ReadLine();
                mes = StrToByte(s, out err);
                if (err == 0) Set_Type(mes);
                Set_RowCount(reader.ReadLine());
                Set_ColCount(reader.ReadLine());
                // Empties the pen list even when there is no PenData folder, so a screen with no
                // pen folder loads with no pens.
                Pen.Clear();
                // A PenData folder without its pen array file stops the whole load with false. By
                // then the name and layout fields have already been applied and the pen list is
                // empty.
                if (System.IO.Directory.Exists(path + "\\PenData"))
                {
                    if (!System.IO.File.Exists(path + "\\PenData\\PenArray.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл массива перьев экрана не найден.", 0));
                        return false;
                    }
                    // This second reader is closed after the last line, while the first reader
                    // stays open until the finally block.
                    StreamReader reader1 = new StreamReader(path + "\\PenData\\PenArray.selvetix");
                    s = reader1.ReadLine();
                    // Each line holds one pen Index, which is matched against the device's pens
                    // under the device list's lock, and the first pen with that Index is added.
                    // Lines that do not parse, or that match no device pen, are skipped. The
                    // screen's pen order follows the order of lines in the file.
                    while (s != null)
                    {
                        result = StrToInt(s, out err);
                        if (err == 0)
                            lock (ParentDevice.Pen.SyncRoot)
                            {
                                foreach (PenClass penclass in ParentDevice.Pen)
                                {
                                    if (result == penclass.Index)
                                    {
                                        Pen.Add(penclass);
                                        break;
                                    }
                                }
                            }
                        s = reader1.ReadLine();
                    }
                    reader1.Close();
                }
                Pen.TrimToSize();
                // Rebuilds the DPens from scratch on every load.
                DPen.Clear();
                if (System.IO.Directory.Exists(ParentDevice.PrjName + "\\Screens\\" + Index.ToString() + "\\DPenData"))
                {
                    // The subfolders of DPenData are expected to be named 0, 1, 2 and so on, as
                    // SaveSettings writes them.
                    files = System.IO.Directory.GetDirectories(ParentDevice.PrjName + "\\Screens\\" + Index.ToString() + "\\DPenData");
                    // This is the number of DPen subfolders found. It bounds both the
                    // name-trimming loop and the numbers tried during matching.
                    byte count = (byte)files.Length;
                    int i;
                    int j;
                    // The whole rebuild runs under DPen.SyncRoot, the same lock SaveSettings takes
                    // while it walks the list.
                    lock (DPen.SyncRoot)
                    {
                        if (count > 0)
                        {
                            // Cuts each full directory path down to its last segment so the names
                            // can be compared with numbers; a path that ends in a separator is
                            // left whole.
                            for (i = 0; i < count; i++)
                            {
                                result = files[i].LastIndexOf(Path.DirectorySeparatorChar);
                                if (files[i].Length > result + 1)
                                    files[i] = files[i].Substring(result + 1);
                            }
                            // Loads the DPens in numeric order, whatever order GetDirectories
                            // returns: with folders 2, 0 and 1 they are added as 0, 1, 2. Only the
                            // names 0 to count - 1 are tried, and the match is on exact text. So
                            // with folders 0, 1 and 3 the folder 3 is skipped, and a folder named
                            // 01 is never loaded.
                            for (mes = 0; mes < count; mes++)
                            {
                                for (j = 0; j < count; j++)
                                {
                                    if (mes.ToString() == files[j])
                                    {
                                        // Assigns ParentDevice before LoadSettings is called on
                                        // the new pen, which then reads from the matching numbered
                                        // folder.
                                        DPen.Add(new DPenClass());
                                        ((DPenClass)DPen[DPen.Count - 1]).ParentDevice = ParentDevice;
                                        ((DPenClass)DPen[DPen.Count - 1]).LoadSettings(ParentDevice.PrjName + "\\Screens\\" + Index.ToString() + "\\DPenData\\" + files[j]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // The section loads come last and return nothing. A missing section folder leaves
                // that section's current values in place.
                DPen.TrimToSize();
                Graphic.LoadSettings();             //загрузка параметров графика
                Gistogram.LoadSettings();
                Table.LoadSettings();
            }
            catch (Exception ee)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров экрана " + Name + "." + ee.Message, 0));
                OK = false;
            }
            finally
            {
                // Closes the screen file reader on every path out of the try block, including the
                // early returns.
                if (reader != null) reader.Close();
            }
            return OK;
        }
        /// <summary>
        /// Writes the screen's name, align and type to the device, then the three sections, and
        /// returns the number of failed writes. Each failed write is also reported through
        /// ParentDevice.SendError together with the value text that was sent.
        /// </summary>
        public int SaveCOMSettings()
        {
            int errcount = 0;
            byte value; string s_COM = "";
            string index = "00";
            // The port check and the screen-number conversion run before the try block, so an
            // exception thrown there reaches the caller instead of the error event.
            if ((ParentDevice.oCOM.stop) &&
                (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate], 1000)))
                return 1;
            value = (byte)(Index + 1);
            unsafe
            {
                ParentDevice.oCOM.HexToStr(&value, ref index, 1);
            }
            try
            {
                // Sends the same opening request as LoadCOMSettings. If it is refused, the method
                // returns 1 before any value is written.
                if (Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;000000;03;") == false)
                    return 1;
                // Write requests use ';38;' and append the value text and a closing ';' after the
                // parameter code, while read requests end at the code.
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;" + index + "0001;" + Name + ";"))
                {
                    ParentDevice.SendError("Ошибка записи экрана " + Name + ": имя ");
                    errcount++;
                }
                // Copies each numeric field into the local byte value so its address can be passed
                // to HexToStr. The same value and s_COM locals carry every field in turn.
                value = Align;
                unsafe
                {
                    ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                }
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;" + index + "0002;" + s_COM + ";"))
                {
                    ParentDevice.SendError("Ошибка записи экрана " + Name + ": положение " + s_COM);
                    errcount++;
                }
                value = Type;
                unsafe
                {
                    ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                }
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;" + index + "0004;" + s_COM + ";"))
                {
                    ParentDevice.SendError("Ошибка записи экрана " + Name + ": тип " + s_COM);
                    errcount++;
                }
                // The section writes run even when the screen's own writes failed, and their
                // counts are added to this one.
                errcount += Graphic.SaveCOMSettings();
                errcount += Gistogram.SaveCOMSettings();
                errcount += Table.SaveCOMSettings();
                // Sent after all sections are written; its result is not added to errcount.
                Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;" + index + "0003;01;");
            }
            catch (Exception ee)
            {
                // Unlike LoadCOMSettings, an exception here adds one to the count instead of
                // replacing it.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров экрана " + Name + "." + ee.Message, 0));
                errcount++;
            }
            return errcount;
        }
        /// <summary>
        /// Writes the screen file, the pen list and the DPen folders under Screens\&lt;Index&gt;,
        /// creating folders as needed. It returns false if an exception was reported.
        /// </summary>
        public bool SaveSettings(bool Allsettings)       //сохранение настроек
        {
            int index = 0;
            StreamWriter writer = null;
            string path = ParentDevice.PrjName + "\\Screens\\"+Index.ToString();
            bool OK = true;
            try
            {
                // Creating the folder first lets a brand-new screen be saved.
                // Directory.CreateDirectory also creates any missing parent folders, such as
                // Screens itself.
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                // File.Create replaces any existing file, so the screen file ends up holding
                // exactly the five lines written below, in the order LoadSettings reads them.
                FileStream fs = System.IO.File.Create(path + "\\Screen.selvetix");
                writer = new StreamWriter(fs);
                writer.WriteLine(Name);
                writer.WriteLine(Align.ToString());
                writer.WriteLine(Type.ToString());
                writer.WriteLine(RowCount.ToString());
                writer.WriteLine(ColCount.ToString());
                // From here on, path points at the PenData subfolder.
                path += "\\PenData";
                if (!System.IO.Directory.Exists(path)) System.IO.Directory.CreateDirectory(path);
                fs = System.IO.File.Create(path + "\\PenArray.selvetix");
                StreamWriter writer1 = new StreamWriter(fs);
                lock (Pen.SyncRoot)
                {
                    // Saves each pen by its Index property, one per line, so a load can find it
                    // again by Index even if the device list has been reordered.
                    foreach (PenClass pen in Pen) writer1.WriteLine(pen.Index.ToString());
                }
                writer1.Flush();
                writer1.Close();
                // Deletes and recreates the whole DPenData folder, so no folder is left behind for
                // a DPen that was removed from the list.
                path = ParentDevice.PrjName + "\\Screens\\" + Index.ToString() + "\\DPenData";
                if (System.IO.Directory.Exists(path))
                    System.IO.Directory.Delete(path, true);
                System.IO.Directory.CreateDirectory(path);
                lock (DPen.SyncRoot)
                {
                    // Each DPen goes to a folder named after the loop counter rather than any of
                    // its own fields, so the names run 0, 1, 2 without gaps, which are the names
                    // LoadSettings looks for.
                    foreach (DPenClass dpen in DPen)
                    {
                        dpen.SaveSettings(path + "\\" + index.ToString());
                        index++;
                    }
                }
                // Screen.selvetix, the pen list and the DPens are always written. Graph, Gist and Table
                // files are rewritten only when Allsettings is true.
                if (Allsettings)
                {
                    Graphic.SaveSettings();             //сохранение параметров графика
                    Gistogram.SaveSettings();
                    Table.SaveSettings();
                }
            }
            catch (Exception ee)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров экрана " + Name + "." + ee.Message, 0));
                OK = false;
            }
            finally
            {
                // The Screen.selvetix writer stays open until all the pen and DPen data has been
                // written, and is flushed and closed here even after an exception.
                if (writer != null)
                {
                    writer.Flush();
                    writer.Close();
                }
            }
            return OK;
        }
        /// <summary>
        /// Removes the screen folder and everything in it, including the Graph, Gist and Table
        /// subfolders, since they live under it. A missing folder is not an error, and a failed
        /// delete raises the error event instead of throwing.
        /// </summary>
        public void DeleteSettings()       //удаление настроек
        {
            string path = ParentDevice.PrjName + "\\Screens\\" + Index.ToString();
            try
            {
                if (System.IO.Directory.Exists(path))
                    System.IO.Directory.Delete(path, true);
            }
            catch (Exception ee)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров экрана " + Name + "." + ee.Message, 0));
            }
        }
        /// <summary>
        /// Trend chart settings for one screen. They are stored in
        /// Screens\&lt;Index&gt;\Graph\Graph.selvetix and on the device under codes 0101 to 010E and
        /// 0115.
        /// </summary>
        public class GraphicClass : NamesClass
        {
            public int MinPixForOneDiskr = 25;
            /// <summary>
            /// Set by the constructor. Every path and request this section builds reads the
            /// screen's Index and ParentDevice through this field.
            /// </summary>
            private ScreenClass ParentScreen;
            /// <summary>
            /// Each byte setting below is an index into a Constants_Enums table, and its setter
            /// clamps it to that table's last entry. GridStep and ShkalaNumElements are plain
            /// numbers that are range-checked instead.
            /// </summary>
            public byte Visible=1;
            public byte PaperSpeed=7;
            public byte PaperColor;
            /// <summary>
            /// Set_PaperSpeed sets this to true on every call, even when the speed does not change;
            /// nothing in this class clears it.
            /// </summary>
            public bool PaperSpeed_new=true;
            public byte GridEnable=1;
            public byte GridStep=20;
            public byte ShkalaNumElements =6;
            public byte GridColor=9;
            public byte Scale;
            public byte UstEnable;
            public byte PerfEnable=1;
            public byte PenEnable=1;
            public byte TimeEnable=1;
            public byte DateEnable=1;
            public byte FontColor=1;
            public byte DiskrEnable;
            /// <summary>
            /// NonSerialized keeps this flag out of binary serialization of the object.
            /// </summary>
            [NonSerialized]
            public bool OkReady;
            /// <summary>
            /// Clamps against Constants_Enums.OnOff, the same table the screen's Getstr_Graphic
            /// reads with this byte.
            /// </summary>
            public void Set_Visible(byte val)
            {
                if (val >= Constants_Enums.OnOff.Length)
                    val = (byte)(Constants_Enums.OnOff.Length - 1);
                Visible = val;
            }
            public byte Get_Visible()
            {
                return Visible;
            }
            public string Getstr_Visible()
            {
                return Constants_Enums.OnOff[Visible];
            }
            /// <summary>
            /// Clamps like the other setters and also sets PaperSpeed_new.
            /// </summary>
            public void Set_PaperSpeed(byte val)
            {
                if (val >= Constants_Enums.PaperSpeed.Length)
                    val = (byte)(Constants_Enums.PaperSpeed.Length - 1);
                PaperSpeed = val;
                PaperSpeed_new = true;
            }
            public byte Get_PaperSpeed()
            {
                return PaperSpeed;
            }
            public string Getstr_PaperSpeed()
            {
                return Constants_Enums.PaperSpeed[PaperSpeed];
            }
            public void Set_PaperColor(byte val)
            {
                if (val >= Constants_Enums.ColorList.Length)
                    val = (byte)(Constants_Enums.ColorList.Length - 1);
                PaperColor = val;
            }
            public byte Get_PaperColor()
            {
                return PaperColor;
            }
            public Color Getcol_PaperColor()
            {
                return Constants_Enums.ColorList[PaperColor];
            }
            public void Set_GridEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                GridEnable = val;
            }
            public byte Get_GridEnable()
            {
                return GridEnable;
            }
            public string Getstr_GridEnable()
            {
                return Constants_Enums.YesNo[GridEnable];
            }
            /// <summary>
            /// Accepts only 5 to 60. Text such as "4" or "61", or text that does not parse, leaves
            /// GridStep unchanged.
            /// </summary>
            public void Set_GridStep(string val)
            {
                byte err = 0;
                int mes = 0;
                mes = StrToInt(val, out err);
                if ((mes >= 5) && (mes < 61) && (err == 0))
                    GridStep = (byte)mes;
            }
            public string Getstr_GridStep()
            { return GridStep.ToString(); }
            /// <summary>
            /// Accepts only 1 to 100, so the stored value always fits in the byte field.
            /// </summary>
            public void Set_ShkalaNumElements(string val)
            {
                byte err = 0;
                int mes = 0;
                mes = StrToInt(val, out err);
                if ((mes >= 1) && (mes <= 100) && (err == 0))
                    ShkalaNumElements = (byte)mes;
            }
            public string Getstr_ShkalaNumElements()
            { return ShkalaNumElements.ToString(); }
            public void Set_GridColor(byte val)
            {
                if (val >= Constants_Enums.ColorList.Length)
                    val = (byte)(Constants_Enums.ColorList.Length - 1);
                GridColor = val;
            }
            public byte Get_GridColor()
            {
                return GridColor;
            }
            public Color Getcol_GridColor()
            {
                return Constants_Enums.ColorList[GridColor];
            }
            public void Set_Scale(byte val)
            {
                if (val >= Constants_Enums.GraphicScale.Length)
                    val = (byte)(Constants_Enums.GraphicScale.Length - 1);
                Scale = val;
            }
            public byte Get_Scale()
            {
                return Scale;
            }
            public string Getstr_Scale()
            {
                return Constants_Enums.GraphicScale[Scale];
            }
            public void Set_UstEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                UstEnable = val;
            }
            public byte Get_UstEnable()
            {
                return UstEnable;
            }
            public string Getstr_UstEnable()
            {
                return Constants_Enums.YesNo[UstEnable];
            }
            public void Set_PerfEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                PerfEnable = val;
            }
            public byte Get_PerfEnable()
            {
                return PerfEnable;
            }
            public string Getstr_PerfEnable()
            {
                return Constants_Enums.YesNo[PerfEnable];
            }
            public void Set_PenEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                PenEnable = val;
            }
            public byte Get_PenEnable()
            {
                return PenEnable;
            }
            public string Getstr_PenEnable()
            {
                return Constants_Enums.YesNo[PenEnable];
            }
            public void Set_TimeEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                TimeEnable = val;
            }
            public byte Get_TimeEnable()
            {
                return TimeEnable;
            }
            public string Getstr_TimeEnable()
            {
                return Constants_Enums.YesNo[TimeEnable];
            }
            public void Set_DateEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                DateEnable = val;
            }
            public byte Get_DateEnable()
            {
                return DateEnable;
            }
            public string Getstr_DateEnable()
            {
                return Constants_Enums.YesNo[DateEnable];
            }
            public void Set_FontColor(byte val)
            {
                if (val >= Constants_Enums.ColorList.Length)
                    val = (byte)(Constants_Enums.ColorList.Length - 1);
                FontColor = val;
            }
            public byte Get_FontColor()
            {
                return FontColor;
            }
            public Color Getcol_FontColor()
            {
                return Constants_Enums.ColorList[FontColor];
            }
            public void Set_DiskrEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                DiskrEnable = val;
            }
            public byte Get_DiskrEnable()
            {
                return DiskrEnable;
            }
            public string Getstr_DiskrEnable()
            {
                return Constants_Enums.YesNo[DiskrEnable];
            }
            /// <summary>
            /// Reads the fifteen chart values from the device, one request each, and returns how
            /// many reads failed. Code 0115 is read right after 0105 here but is the last line of
            /// the chart file, so the device order and the file order are independent.
            /// </summary>
            public int LoadCOMSettings()
            {
                int errcount = 0;
                int mes = 0;
                double val = 0;
                string index = "00";
                try
                {
                    byte screenNum = 0;
                    // The screen number is Index + 1 and is converted inside the try, so a failure
                    // here is caught and counted as one error.
                    screenNum= (byte)(ParentScreen.Index + 1);
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                    }
                    // For a device at address 5, this sends ':5;37;' followed by the screen text
                    // and '0101;'. A failure is only counted, and the field keeps its previous
                    // value.
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0101;", ref mes, ref val))
                        errcount++;
                    else Set_Visible((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0102;", ref mes, ref val))
                        errcount++;
                    else Set_PaperSpeed((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0103;", ref mes, ref val))
                        errcount++;
                    else Set_PaperColor((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0104;", ref mes, ref val))
                        errcount++;
                    else Set_GridEnable((byte)mes);
                    // GridStep and ShkalaNumElements go back through their string setters, so a
                    // reply outside their ranges is dropped without being counted as a failure.
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0105;", ref mes, ref val))
                        errcount++;
                    else Set_GridStep(mes.ToString());
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0115;", ref mes, ref val))
                        errcount++;
                    else Set_ShkalaNumElements(mes.ToString());
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0106;", ref mes, ref val))
                        errcount++;
                    else Set_GridColor((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0107;", ref mes, ref val))
                        errcount++;
                    else Set_Scale((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0108;", ref mes, ref val))
                        errcount++;
                    else Set_UstEnable((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0109;", ref mes, ref val))
                        errcount++;
                    else Set_PerfEnable((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "010A;", ref mes, ref val))
                        errcount++;
                    else Set_PenEnable((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "010B;", ref mes, ref val))
                        errcount++;
                    else Set_TimeEnable((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "010C;", ref mes, ref val))
                        errcount++;
                    else Set_DateEnable((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "010D;", ref mes, ref val))
                        errcount++;
                    else Set_FontColor((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "010E;", ref mes, ref val))
                        errcount++;
                    else Set_DiskrEnable((byte)mes);
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров графика экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    errcount++;
                }
                return errcount;
            }
            /// <summary>
            /// Reads Graph.selvetix under Screens\&lt;Index&gt;\Graph. A missing Graph folder
            /// returns silently, while a folder without the file raises the error event. Values are
            /// applied one by one, so an exception partway through leaves earlier fields updated
            /// and later ones unchanged.
            /// </summary>
            public void LoadSettings()       //загрузка настроек
            {
                StreamReader reader = null;
                string s = "";
                byte err = 0;
                byte mes = 0;
                string path = ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index.ToString() + "\\Graph";
                try
                {
                    if (!System.IO.Directory.Exists(path))
                        return;
                    if (!System.IO.File.Exists(path + "\\Graph.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл графика не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    // Reads fifteen lines in SaveSettings order: Visible, PaperSpeed, PaperColor,
                    // GridEnable, GridStep, GridColor, Scale, UstEnable, PerfEnable, PenEnable,
                    // TimeEnable, DateEnable, FontColor, DiskrEnable, ShkalaNumElements. Changing
                    // the order in one method but not the other shifts every later value into the
                    // wrong field.
                    reader = new StreamReader(path + "\\Graph.selvetix");
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_Visible(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_PaperSpeed(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_PaperColor(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_GridEnable(mes);
                    Set_GridStep(reader.ReadLine());
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_GridColor(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_Scale(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_UstEnable(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_PerfEnable(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_PenEnable(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_TimeEnable(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_DateEnable(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_FontColor(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_DiskrEnable(mes);
                    Set_ShkalaNumElements(reader.ReadLine());
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров графика экрана " + ParentScreen.Name + "." + ee.Message, 0));
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
                return;
            }
            /// <summary>
            /// Writes each chart value as ':' plus the address plus ';38;', then the screen text,
            /// the code, the value text and ';', in the same code order the read uses. Each refused
            /// write is reported through SendError with the screen and section names.
            /// </summary>
            public int SaveCOMSettings()
            {
                int errcount = 0;
                byte value; string s_COM = "";
                string index = "00";
                byte screenNum = 0;
                // The screen-number conversion sits outside the try, so an exception there is not
                // caught by this method.
                screenNum = (byte)(ParentScreen.Index + 1);
                unsafe
                {
                    ParentScreen.ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                }
                try
                {
                    value = Visible;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    // A refused write is reported with the value text and counted, and the
                    // remaining values are still sent.
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0101;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": отображение " + s_COM);
                        errcount++;
                    }
                    value = PaperSpeed;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0102;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": скорость бумаги " + s_COM);
                        errcount++;
                    }
                    value = PaperColor;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0103;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": цвет бумаги " + s_COM);
                        errcount++;
                    }
                    value = GridEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0104;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": сетка " + s_COM);
                        errcount++;
                    }
                    value = GridStep;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0105;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": шаг сетки " + s_COM);
                        errcount++;
                    }
                    value = GridColor;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0106;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": цвет сетки " + s_COM);
                        errcount++;
                    }
                    value = Scale;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0107;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": масштабирование " + s_COM);
                        errcount++;
                    }
                    value = UstEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0108;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": отобр. уставки " + s_COM);
                        errcount++;
                    }
                    value = PerfEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0109;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": перфорация " + s_COM);
                        errcount++;
                    }
                    value = PenEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "010A;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": отобр. перья " + s_COM);
                        errcount++;
                    }
                    value = TimeEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "010B;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": отобр. время " + s_COM);
                        errcount++;
                    }
                    value = DateEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "010C;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": отобр. дату " + s_COM);
                        errcount++;
                    }
                    value = FontColor;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "010D;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": цвет надписей " + s_COM);
                        errcount++;
                    }
                    value = DiskrEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "010E;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": отобр. дискр " + s_COM);
                        errcount++;
                    }
                    // ShkalaNumElements is sent last, under code 0115, after DiskrEnable.
                    value = ShkalaNumElements;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0115;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи графика " + ParentScreen.Name + "/" + Name + ": число. дел. шкалы " + s_COM);
                        errcount++;
                    }
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров графика экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    errcount++;
                }
                return errcount;
            }
            /// <summary>
            /// Creates the Graph folder if needed and overwrites Graph.selvetix with fifteen lines
            /// in the order LoadSettings expects. It returns false only when an exception was
            /// reported.
            /// </summary>
            public bool SaveSettings()       //сохранение настроек
            {
                StreamWriter writer = null;
                string path = ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index.ToString() + "\\Graph";
                bool OK = true;
                try
                {
                    if (!System.IO.Directory.Exists(path))
                        System.IO.Directory.CreateDirectory(path);
                    // File.Create truncates any existing file, so no old lines from a longer file
                    // remain after the fifteen written here.
                    FileStream fs = System.IO.File.Create(path + "\\Graph.selvetix");
                    writer = new StreamWriter(fs);
                    writer.WriteLine(Visible.ToString());
                    writer.WriteLine(PaperSpeed.ToString());
                    writer.WriteLine(PaperColor.ToString());
                    writer.WriteLine(GridEnable.ToString());
                    writer.WriteLine(GridStep.ToString());
                    writer.WriteLine(GridColor.ToString());
                    writer.WriteLine(Scale.ToString());
                    writer.WriteLine(UstEnable.ToString());
                    writer.WriteLine(PerfEnable.ToString());
                    writer.WriteLine(PenEnable.ToString());
                    writer.WriteLine(TimeEnable.ToString());
                    writer.WriteLine(DateEnable.ToString());
                    writer.WriteLine(FontColor.ToString());
                    writer.WriteLine(DiskrEnable.ToString());
                    writer.WriteLine(ShkalaNumElements.ToString());
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка сохр. параметров графика экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    OK = false;
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                    }
                }
                return OK;
            }

            /// <summary>
            /// Fixes the parent screen here; the field is private and nothing else in the class
            /// assigns it, so a section stays tied to the screen that created it.
            /// </summary>
            public GraphicClass(ScreenClass ParentScreen)
            {
                this.ParentScreen = ParentScreen;
            }
        }
        /// <summary>
        /// Bar chart settings for one screen. They are stored in
        /// Screens\&lt;Index&gt;\Gist\Gist.selvetix and on the device under codes 0201 to 0205.
        /// </summary>
        public class GistogramClass : NamesClass
        {
            /// <summary>
            /// MinPixForOneStand follows Scale: Set_Scale makes it 40 when Scale is 0 and 30
            /// otherwise.
            /// </summary>
            public int MinPixForOneStand = 40;
            public int MinGistWidth = 100;
            private ScreenClass ParentScreen;
            public byte Visible;
            public byte PaperColor;
            /// <summary>
            /// This is an int, but Set_ShkalaNumElements keeps it within 1 to 100, so the byte cast
            /// in SaveCOMSettings keeps its value as long as it is set through that setter.
            /// </summary>
            public int ShkalaNumElements = 20;
            public byte Scale=0;
            public byte ShowTableRamka;
            /// <summary>
            /// Visible defaults to 0 for the bar chart, while the chart and table sections start at
            /// 1.
            /// </summary>
            public void Set_Visible(byte val)
            {
                if (val >= Constants_Enums.OnOff.Length)
                    val = (byte)(Constants_Enums.OnOff.Length - 1);
                Visible = val;
            }
            public byte Get_Visible()
            {
                return Visible;
            }
            public string Getstr_Visible()
            {
                return Constants_Enums.OnOff[Visible];
            }
            public void Set_PaperColor(byte val)
            {
                if (val >= Constants_Enums.ColorList.Length)
                    val = (byte)(Constants_Enums.ColorList.Length - 1);
                PaperColor = val;
            }
            public byte Get_PaperColor()
            {
                return PaperColor;
            }
            public Color Getcol_PaperColor()
            {
                return Constants_Enums.ColorList[PaperColor];
            }

            public void Set_ShkalaNumElements(string val)
            {
                byte err = 0;
                int mes = 0;
                mes = StrToInt(val, out err);
                if ((mes >= 1) && (mes <= 100) && (err == 0))
                    ShkalaNumElements = mes;
            }
            public string Getstr_ShkalaNumElements()
            { return ShkalaNumElements.ToString(); }
            /// <summary>
            /// Clamps Scale to Constants_Enums.GraphicScale first, then picks MinPixForOneStand
            /// from the clamped value, so any value that ends up nonzero gives 30.
            /// </summary>
            public void Set_Scale(byte val)
            {
                if (val >= Constants_Enums.GraphicScale.Length)
                    val = (byte)(Constants_Enums.GraphicScale.Length - 1);
                if (val == 0)
                    MinPixForOneStand = 40;
                else
                    MinPixForOneStand = 30;
                Scale = val;
            }
            public byte Get_Scale()
            {
                return Scale;
            }
            public string Getstr_Scale()
            {
                return Constants_Enums.GraphicScale[Scale];
            }
            public void Set_ShowTableRamka(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                ShowTableRamka = val;
            }
            public byte Get_ShowTableRamka()
            {
                return ShowTableRamka;
            }
            public string Getstr_ShowTableRamka()
            {
                return Constants_Enums.YesNo[ShowTableRamka];
            }
            /// <summary>
            /// Reads the five bar-chart values under codes 0201 to 0205 and counts the failed
            /// reads.
            /// </summary>
            public int LoadCOMSettings()
            {
                int errcount = 0;
                int mes = 0;
                double val = 0;
                string index = "00";
                try
                {
                    byte screenNum = 0;
                    // Uses the same Index + 1 numbering as the screen and the other sections, so
                    // every request for one screen carries the same screen text.
                    screenNum = (byte)(ParentScreen.Index+1);
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                    }
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0201;", ref mes, ref val))
                        errcount++;
                    else Set_Visible((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0202;", ref mes, ref val))
                        errcount++;
                    else Set_PaperColor((byte)mes);
                    // The scale-division count goes through its string setter, so a reply outside
                    // 1 to 100 is dropped without being counted.
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0203;", ref mes, ref val))
                        errcount++;
                    else Set_ShkalaNumElements(mes.ToString());
                    // Set_Scale also updates MinPixForOneStand, so a scale read from the device
                    // changes it too.
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0204;", ref mes, ref val))
                        errcount++;
                    else Set_Scale((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0205;", ref mes, ref val))
                        errcount++;
                    else Set_ShowTableRamka((byte)mes);
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров гистогр. экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    errcount++;
                }
                return errcount;
            }
            /// <summary>
            /// The file order is Visible, PaperColor, ShkalaNumElements, Scale, ShowTableRamka,
            /// matching SaveSettings. A missing Gist folder returns silently, while a missing file
            /// raises the error event.
            /// </summary>
            public void LoadSettings()       //загрузка настроек
            {
                StreamReader reader = null;
                string s = "";
                byte err = 0;
                byte mes = 0;
                string path = ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index.ToString() + "\\Gist";
                try
                {
                    if (!System.IO.Directory.Exists(path))
                        return;
                    if (!System.IO.File.Exists(path + "\\Gist.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл гистограммы не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    reader = new StreamReader(path + "\\Gist.selvetix");
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_Visible(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_PaperColor(mes);
                    // ShkalaNumElements goes through the string setter, so a line outside 1 to
                    // 100, or one that does not parse, leaves the current value.
                    Set_ShkalaNumElements(reader.ReadLine());
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_Scale(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_ShowTableRamka(mes);
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров гистогр. экрана " + ParentScreen.Name + "." + ee.Message, 0));
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
                return;
            }
            /// <summary>
            /// Sends the five values in code order 0201 to 0205 and reports each refused write
            /// through SendError. An exception inside the try adds one to the count.
            /// </summary>
            public int SaveCOMSettings()
            {
                int errcount = 0;
                byte value; string s_COM = "";
                string index = "00";
                byte screenNum = 0;
                screenNum = (byte)(ParentScreen.Index + 1);
                unsafe
                {
                    ParentScreen.ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                }
                try
                {
                    value = Visible;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0201;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи гистограммы " + ParentScreen.Name + "/" + Name + ": отображение " + s_COM);
                        errcount++;
                    }
                    value = PaperColor;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0202;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи гистограммы " + ParentScreen.Name + "/" + Name + ": цвет бумаги " + s_COM);
                        errcount++;
                    }
                    // Casts the int field to byte so its address can be passed to HexToStr.
                    value = (byte)ShkalaNumElements;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0203;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи гистограммы " + ParentScreen.Name + "/" + Name + ": число дел. шкалы " + s_COM);
                        errcount++;
                    }
                    value = Scale;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0204;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи гистограммы " + ParentScreen.Name + "/" + Name + ": масштабир. " + s_COM);
                        errcount++;
                    }
                    value = ShowTableRamka;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0205;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи гистограммы " + ParentScreen.Name + "/" + Name + ": рамка " + s_COM);
                        errcount++;
                    }
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров гистогр. экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    errcount++;
                }
                return errcount;
            }
            /// <summary>
            /// Overwrites Gist.selvetix with five lines in LoadSettings order; ShkalaNumElements is
            /// written as the text of its int value.
            /// </summary>
            public bool SaveSettings()       //сохранение настроек
            {
                StreamWriter writer = null;
                string path = ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index.ToString() + "\\Gist";
                bool OK = true;
                try
                {
                    if (!System.IO.Directory.Exists(path))
                        System.IO.Directory.CreateDirectory(path);
                    FileStream fs = System.IO.File.Create(path + "\\Gist.selvetix");
                    writer = new StreamWriter(fs);
                    writer.WriteLine(Visible.ToString());
                    writer.WriteLine(PaperColor.ToString());
                    writer.WriteLine(ShkalaNumElements.ToString());
                    writer.WriteLine(Scale.ToString());
                    writer.WriteLine(ShowTableRamka.ToString());
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров гистогр. экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    OK = false;
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                    }
                }
                return OK;
            }
            /// <summary>
            /// Binds the bar-chart section to its screen; the ScreenClass constructor passes itself
            /// here.
            /// </summary>
            public GistogramClass(ScreenClass ParentScreen)
            {
                this.ParentScreen = ParentScreen;
            }
        }
        /// <summary>
        /// Table settings for one screen. They are stored in Screens\&lt;Index&gt;\Table\Table.selvetix
        /// and on the device under codes 0301 to 0304.
        /// </summary>
        public class TableClass : NamesClass
        {
            /// <summary>
            /// These static values are shared by every table. Static fields are initialised in
            /// textual order, so MaxCellHeight sees CellHeightStep already set: 50 + 4 * 12 = 98.
            /// Moving MaxCellHeight above CellHeightStep would make it 50.
            /// </summary>
            public static int CellHeightStep = 4;
            public static int MaxCellHeight = 50 + CellHeightStep * 12;
            private ScreenClass ParentScreen;
            /// <summary>
            /// Visible and HiLoEnable default to 1, while PaperColor and MaxMinEnable stay 0 until
            /// set.
            /// </summary>
            public byte Visible=1;
            public byte PaperColor;
            public byte MaxMinEnable;
            public byte HiLoEnable=1;
            public void Set_Visible(byte val)
            {
                if (val >= Constants_Enums.OnOff.Length)
                    val = (byte)(Constants_Enums.OnOff.Length - 1);
                Visible = val;
            }
            public byte Get_Visible()
            {
                return Visible;
            }
            public string Getstr_Visible()
            {
                return Constants_Enums.OnOff[Visible];
            }
            public void Set_PaperColor(byte val)
            {
                if (val >= Constants_Enums.ColorList.Length)
                    val = (byte)(Constants_Enums.ColorList.Length - 1);
                PaperColor = val;
            }
            public byte Get_PaperColor()
            {
                return PaperColor;
            }
            public Color Getcol_PaperColor()
            {
                return Constants_Enums.ColorList[PaperColor];
            }
            public void Set_MaxMinEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                MaxMinEnable = val;
            }
            public byte Get_MaxMinEnable()
            {
                return MaxMinEnable;
            }
            public string Getstr_MaxMinEnable()
            {
                return Constants_Enums.YesNo[MaxMinEnable];
            }

            public void Set_HiLoEnable(byte val)
            {
                if (val >= Constants_Enums.YesNo.Length)
                    val = (byte)(Constants_Enums.YesNo.Length - 1);
                HiLoEnable = val;
            }
            public byte Get_HiLoEnable()
            {
                return HiLoEnable;
            }
            public string Getstr_HiLoEnable()
            {
                return Constants_Enums.YesNo[HiLoEnable];
            }

            /// <summary>
            /// Reads codes 0301 to 0304 into Visible, PaperColor, MaxMinEnable and HiLoEnable and
            /// counts the failed reads.
            /// </summary>
            public int LoadCOMSettings()
            {
                int errcount = 0;
                int mes = 0;
                double val = 0;
                string index = "00";
                try
                {
                    byte screenNum = 0;
                    screenNum = (byte)(ParentScreen.Index + 1);
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                    }
                    // Each reply goes through the matching setter, so a value past the end of
                    // OnOff, ColorList or YesNo is clamped to the last entry.
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0301;", ref mes, ref val))
                        errcount++;
                    else Set_Visible((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0302;", ref mes, ref val))
                        errcount++;
                    else Set_PaperColor((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0303;", ref mes, ref val))
                        errcount++;
                    else Set_MaxMinEnable((byte)mes);
                    if (!Threads.intCOM_thread.ReadParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";37;" + index + "0304;", ref mes, ref val))
                        errcount++;
                    else Set_HiLoEnable((byte)mes);
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров табл. экрана" + ParentScreen.Name + "." + ee.Message, 0));
                    errcount++;
                }
                return errcount;
            }
            /// <summary>
            /// Reads four lines in the order Visible, PaperColor, MaxMinEnable, HiLoEnable. Each
            /// value is applied only when StrToByte reports err 0, so a bad line leaves that field
            /// as it was.
            /// </summary>
            public void LoadSettings()       //загрузка настроек
            {
                StreamReader reader = null;
                string s = "";
                byte err = 0;
                byte mes = 0;
                string path = ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index.ToString() + "\\Table";
                try
                {
                    if (!System.IO.Directory.Exists(path))
                        return;
                    if (!System.IO.File.Exists(path + "\\Table.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл таблицы не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    reader = new StreamReader(path + "\\Table.selvetix");
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_Visible(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_PaperColor(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_MaxMinEnable(mes);
                    s = reader.ReadLine();
                    mes = StrToByte(s, out err);
                    if (err == 0) Set_HiLoEnable(mes);
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров табл. экрана" + ParentScreen.Name + "." + ee.Message, 0));
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
                return;
            }
            /// <summary>
            /// Writes the four values under codes 0301 to 0304 and returns how many were refused,
            /// or on an exception that count plus one.
            /// </summary>
            public int SaveCOMSettings()
            {
                int errcount = 0;
                byte value; string s_COM = "";
                string index = "00";
                byte screenNum = 0;
                screenNum = (byte)(ParentScreen.Index + 1);
                unsafe
                {
                    ParentScreen.ParentDevice.oCOM.HexToStr(&screenNum, ref index, 1);
                }
                try
                {
                    // Values go out in code order; a refused one is reported and counted, and the
                    // rest are still sent.
                    value = Visible;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0301;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи таблицы " + ParentScreen.Name + "/" + Name + ": отображение " + s_COM);
                        errcount++;
                    }
                    value = PaperColor;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0302;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи таблицы " + ParentScreen.Name + "/" + Name + ": цвет бумаги " + s_COM);
                        errcount++;
                    }
                    value = MaxMinEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0303;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи таблицы " + ParentScreen.Name + "/" + Name + ": отображение макс мин " + s_COM);
                        errcount++;
                    }
                    value = HiLoEnable;
                    unsafe
                    {
                        ParentScreen.ParentDevice.oCOM.HexToStr(&value, ref s_COM, 1);
                    }
                    if (!Threads.intCOM_thread.WriteParameters(":" + ParentScreen.ParentDevice.DevAddress.ToString() + ";38;" + index + "0304;" + s_COM + ";"))
                    {
                        ParentScreen.ParentDevice.SendError("Ошибка записи таблицы " + ParentScreen.Name + "/" + Name + ": отображение бол мал " + s_COM);
                        errcount++;
                    }
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров табл. экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    errcount++;
                }
                return errcount;
            }
            /// <summary>
            /// Creates the Table folder if needed and overwrites Table.selvetix with the four lines
            /// LoadSettings reads.
            /// </summary>
            public bool SaveSettings()       //сохранение настроек
            {
                StreamWriter writer = null;
                string path = ParentScreen.ParentDevice.PrjName + "\\Screens\\" + ParentScreen.Index.ToString() + "\\Table";
                bool OK = true;
                try
                {
                    if (!System.IO.Directory.Exists(path))
                        System.IO.Directory.CreateDirectory(path);
                    FileStream fs = System.IO.File.Create(path + "\\Table.selvetix");
                    writer = new StreamWriter(fs);
                    writer.WriteLine(Visible.ToString());
                    writer.WriteLine(PaperColor.ToString());
                    writer.WriteLine(MaxMinEnable.ToString());
                    writer.WriteLine(HiLoEnable.ToString());
                }
                catch (Exception ee)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров табл. экрана " + ParentScreen.Name + "." + ee.Message, 0));
                    OK = false;
                }
                finally
                {
                    if (writer != null)
                    {
                        writer.Flush();
                        writer.Close();
                    }
                }
                return OK;
            }
            /// <summary>
            /// Binds the table section to its screen; the ScreenClass constructor passes itself
            /// here.
            /// </summary>
            public TableClass(ScreenClass ParentScreen)
            {
                this.ParentScreen = ParentScreen;
            }
        }

        /// <summary>
        /// Sets the name and parent, builds the three sections with this screen as their parent,
        /// and replaces the default pen limits with the arguments. Index is left at 0, and both
        /// lists start empty with zero capacity.
        /// </summary>
        public ScreenClass(DeviceVariables ParentDevice,string name,int MaxScreenPenCount,int MaxScreenDPenCount)
        {
            Name = name;
            this.ParentDevice = ParentDevice;
            Pen.TrimToSize();
            DPen.TrimToSize();
            Graphic = new GraphicClass(this);
            Gistogram = new GistogramClass(this);
            Table = new TableClass(this);
            MaxPenCount = MaxScreenPenCount;
            MaxDPenCount = MaxScreenDPenCount;
        }
    }
}

/*
 * Holds the settings of one report of a device and moves them between three places: the public
 * setters, the device over its COM link, and text files under the project folder. The byte
 * settings are indexes into lookup tables in Constants_Enums, and their setters clamp them into
 * range. Both load paths feed every value through those same setters, so loaded values are clamped
 * and checked the same way as values typed by a user. The COM methods address parameters by the
 * one-based report number and a four-digit sub-number. The file methods use the folder
 * Reports\<Index> under ParentDevice.PrjName. The pen list holds references to pens owned by
 * ParentDevice.
 */
using System;
using System.Windows.Forms;

namespace SELVETIX.Variables
{
    public class ReportClass : NamesClass
    {
        #region Описание полей

        /// <summary>
        /// Supplies the project path, the COM link with its port settings and device address, and
        /// the pen list that AddData and LoadSettings pick pens from. It is set only by the
        /// constructor.
        /// </summary>
        public DeviceVariables ParentDevice;

        /// <summary>
        /// Порядковый номер в массиве отчётов
        /// </summary>
        public int Index;

        /// <summary>
        /// Вкл/выкл вычисления отчёта
        /// </summary>
        public byte ReportState = 0;

        /// <summary>
        /// Тип результата вычисления
        /// </summary>
        public byte ReportType = 0;

        /// <summary>
        /// Вкл/выкл вычисления интегратора
        /// </summary>
        public byte IntegrOn = 0;

        /// <summary>
        /// Учитывать отрицательный поток
        /// </summary>
        public byte IntegrNegFlow = 0;

        /// <summary>
        /// Размерность
        /// </summary>
        public string Razm = "м^3/ч";

        /// <summary>
        /// Масштаб времени
        /// </summary>
        public byte TimeScale = 0;

        /// <summary>
        /// Размерность интегратора
        /// </summary>
        public string RazmInt = "м^3";

        /// <summary>
        /// Период отчёта
        /// </summary>
        public TimeSpan RepPeriod = new TimeSpan(6, 0, 0);
        /// <summary>
        /// Index into Constants_Enums.RepPeriod and into the hour table in Set_RepPeriod. The
        /// default 4 maps to 6 hours, which agrees with the default RepPeriod above.
        /// </summary>
        public byte RepPeriodID = 4;

        /// <summary>
        /// Время синхронизации отчёта
        /// </summary>
        public byte SyncHour = 0;
        /// <summary>
        /// Kept in step with SyncHour by Set_SyncTime: hour 7 gives a TimeSpan of 7 hours.
        /// </summary>
        public TimeSpan SyncTime = new TimeSpan(0, 0, 0);

        /// <summary>
        /// Объект очищения интегратора
        /// </summary>
        public DPenClass SyncObject;

        /// <summary>
        /// Формула задающая отчёт
        /// </summary>
        public string Calc = "0";

        /// <summary>
        /// Вычислитель формулы
        /// </summary>
        public FuncCalc Func = new FuncCalc();

        /// <summary>
        /// Максимальное кол-во архивных данных
        /// </summary>
        public int MaxDataCount = 60;

        /// <summary>
        /// кол-во данных в одной странице архива
        /// </summary>
        public byte PageLength = 50;

        /// <summary>
        /// Максимальное кол-во страниц в архиве
        /// </summary>
        public int MaxPageCount = 1000;

        /// <summary>
        /// Массив ссылок на объекты перьев.
        /// </summary>
        public System.Collections.ArrayList Data = new System.Collections.ArrayList();

        #endregion

        #region Процедуры и функции общего доступа класса

        /// <summary>
        /// Sets only the name and the owning device. Every other setting keeps its field default
        /// until a setter or a load method changes it.
        /// </summary>
        public ReportClass(DeviceVariables ParentDevice, string name)
        {
            this.Name = name;
            this.ParentDevice = ParentDevice;
            Data.TrimToSize();
        }

        #endregion

        #region Процедуры и функции отчётов
        public byte Get_ReportState()
        {
            return ReportState;
        }

        /// <summary>
        /// The index stays in range as long as ReportState was changed through Set_ReportState,
        /// which clamps it. The other Getstr_ methods rely on their setters in the same way.
        /// </summary>
        public string Getstr_ReportState()
        {
            return Constants_Enums.OnOff[ReportState];
        }

        /// <summary>
        /// Out-of-range input is clamped to the last entry, not rejected: with a two-entry OnOff
        /// table, 7 becomes 1. Set_IntegrOn, Set_IntegrNegFlow and Set_TimeScale follow the same
        /// pattern against their own tables.
        /// </summary>
        public void Set_ReportState(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            if (ReportState != val)
                ReportState = val;
        }

        public byte Get_ReportType()
        {
            return ReportType;
        }

        public string Getstr_ReportType()
        {
            return Constants_Enums.ReportType[ReportType];
        }

        /// <summary>
        /// Clamps like Set_ReportState, and also writes the new value under a lock on this report
        /// object.
        /// </summary>
        public void Set_ReportType(byte val)
        {
            if (val >= Constants_Enums.ReportType.Length)
                val = (byte)(Constants_Enums.ReportType.Length - 1);
            if (ReportType != val)
            {
                lock (this)
                {
                    ReportType = val;
                }
            }
        }

        public byte Get_IntegrOn()
        {
            return IntegrOn;
        }

        public string Getstr_IntegrOn()
        {
            return Constants_Enums.OnOff[IntegrOn];
        }

        public void Set_IntegrOn(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            if (IntegrOn != val)
                IntegrOn = val;
        }

        public byte Get_IntegrNegFlow()
        {
            return IntegrNegFlow;
        }

        public string Getstr_IntegrNegFlow()
        {
            return Constants_Enums.OnOff[IntegrNegFlow];
        }

        public void Set_IntegrNegFlow(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            if (IntegrNegFlow != val)
                IntegrNegFlow = val;
        }

        public string Get_Razm()
        {
            return Razm;
        }

        /// <summary>
        /// An empty string is ignored and the old unit is kept. A longer text is cut to its first
        /// 20 characters, so a 25-character unit loses its last five. A null argument throws when
        /// Length is read.
        /// </summary>
        public void Set_Razm(string val)
        {
            if (val.Length > 0)
            {
                if (val.Length > 20)
                    Razm = val.Substring(0, 20);
                else
                    Razm = val;
            }
        }

        public byte Get_TimeScale()
        {
            return TimeScale;
        }

        public string Getstr_TimeScale()
        {
            return Constants_Enums.TimeScale[TimeScale];
        }

        public void Set_TimeScale(byte val)
        {
            if (val >= Constants_Enums.TimeScale.Length)
                val = (byte)(Constants_Enums.TimeScale.Length - 1);
            if (TimeScale != val)
            {
                TimeScale = val;
            }
        }

        public string Get_RazmInt()
        {
            return RazmInt;
        }

        /// <summary>
        /// Same rule as Set_Razm: empty input is ignored, and anything past 20 characters is cut
        /// off.
        /// </summary>
        public void Set_RazmInt(string val)
        {
            if (val.Length > 0)
            {
                if (val.Length > 20)
                    RazmInt = val.Substring(0, 20);
                else
                    RazmInt = val;
            }
        }

        public byte Get_RepPeriod()
        {
            return RepPeriodID;
        }

        public string Getstr_RepPeriod()
        {
            return Constants_Enums.RepPeriod[RepPeriodID];
        }

        /// <summary>
        /// The ID and the TimeSpan are changed together under the lock, so RepPeriod always matches
        /// the entry chosen by RepPeriodID. If the clamped value equals the current ID, nothing is
        /// recomputed.
        /// </summary>
        public void Set_RepPeriod(byte val)
        {
            if (val >= Constants_Enums.RepPeriod.Length)
                val = (byte)(Constants_Enums.RepPeriod.Length - 1);
            if (RepPeriodID != val)
            {
                lock (this)
                {
                    // Entries 0 to 6 give 1, 2, 3, 4, 6, 8 and 12 hours. For example, ID 5 sets
                    // RepPeriod to 8 hours.
                    double[] hour = { 1.0, 2.0, 3.0, 4.0, 6.0, 8.0, 12.0 };
                    RepPeriod = TimeSpan.FromHours(hour[val]);
                    RepPeriodID = val;
                }
            }
        }

        /// <summary>
        /// Formats only the stored hour, so hour 7 comes back as "7:00". Minutes are never kept.
        /// </summary>
        public string Get_SyncTime()
        {
            return SyncHour + ":00";
        }

        public void Set_SyncTime(string val)
        {
            byte err = 0;
            // The second output of StrToByte is its error code and must be zero. A text such as
            // "5" passes as hour 5, and any nonzero error code rejects the whole value.
            byte hour = StrToByte(val, out err);
            // Accepts hours 0 to 23 only. Text such as "24" is dropped, and the previous SyncHour
            // and SyncTime stay in place.
            if ((hour >= 0) && (hour < 24) && (err == 0))
            {
                if (SyncHour != hour)
                {
                    lock (this)
                    {
                        SyncTime = TimeSpan.FromHours(hour);
                        SyncHour = hour;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces any previous sync object with a new DPenClass built from the type and number,
        /// bound to the owning device. A negative type or number leaves the current object
        /// unchanged.
        /// </summary>
        public void AddSyncObject(int type, int i)
        {
            int temp = -1;
            lock (this)
            {
                if ((i < 0) || (type < 0))
                    return;
                SyncObject = new DPenClass(type, i, ParentDevice);
                // Keeps only the text after the first '|': "A|B" becomes "B". A name without '|',
                // or one ending in '|' such as "A|", is left as it is.
                temp = SyncObject.Name.IndexOf('|');
                if ((temp != -1) && (temp + 1 < SyncObject.Name.Length))
                    SyncObject.Name = SyncObject.Name.Substring(temp + 1);
            }
        }

        /// <summary>
        /// Returns an empty string when no sync object has been set or loaded.
        /// </summary>
        public string Get_strSyncObject()
        {
            if (SyncObject != null)
                return SyncObject.Name;
            return "";
        }

        public string Get_Calc()
        {
            return Calc;
        }

        /// <summary>
        /// Stores the formula, then evaluates it once only to check it. A formula that fails
        /// evaluation is still kept in Calc and Func. The user is only warned by a dialog, which is
        /// shown while the lock on this report is held. An empty string leaves both Calc and Func
        /// unchanged.
        /// </summary>
        public void Set_Calc(string val)
        {
            if (val.Length > 0)
            {
                bool error;
                lock (this)
                {
                    Calc = val;
                    Func.Function = val;
                    // The result value is not used here; only the error flag matters.
                    Func.GetFuncResult(out error);
                    if (error)
                        MessageBox.Show(Constants_Enums.ErrFuncText + Func.LastError, Constants_Enums.WarningCaption);
                }
            }
        }

        public void AddData(int i, int j)
        {
            lock (this)
            {
                // The second argument is not used. Pens are picked by their position in
                // ParentDevice.Pen, and the same pen may be added more than once.
                if ((i < 0) || (i >= ParentDevice.Pen.Count))
                    return;
                Data.Add(ParentDevice.Pen[i]);
            }
        }

        /// <summary>
        /// An index at or past the end is ignored. A negative index is passed to
        /// ArrayList.RemoveAt, which throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveDataAt(int index)
        {
            lock (this)
            {
                if (index >= Data.Count)
                    return;
                Data.RemoveAt(index);
            }
        }

        #endregion

        #region Функции асинхронные
        /// <summary>
        /// Reads every report setting from the device and returns 0 on success, 1 if the port or
        /// the opening command fails, 1 on any exception, or otherwise the number of numeric reads
        /// that failed. String reads (name, formula, units) are not counted as failures; their
        /// results go straight to the setters, which ignore empty text.
        /// </summary>
        public unsafe int LoadCOMSettings()
        {
            int error = 0;
            int ires = 0;
            double dres = 0.0;
            byte _index;
            string str_index = "00";
            try
            {
                // The port is opened only when it is stopped, with a 1000 timeout and the device's
                // configured port and speed. If the open fails, the method returns 1 before any
                // exchange takes place.
                if (ParentDevice.oCOM.stop)
                    if (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate], 1000))
                        return 1;
                // The device counts reports from 1, so report 0 is addressed as number 1. HexToStr
                // turns that single byte into the text used in each request.
                _index = (byte)(Index + 1);
                ParentDevice.oCOM.HexToStr(&_index, ref str_index, 1);
                // This command is sent before any read, and the whole load is abandoned with 1 if
                // it is not accepted. SaveCOMSettings sends the same command before it writes.
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;000000;05;"))
                    return 1;
                // Имя отчёта
                Set_Name(Threads.intCOM_thread.ReadStrParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0001;"));
                // Формула отчёта
                Set_Calc(Threads.intCOM_thread.ReadStrParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0005;"));
                // Состояние отчёта
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0002;", ref ires, ref dres))
                    error++;
                else
                    Set_ReportState((byte)ires);
                // Тип отчёта
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0003;", ref ires, ref dres))
                    error++;
                else
                    Set_ReportType((byte)ires);
                // Вкл/выкл интегратор
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0004;", ref ires, ref dres))
                    error++;
                else
                    Set_IntegrOn((byte)ires);
                // Учитывать обратный поток интегратора
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0006;", ref ires, ref dres))
                    error++;
                else
                    Set_IntegrNegFlow((byte)ires);
                // размерность в строке
                Set_Razm(Threads.intCOM_thread.ReadStrParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0007;"));
                // Масштаб времени
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0008;", ref ires, ref dres))
                    error++;
                else
                    Set_TimeScale((byte)ires);
                // Размерность интегратора

                Set_RazmInt(Threads.intCOM_thread.ReadStrParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "0009;"));
                // Период отчёта
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "000A;", ref ires, ref dres))
                    error++;
                else
                    Set_RepPeriod((byte)ires);
                // Час синхронизации отчёта
                if (!Threads.intCOM_thread.ReadParameters(":" + ParentDevice.DevAddress + ";37;" + str_index + "000B;", ref ires, ref dres))
                    error++;
                else
                    Set_SyncTime(ires.ToString());
                // Partial failures do not stop the load. Values that were read are applied, and
                // one event reports how many numeric reads failed. Each numeric value is cast to
                // byte first, so 260 becomes 4 before the setter clamps it.
                if (error > 0)
                    Constants_Enums.SetErrorWrEvent(this, new ErrorEventArgs("Ошибка загр. параметров отчёта " + Name + ":" + error.ToString(), 0));
            }
            catch (Exception ex)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров отчёта " + Name + "." + ex.Message, 0));
                // Replaces any count gathered so far, so a caller cannot tell an exception from a
                // single failed read.
                error = 1;
            }
            return error;
        }
        #endregion

        #region Функции настройки

        /// <summary>
        /// Reads Report.selvetix line by line in the fixed order written by SaveSettings, so both
        /// methods must change together. A missing report folder returns false silently, while a
        /// missing Report.selvetix raises an error event.
        /// </summary>
        public bool LoadSettings()
        {
            string s = "";
            System.IO.StreamReader reader_selvetix = null;
            System.IO.StreamReader reader_array = null;
            System.IO.FileStream fs = null;
            byte error;
            byte ures;
            int ires;
            bool result = true;
            // The folder is named by the zero-based Index, unlike the one-based number sent to the
            // device.
            string PathToFiles = ParentDevice.PrjName + @"\Reports\" + Index.ToString();

            try
            {
                if (!System.IO.Directory.Exists(PathToFiles))
                    return false;
                if (!System.IO.File.Exists(PathToFiles + @"\Report.selvetix"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл отчёта не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                reader_selvetix = new System.IO.StreamReader(PathToFiles + @"\Report.selvetix");
                Set_Name(reader_selvetix.ReadLine());
                Set_Calc(reader_selvetix.ReadLine());

                // A line that StrToByte reports as bad is skipped, and the setting keeps its
                // current value. The same holds for each numeric line below. A missing line makes
                // ReadLine return null; Set_Razm, Set_RazmInt and Set_Calc then throw on Length,
                // and the catch below reports it.
                s = reader_selvetix.ReadLine();
                ures = StrToByte(s, out error);
                if (error == 0)
                    Set_ReportState(ures);
                s = reader_selvetix.ReadLine();
                ures = StrToByte(s, out error);
                if (error == 0)
                    Set_ReportType(ures);
                s = reader_selvetix.ReadLine();
                ures = StrToByte(s, out error);
                if (error == 0)
                    Set_IntegrOn(ures);
                s = reader_selvetix.ReadLine();
                ures = StrToByte(s, out error);
                if (error == 0)
                    Set_IntegrNegFlow(ures);
                Set_Razm(reader_selvetix.ReadLine());
                s = reader_selvetix.ReadLine();
                ures = StrToByte(s, out error);
                if (error == 0)
                    Set_TimeScale(ures);
                Set_RazmInt(reader_selvetix.ReadLine());
                s = reader_selvetix.ReadLine();
                ures = StrToByte(s, out error);
                if (error == 0)
                    Set_RepPeriod(ures);
                Set_SyncTime(reader_selvetix.ReadLine());
                // A sync object is loaded only when its folder exists. Otherwise the current
                // SyncObject, if any, stays as it was.
                if (System.IO.Directory.Exists(ParentDevice.PrjName + @"\Reports\" + Index.ToString() + @"\DPenData\SyncObject"))
                {
                    SyncObject = new DPenClass();
                    SyncObject.ParentDevice = ParentDevice;
                    SyncObject.LoadSettings(ParentDevice.PrjName + @"\Reports\" + Index.ToString() + @"\DPenData\SyncObject");
                }

                // The list is cleared before the pen file is read, so pens that cannot be found
                // leave it shorter rather than keeping old entries.
                Data.Clear();
                if (System.IO.Directory.Exists(PathToFiles + @"\PenData"))
                {
                    // The PenData folder without PenArray.selvetix is an error. The list is left empty
                    // and the earlier fields stay loaded.
                    if (!System.IO.File.Exists(PathToFiles + @"\PenData\PenArray.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл массива перьев отчёта не найден.", 0));
                        return false;
                    }
                    reader_array = new System.IO.StreamReader(PathToFiles + @"\PenData\PenArray.selvetix");
                    s = reader_array.ReadLine();
                    while (s != null)
                    {
                        // Each line holds a pen's Index value, not its position in
                        // ParentDevice.Pen. Unparsable lines and values that match no pen are
                        // skipped without an error. A value listed twice adds the same pen twice.
                        ires = StrToInt(s, out ures);

                        // ParentDevice.Pen must already be filled; against an empty pen list every
                        // entry is dropped. The pen list's SyncRoot is locked while it is
                        // searched.
                        if (ures == 0)
#pragma warning disable RECS0029
                            lock (ParentDevice.Pen.SyncRoot)
#pragma warning restore RECS0029
                                foreach (PenClass pen in ParentDevice.Pen)
                                    if (ires == pen.Index)
                                    {
                                        Data.Add(pen);
                                        break;
                                    }
                        s = reader_array.ReadLine();
                    }
                }
                // Runs whether or not a PenData folder exists, releasing spare capacity left after
                // Clear and the adds.
                Data.TrimToSize();
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров отчёта " + Name + "." + e.Message, 0));
                result = false;
            }
            finally
            {
                if (reader_selvetix != null)
                    reader_selvetix.Close();
                if (reader_array != null)
                    reader_array.Close();
                if (fs != null)
                    fs.Close();
            }
            return result;
        }

        /// <summary>
        /// Writes every report setting to the device and returns how many writes failed. Each
        /// failed write also goes to ParentDevice.SendError, and the method carries on with the
        /// next value. It returns 1 at once if the port cannot be opened or the opening command
        /// fails.
        /// </summary>
        public unsafe int SaveCOMSettings()
        {
            int error = 0;
            byte _index;
            string _string = "";
            string str_index = "00";
            // Opening the port and building the report number happen outside the try block, so
            // exceptions from these steps reach the caller instead of the error event.
            if (ParentDevice.oCOM.stop)
                if (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate], 1000))
                    return 1;
            _index = (byte)(Index + 1);
            ParentDevice.oCOM.HexToStr(&_index, ref str_index, 1);
            try
            {
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;000000;05;"))
                    return 1;
                // Имя отчёта
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0001;" + Name + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": имя ");
                    error++;
                }
                // Формула отчёта
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0005;" + Calc + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": формула " + Calc);
                    error++;
                }
                // Состояние отчёта
                _index = ReportState;
                // Byte settings go out as the text that HexToStr produces from one byte. Name,
                // Calc, Razm and RazmInt are placed between the semicolons as they are.
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0002;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": состояние " + _string);
                    error++;
                }
                // Тип отчёта
                _index = ReportType;
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0003;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": тип " + _string);
                    error++;
                }
                // Вкл/выкл интегратор
                _index = IntegrOn;
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0004;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": вкл.выкл " + _string);
                    error++;
                }
                // Учитывать обратный поток интегратора
                _index = IntegrNegFlow;
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0006;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": учёт обратного потока " + _string);
                    error++;
                }
                // размерность в строке
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0007;" + Razm + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": ед. изм " + Razm);
                    error++;
                }
                // Масштаб времени
                _index = TimeScale;
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0008;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": масштаб " + _string);
                    error++;
                }
                // Размерность интегратора
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "0009;" + RazmInt + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": ед. изм. итегр. " + RazmInt);
                    error++;
                }
                // Период отчёта
                _index = RepPeriodID;
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "000A;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": период " + _string);
                    error++;
                }
                // Час синхронизации отчёта
                _index = SyncHour;
                ParentDevice.oCOM.HexToStr(&_index, ref _string, 1);
                if (!Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress + ";38;" + str_index + "000B;" + _string + ";"))
                {
                    ParentDevice.SendError("Ошибка записи отчёта " + Name + ": время синхр. " + _string);
                    error++;
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров отчёта " + Name + "." + e.Message, 0));
                // Unlike LoadCOMSettings, an exception adds 1 to the failures already counted
                // instead of replacing them.
                error++;
            }
            return error;
        }

        /// <summary>
        /// Writes the eleven setting lines in the exact order that LoadSettings reads them back:
        /// name, formula, state, type, integrator on, negative flow, unit, time scale, integrator
        /// unit, period ID and sync hour. Then it writes the pen list and, if present, the sync
        /// object. Returns false after raising an error event if any step throws.
        /// </summary>
        public bool SaveSettings()
        {
            string PathToFiles = ParentDevice.PrjName + @"\Reports\" + Index.ToString();
            System.IO.StreamWriter writer_selvetix = null;
            System.IO.StreamWriter writer_array = null;
            bool result = true;
            try
            {
                if (!System.IO.Directory.Exists(PathToFiles))
                    System.IO.Directory.CreateDirectory(PathToFiles);
                // File.Create replaces any existing Report.selvetix, so the file holds only what
                // this call writes.
                System.IO.FileStream fs = System.IO.File.Create(PathToFiles + @"\Report.selvetix");
                writer_selvetix = new System.IO.StreamWriter(fs);
                writer_selvetix.WriteLine(Name);
                writer_selvetix.WriteLine(Calc);
                writer_selvetix.WriteLine(ReportState.ToString());
                writer_selvetix.WriteLine(ReportType.ToString());
                writer_selvetix.WriteLine(IntegrOn.ToString());
                writer_selvetix.WriteLine(IntegrNegFlow.ToString());
                writer_selvetix.WriteLine(Razm);
                writer_selvetix.WriteLine(TimeScale.ToString());
                writer_selvetix.WriteLine(RazmInt);
                writer_selvetix.WriteLine(RepPeriodID.ToString());
                writer_selvetix.WriteLine(SyncHour.ToString());

                PathToFiles += @"\PenData";
                if (!System.IO.Directory.Exists(PathToFiles))
                    System.IO.Directory.CreateDirectory(PathToFiles);
                System.IO.FileStream fs2 = System.IO.File.Create(PathToFiles + @"\PenArray.selvetix");
                writer_array = new System.IO.StreamWriter(fs2);
                // Stores each pen's Index, which LoadSettings matches against ParentDevice.Pen.
                // Every item in Data must be a PenClass, or the cast throws and the catch reports
                // it.
                for (int i = 0; i < Data.Count; i++)
                    writer_array.WriteLine(((PenClass)Data[i]).Index.ToString());

                // With no sync object, no DPenData folder is written by this call.
                if (SyncObject != null)
                {
                    PathToFiles = ParentDevice.PrjName + @"\Reports\" + Index.ToString() + @"\DPenData";
                    if (!System.IO.Directory.Exists(PathToFiles))
                        System.IO.Directory.CreateDirectory(PathToFiles);
                    SyncObject.SaveSettings(PathToFiles + @"\SyncObject");
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров отчёта " + Name + "." + e.Message, 0));
                result = false;
            }
            finally
            {
                // Flushing and closing here also happens when an exception was raised, so lines
                // written before the failure reach the disk.
                if (writer_selvetix != null)
                {
                    writer_selvetix.Flush();
                    writer_selvetix.Close();
                }
                if (writer_array != null)
                {
                    writer_array.Flush();
                    writer_array.Close();
                }
            }
            return result;
        }

        /// <summary>
        /// Removes both report folders with all their contents. Errors are raised as an event
        /// rather than returned. If the first delete throws, the second folder is not tried.
        /// </summary>
        public void DeleteSettings()
        {
            string PathToFiles = ParentDevice.PrjName + @"\Reports\" + Index.ToString();
            // Second location: a folder per project and report under \Hard Disk\Reports, keyed by
            // PrjName and then Index.
            string PathToFiles2 = @"\Hard Disk\Reports\" + ParentDevice.PrjName + @"\" + Index.ToString();

            try
            {
                if (System.IO.Directory.Exists(PathToFiles))
                    System.IO.Directory.Delete(PathToFiles, true);
                if (System.IO.Directory.Exists(PathToFiles2))
                    System.IO.Directory.Delete(PathToFiles2, true);
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров отчёта " + Name + "." + e.Message, 0));
            }
        }
        #endregion
    }
}

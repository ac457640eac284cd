/*
 * Keeps the state and settings of one pen: a raw value with its derived level, extremes and error
 * mirror, the display scale and drawing pen, archive choices, and three lists of child objects
 * (UstClass entries, TrendClass entries and DataClass drawing sources). Settings come from the
 * pen's folder under ParentDevice.PrjName, from the device over a serial link through
 * Threads.intCOM_thread, or from another pen via CopyTo. For most fields they pass through the
 * Set_ methods, which clamp or reject bad input. Setters raise *_new flags that this file sets but
 * never clears. UstClass and TrendClass repeat the pen's load/save pattern one folder level down
 * and carry per-profile values, while DataClass links a drawing slot to a channel or to a pen's
 * value, error, Ust or Trend entry by Index.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

namespace SELVETIX.Variables
{
    /// <summary>
    /// Класс пера.
    /// </summary>
    public class PenClass : NamesClass, IDisposable
    {		
        /// <summary>
        /// Ссылка на каркасный класс.
        /// </summary>
        public DeviceVariables ParentDevice;
        /// <summary>
        /// Номер пера.
        /// </summary>
        public int Index;
        /// <summary>
        /// Связь с базой данных.
        /// </summary>
        public int IndexDB = -1;
        /// <summary>
        /// Указывает положение данного пера в таблице базы данных относительно таблиц других перьев.
        /// </summary>
        public long iW = -1;
        /// <summary>
        /// Указывает положение данного пера в таблице базы данных относительно таблиц других перьев.
        /// </summary>
        public long iF = -1;
        /// <summary>
        /// Указывает положение данного пера в таблице базы данных относительно таблиц других перьев.
        /// </summary>
        public long iR = -1;
        /// <summary>
        /// Указывает положение данного пера в таблице базы данных относительно таблиц других перьев.
        /// </summary>
        public long iS = -1;
        /// <summary>
        /// Время последнего значения записанного в базу данных.
        /// </summary>
        public DateTime dtLast = DateTime.MinValue;
        /// <summary>
        /// Время первого значения записанного в базу данных после начала архивации.
        /// </summary>
        public DateTime timeFistAfterSave = DateTime.Now;

        /// <summary>
        /// Размерность.
        /// </summary>
        private string pRazmStr = "°C";
        /// <summary>
        /// Размерность.
        /// </summary>
        public byte Razm = 0;
        /// <summary>
        /// Raised by Set_Razm on every call and by Set_RazmStr when the text changes; this file
        /// never clears it.
        /// </summary>
        public bool Razm_new = false;

        /// <summary>
        /// Цвет пера для отображения.
        /// </summary>
        public byte color = 8;
        /// <summary>
        /// Display pen built in the constructor from ColorList[color] and width. Set_color and
        /// Set_width write through to it and Dispose releases it, so it has to exist before either
        /// setter runs, which the constructor ensures.
        /// </summary>
        public DrawingVALMETRA.PenVALMETRA wPen;
        /// <summary>
        /// Толщина пера для отображения.
        /// </summary>
        public int width = 2;
        /// <summary>
        /// Формула вычислений для перерасчета полученных значений.
        /// </summary>
        public string Calc = "0";
        /// <summary>
        /// Класс функций расчета формулы.
        /// </summary>
        public FuncCalc Func = new SELVETIX.Variables.FuncCalc();
        /// <summary>
        /// Объект, содержащий имя объекта ошибки.
        /// </summary>
        public NamesClass ErrorObject = new SELVETIX.Variables.NamesClass();

        /// <summary>
        /// Направление последнего изменения значения пера.
        /// </summary>
        public bool Direction = false;
        /// <summary>
        /// Признак того, что значение пера изменено (для обновления на графиках).
        /// </summary>
        public bool Value_new;
        /// <summary>
        /// Raised together with Value_new by the cValue setter on every real change of the raw
        /// value.
        /// </summary>
        public bool gValue_new;
        /// <summary>
        /// tValue holds the raw value rounded to zn decimals, and tValue_new rises only when that
        /// rounded figure moves. With zn = 2, a change from 20.001 to 20.004 leaves tValue at 20
        /// and the flag unset, while 20.004 to 20.006 moves tValue to 20.01 and raises it.
        /// </summary>
        public bool tValue_new;
        public double tValue;
        /// <summary>
        /// Raised by the cError setter whenever State actually changes.
        /// </summary>
        public bool Error_new;

        /// <summary>
        /// Тип дискретного пера.
        /// </summary>
        public byte DType = 1;

        private DateTime StartTime = DateTime.Now;
        private TimeSpan tsTimeOut = TimeSpan.FromSeconds(0);
        private DateTime StartTimeF = DateTime.Now;
        private TimeSpan tsTimeOutF = TimeSpan.FromSeconds(0);

        /// <summary>
        /// Для переопределения оригинальной функции класса NamesClass.Value. Значение дискретного пера.
        /// </summary>
        private bool cpDiskrValue;

        /// <summary>
        /// Доступ к значению дискретного пера.
        /// </summary>
        public bool DiskrValue
        {
            get 
            {
                return cpDiskrValue;
            }
            set 
            {
                // Equal writes are ignored, so DiskrValue_new means the derived level really
                // flipped; cValue writes this property on every value change.
                if(cpDiskrValue != value)
                {
                    cpDiskrValue = value;
                    DiskrValue_new = true;
                }
            }
        }
        /// <summary>
        /// Raised by the DiskrValue setter on each flip; nothing in this file clears it.
        /// </summary>
        public bool DiskrValue_new;

        /// <summary>
        /// Для переопределения оригинальной функции класса NamesClass.Value. Максимальное значение пера.
        /// </summary>
        private double cpMaxValue;

        /// <summary>
        /// Доступ к максимальному значению пера.
        /// </summary>
        public double MaxValue
        {
            get 
            {
                return cpMaxValue;
            }
            set 
            {
                // Same pattern as DiskrValue: an equal write changes nothing, so MaxValue_new
                // marks a real move of the stored maximum. cValue raises the maximum only while
                // State is 0, and MaxMinClr can lower it.
                if(cpMaxValue != value)
                {
                    cpMaxValue = value;
                    MaxValue_new = true;
                }
            }
        }
        public bool MaxValue_new;

        /// <summary>
        /// Для переопределения оригинальной функции класса NamesClass.Value. Минимальное значение пера.
        /// </summary>
        public double cpMinValue;

        /// <summary>
        /// Доступ к минимальному значению пера.
        /// </summary>
        public double MinValue
        {
            get 
            {
                return cpMinValue;
            }
            set 
            {
                // Mirror of MaxValue for the lower extreme; cpMinValue is public, so a direct
                // write to it does not raise MinValue_new.
                if(cpMinValue != value)
                {
                    cpMinValue = value;
                    MinValue_new = true;
                }
            }
        }
        public bool MinValue_new;

        /// <summary>
        /// Сброс максимального/минимального значения пера.
        /// </summary>
        public void MaxMinClr()
        {
            // Collapses both extremes onto the current raw value, raising each flag only if that
            // extreme differed. Example: value 25 with max 40 and min 10 leaves both at 25; later
            // readings of 30 and 20 taken while State is 0 widen them to 30 and 20 again through
            // cValue.
            MaxValue = MinValue = pValue;
        }

        /// <summary>
        /// Минимальное значение пера за период архивации.
        /// </summary>
        public double MinValOnPer = 0;
        /// <summary>
        /// Максимальное значение пера за период архивации.
        /// </summary>
        public double MaxValOnPer = 0;
        /// <summary>
        /// Среднее значение пера за период архивации.
        /// </summary>
        public double EqalValOnPer = 0;
        /// <summary>
        /// Число значений по которым был найден средний.
        /// </summary>
        public int EqalValCount = 0;
        /// <summary>
        /// Error за период архивации.
        /// </summary>
        private byte pErrOnPer = 0;
        /// <summary>
        /// Error за период архивации.
        /// </summary>
        private byte ErrOnPer
        {
            get
            {
                // With DataToDB 0 the live State is reported; any other mode reports the stored
                // per-period byte pErrOnPer.
                if(DataToDB == 0) return State;
                else return pErrOnPer;
            }
        }
        /// <summary>
        /// Попыток связи по перу за период архивации.
        /// </summary>
        public byte MaxSkip = 0;

        /// <summary>
        /// Количество знаков после запятой.
        /// </summary>
        public byte zn = 2;
        /// <summary>
        /// Диапазон измерения пера.
        /// </summary>
        public double MaxVar = 10000;
        /// <summary>
        /// Both flags are raised together by Set_MaxVal when a new scale maximum is accepted; the
        /// pair below does the same for Set_MinVal.
        /// </summary>
        public bool gistMaxVal_new = false;
        public bool grafMaxVal_new = false;
        /// <summary>
        /// Шкала максимальная.
        /// </summary>
        public double MaxVal = 9999;
        public bool gistMinVal_new = false;
        public bool grafMinVal_new = false;
        /// <summary>
        /// Шкала минимальная.
        /// </summary>
        public double MinVal = -9999;

        /// <summary>
        /// Число доступных уставок.
        /// </summary>
        [NonSerialized]
        public int MaxUstCount = 10;
        /// <summary>
        /// Уставки.
        /// </summary>
        public ArrayList Ust = new ArrayList();
        /// <summary>
        /// Число доступных трендов.
        /// </summary>
        [NonSerialized]
        public int MaxTrendCount = 10;
        /// <summary>
        /// Тренды.
        /// </summary>
        public ArrayList Trend = new ArrayList();

        /// <summary>
        /// Включение отображения пера.
        /// </summary>
        public byte GMode = 1;
        /// <summary>
        /// Raised by Set_GMode on every call, including a call that writes the same value.
        /// </summary>
        public bool GMode_new = false;

        /// <summary>
        /// Включение архивации пера.
        /// </summary>
        public byte ArchivationEnable = 1;
        /// <summary>
        /// Будем ли писать данные в базу данных для последующего архива.
        /// </summary>
        public byte DataToDB = 0;

        /// <summary>
        /// Период архивации.
        /// </summary>
        public TimeSpan Period = new TimeSpan(0, 0, 30);
        /// <summary>
        /// Период ускоренной архивации.
        /// </summary>
        public TimeSpan PeriodF = new TimeSpan(0, 0, 5);
        /// <summary>
        /// Время последней архивации.
        /// </summary>
        public DateTime LastSaveTime = DateTime.Now;

        /// <summary>
        /// Показывает началась ли отрисовка данной линии в графическом обьекте.
        /// </summary>
        [NonSerialized]
        public bool UstHiSeted = false;
        /// <summary>
        /// Показывает началась ли отрисовка данной линии в графическом обьекте.
        /// </summary>
        [NonSerialized]
        public bool UstLoSeted = false;

        /// <summary>
        /// Переменная перевода значения в пиксели для отрисовки на трендах.
        /// </summary>
        [NonSerialized]
        private float pValueOnPixel = 0;
        /// <summary>
        /// Переменная хранит координату x конца отрисованной линии.
        /// </summary>
        [NonSerialized]
        private int X = 0;
        /// <summary>
        /// Переменная хранит координату ux конца отрисованной линии. Используется для массива PV уставок.
        /// </summary>
        [NonSerialized]
        public int xold = 0;
        /// <summary>
        /// Переменная хранит координату x конца отрисованной линии. Используется для линий уставок.
        /// </summary>
        public int x1 = 0;
        /// <summary>
        /// Переменная хранит координату ux конца отрисованной линии. Используется для массива PV уставок.
        /// </summary>
        public int xold1 = 0;
        /// <summary>
        /// Переменная хранит координату uy конца отрисованной линии. Используется для массива PV уставок.
        /// </summary>
        public int yold1 = 0;
        /// <summary>
        /// Отрисовка текущего значения как первого.
        /// </summary>
        public bool FirstPoint = false;
        /// <summary>
        /// Для получения от графического обьекта ошибки отрисовки на температуре.
        /// </summary>
        public bool ErrPix = false;

        /// <summary>
        /// Переменная перевода значения в пиксели для отрисовки на графике.
        /// </summary>
        [NonSerialized]
        public float gValueOnPixel = 0;
        /// <summary>
        /// Переменная хранит координату y конца отрисованной линии.
        /// </summary>
        [NonSerialized]
        private int Y = 0;
        /// <summary>
        /// Переменная хранит координату uy конца отрисованной линии. Используется для массива гистограмм.
        /// </summary>
        [NonSerialized]
        public int yold = 0;

        /// <summary>
        /// Переменная хранит значение шкалы delta.
        /// </summary>
        private double pDelta = 0;
        /// <summary>
        /// Never set directly here: the Delta setter keeps it at Delta / 16, and Set_MaxVal or
        /// Set_MinVal set Delta to (MaxVal - MinVal) / 16, so dVal is the span divided by 256.
        /// Example: MaxVal 100 and MinVal 0 give Delta 6.25 and dVal 0.390625. Both stay 0 until
        /// one of those setters accepts a value.
        /// </summary>
        public double dVal = 0;
        /// <summary>
        /// Значения для отображения на графиках.
        /// </summary>
        public double LastPoint = -8000;
        /// <summary>
        /// Указывает на последний занесенный элемент в массив данных Data.
        /// </summary>
        public int DataIndex = -1;
        /// <summary>
        /// Ограничение количества данных для отрисовки.
        /// </summary>
        public int MaxDataCount = 40;
        /// <summary>
        /// Массив данных для отрисовки.
        /// </summary>
        public ArrayList Data = new ArrayList();
        /// <summary>
        /// Временный массив данных для отрисовки.
        /// </summary>
        public ArrayList TmpArray = new ArrayList();

        /// <summary>
        /// Связь с базой данных. Время последнего значения пера записанного в базу.
        /// </summary>
        public long IndexTBL = -1;

        /// <summary>
        /// Доступ к строке размерности пера.
        /// </summary>
        public string RazmStr
        {
            get
            {
                // Razm 255 is the marker for free text written by Set_RazmStr. Any other index
                // selects from RazmRus when ParentDevice.Language is 0 or from RazmEng when it is
                // 1; an index past the chosen table, or another Language value, falls back to the
                // stored text, which starts as °C. ParentDevice must be set unless Razm is 255.
                if(Razm == 255)
                {
                    return pRazmStr;
                }
                else if(ParentDevice.Language == 0 && Razm < Constants_Enums.RazmRus.Length)
                {
                    return Constants_Enums.RazmRus[Razm];
                }
                else if(ParentDevice.Language == 1 && Razm < Constants_Enums.RazmEng.Length)
                {
                    return Constants_Enums.RazmEng[Razm];
                }
                else
                {
                    return pRazmStr;
                }
            }
        }
      
        /// <summary>
        /// An index at or past the RazmRus length is clamped to its last entry, whatever Language
        /// is, rather than rejected. Razm_new is raised even when the value is unchanged.
        /// LoadSettings never passes 255 here; the free-text path goes through Set_RazmStr.
        /// </summary>
        public void Set_Razm(byte val)
        {
            if (val >= Constants_Enums.RazmRus.Length)
            {
                val = (byte)(Constants_Enums.RazmRus.Length - 1);
            }
            Razm = val;
            Razm_new = true;
        }
        public byte Get_Razm()
        {
            return Razm;
        }
        /// <summary>
        /// An empty string or a repeat of the stored text is ignored; text over 20 characters is
        /// cut to its first 20. Accepted text switches Razm to 255, so RazmStr returns it, and
        /// raises Razm_new. A null argument throws at the Length check.
        /// </summary>
        public void Set_RazmStr(string val)
        {
            if ((val != pRazmStr) && (val.Length > 0))
            {
                if (val.Length > 20)
                {
                    pRazmStr = val.Substring(0, 20);
                }
                else
                {
                    pRazmStr = val;
                }
                Razm = 255;
                Razm_new = true;
            }
        }
        public string Get_RazmStr()
        {
            return RazmStr;
        }

        /// <summary>
        /// Clamps to the last ColorList entry, stores the index and recolours wPen at once; a
        /// colour change raises no flag.
        /// </summary>
        public void Set_color(byte val)
        {
            if (val >= Constants_Enums.ColorList.Length)
            {
                val = (byte)(Constants_Enums.ColorList.Length - 1);
            }
            color = val;
            wPen.Color = Constants_Enums.ColorList[this.color];
        }
        public byte Get_color()
        {
            return color;
        }
        /// <summary>
        /// Reads the colour back from wPen, so it shows what the display pen currently uses.
        /// </summary>
        public Color Get_Color()
        {
            return wPen.Color;
        }
        /// <summary>
        /// The code treats r == 0 from StrToInt as a successful parse. Only 1 to 5 is accepted, and
        /// then both wPen.Width and width change. "3" sets both to 3, while "0", "6" or unparsable
        /// text leaves them as they were.
        /// </summary>
        public void Set_width(string val)
        {
            byte r;
            int r2 = 0;
            r2 = StrToInt(val, out r);
            if ((r2 > 0) && (r2 < 6) && (r == 0))
            {
                wPen.Width = r2;
                width = r2;
            }
        }
        public string Getstr_width()
        {
            return width.ToString();
        }
        /// <summary>
        /// Calc and Func.Function are updated together under the pen's lock; an empty string is
        /// ignored and both keep their old text. A null argument throws at the Length check.
        /// </summary>
        public void Set_Calc(string val)
        {
            lock (this)
            {
                if (val.Length > 0)
                {
                    Calc = val;
                    Func.Function = val;
                }
            }
        }
        public string Get_Calc()
        {
            return Calc;
        }

        /// <summary>
        /// Setter for the raw value that also derives the rest of the pen's live state. An equal
        /// write does nothing at all. On a change it records Direction, widens the extremes while
        /// State is 0, derives DiskrValue from DType, raises Value_new and gValue_new, refreshes
        /// the rounded tValue and resets LineState. The getter just returns pValue.
        /// </summary>
        public double cValue	// переопределение обычной функции для учета графики
        {
            get
            {
                return pValue;
            }
            set
            {
                if (pValue != value)
                {
                    // Direction is true for a rise and false for a fall; it keeps its last value
                    // while the reading is unchanged, since equal writes never reach here.
                    if (pValue > value)
                    {
                        Direction = false;
                    }
                    else
                    {
                        Direction = true;
                    }
                    pValue = value;
                    // Extremes track only while State is 0, so readings that arrive during an
                    // error never widen MaxValue or MinValue. Example: max 40, State 1 and value
                    // 55 leave the max at 40.
                    if (State == 0)
                    {
                        if (value > MaxValue) MaxValue = value; if (value < MinValue) MinValue = value;
                    }

                    // DType picks the rule for the derived level: 0 means any nonzero value, 1
                    // strictly positive, 2 strictly negative; any other DType leaves DiskrValue as
                    // it was. Example: -0.5 gives false under type 1 and true under types 0 and 2.
                    switch (DType)
                    {
                        case 0:
                            {
                                // Written as > 0 || < 0 rather than != 0, so NaN counts as false
                                // here.
                                if (value > 0 || value < 0)
                                {
                                    DiskrValue = true;
                                }
                                else
                                {
                                    DiskrValue = false;
                                }
                            }
                            break;

                        case 1:
                            {
                                if (value > 0)
                                {
                                    DiskrValue = true;
                                }
                                else
                                {
                                    DiskrValue = false;
                                }
                            }
                            break;

                        case 2:
                            {
                                if (value < 0)
                                {
                                    DiskrValue = true;
                                }
                                else
                                {
                                    DiskrValue = false;
                                }
                            }
                            break;
                    }

                    Value_new = true;
                    gValue_new = true;
                    // Math.Round with zn digits: zn 2 turns 12.3456 into 12.35, and tValue_new
                    // fires only if that differs from the stored tValue.
                    double val = Math.Round(value, zn);
                    if (val != tValue)
                    {
                        tValue = val;
                        tValue_new = true;
                    }
                    // LineState, inherited from NamesClass, is reset on every real change of the
                    // value.
                    LineState = 0;
                }
            }
        }

        /// <summary>
        /// Error state setter. Under the pen's lock, a changed State is mirrored into ErrorObject:
        /// its pValue becomes 1 for any nonzero State and 0 for State 0, and its own State is
        /// forced to 0. DataClass entries with Error set hand out ErrorObject through
        /// GetNamesObject, so they see this 0/1 value. Equal writes do nothing and raise no
        /// Error_new.
        /// </summary>
        public byte cError	// переопределение обычной функции для учета графики
        {
            get
            {
                return State;
            }
            set
            {
                lock (this)
                {
                    if (State != value)
                    {
                        State = value;
                        if (State > 0)
                        {
                            ErrorObject.pValue = 1;
                        }
                        else
                        {
                            ErrorObject.pValue = 0;
                        }
                        ErrorObject.State = 0;
                        Error_new = true;
                    }
                }
            }
        }

        /// <summary>
        /// 1, 3 and 99 have their own short texts; every other State, including 0, returns the
        /// generic error text, so a caller has to check State first if 0 must show nothing.
        /// </summary>
        public string GetError()
        {
            switch (State)
            {
                case 1:
                    return "-AL-";
                case 3:
                    return "Обрыв";
                case 99:
                    return "Связь";
                default:
                    return "Ошибка";
            }
        }

        /// <summary>
        /// Unlike most setters here, an out-of-range type falls back to 0 instead of the last list
        /// entry; no flag is raised.
        /// </summary>
        public void Set_DType(byte val)
        {
            if (val >= Constants_Enums.DTypeList.Length)
            {
                val = 0;
            }
            DType = val;
        }
        public byte Get_DType()
        {
            return DType;
        }
        public string Getstr_DType()
        {
            return Constants_Enums.DTypeList[DType];
        }

        /// <summary>
        /// Accepts 0 to 5 decimals. The value feeds the rounding of tValue in cValue, so a change
        /// shows only with the next change of the raw value.
        /// </summary>
        public void Set_zn(string val)
        {
            byte r;
            int r2 = 0;
            r2 = StrToInt(val, out r);
            if ((r2 >= 0) && (r2 < 6) && (r == 0))
            {
                zn = (byte)r2;
            }
        }
        public string Getstr_zn()
        {
            return zn.ToString();
        }

        /// <summary>
        /// Accepts 0 to 10000 inclusive; a negative, larger or unparsable entry leaves MaxVar as it
        /// was, and no flag is raised.
        /// </summary>
        public void Set_MaxVar(string val)
        {
            byte r;
            double r2 = 0;
            r2 = StrToFloat(val, out r);
            if ((r2 >= 0) && (r2 <= 10000) && (r == 0))
            {
                if (r2 != MaxVar)
                {
                    MaxVar = r2;
                }
            }
        }
        public string Getstr_MaxVar()
        {
            return MaxVar.ToString();
        }

        /// <summary>
        /// Accepts 0 to 5; anything else is ignored.
        /// </summary>
        public void Set_MaxSkip(string val)
        {
            byte r;
            int r2 = 0;
            r2 = StrToInt(val, out r);
            if ((r2 >= 0) && (r2 < 6) && (r == 0))
            {
                MaxSkip = (byte)r2;
            }
        }
        public string Getstr_MaxSkip()
        {
            return MaxSkip.ToString();
        }

        /// <summary>
        /// Parsed input is clamped into -9999.99..9999.99 first, so "20000" becomes 9999.99. It is
        /// then accepted only if the parse succeeded, it differs from MaxVal and it is above
        /// MinVal; on acceptance both redraw flags rise and Delta becomes span / 16. Example:
        /// MinVal -9999 and input "20000" store 9999.99 and give Delta 19998.99 / 16 = 1249.936875.
        /// </summary>
        public void Set_MaxVal(string val)
        {
            byte r;
            double r2 = 0;
            r2 = StrToFloat(val, out r);
            if (r2 <= -9999.99)
            {
                r2 = -9999.99;
            }
            if (r2 >= 9999.99)
            {
                r2 = 9999.99;
            }
            if (r == 0)
            {
                if (r2 != MaxVal)
                {
                    if (r2 > MinVal)
                    {
                        if ((r2 >= -9999.99) && (r2 <= 9999.99))
                        {
                            MaxVal = r2;
                            gistMaxVal_new = true;
                            grafMaxVal_new = true;
                            Delta = (MaxVal - MinVal) / 16;
                        }
                    }
                }
            }
        }
        public string Getstr_MaxVal()
        {
            return MaxVal.ToString();
        }

        /// <summary>
        /// Same rules as Set_MaxVal with the bound reversed: the new minimum must lie below the
        /// current MaxVal. Because each bound is checked against the other's current value, moving
        /// a scale up past its old maximum needs MaxVal first, and moving it down past its old
        /// minimum needs MinVal first.
        /// </summary>
        public void Set_MinVal(string val)
        {
            byte r;
            double r2 = 0;
            r2 = StrToFloat(val, out r);
            if (r2 <= -9999.99)
            {
                r2 = -9999.99;
            }
            if (r2 >= 9999.99)
            {
                r2 = 9999.99;
            }
            if (r == 0)
            {
                if (r2 != MinVal)
                {
                    if (r2 < MaxVal)
                    {
                        if ((r2 >= -9999.99) && (r2 <= 9999.99))
                        {
                            MinVal = r2;
                            gistMinVal_new = true;
                            grafMinVal_new = true;
                            Delta = (MaxVal - MinVal) / 16;
                        }
                    }
                }
            }
        }
        public string Getstr_MinVal()
        {
            return MinVal.ToString();
        }


        /// <summary>
        /// Clamps to the last OnOff entry and raises GMode_new on every call.
        /// </summary>
        public void Set_GMode(byte val)
        {
            if (val >= Constants_Enums.OnOff.Length)
            {
                val = (byte)(Constants_Enums.OnOff.Length - 1);
            }
            GMode = val;
            GMode_new = true;
        }
        public byte Get_GMode()
        {
            return GMode;
        }
        public string Getstr_GMode()
        {
            return Constants_Enums.OnOff[GMode];
        }

        /// <summary>
        /// A different value is clamped to the last OnOff entry and stored; an equal value is
        /// skipped. No change flag exists for this field.
        /// </summary>
        public void Set_ArchivationEnable(byte val)
        {
            if (val != ArchivationEnable)
            {
                if (val >= Constants_Enums.OnOff.Length)
                {
                    val = (byte)(Constants_Enums.OnOff.Length - 1);
                }
                ArchivationEnable = val;
            }
        }
        public byte Get_ArchivationEnable()
        {
            return ArchivationEnable;
        }
        public string Getstr_ArchivationEnable()
        {
            return Constants_Enums.OnOff[ArchivationEnable];
        }

        /// <summary>
        /// A zero or negative span is ignored, so when LoadSettings or LoadCOMSettings build a zero
        /// span from bad data the old period stays.
        /// </summary>
        public void Set_Period(TimeSpan val)
        {
            if (val.TotalSeconds > 0)
            {
                Period = val;
            }
        }
        public TimeSpan Get_Period()
        {
            return Period;
        }
        /// <summary>
        /// Builds hh:mm:ss from the Hours, Minutes and Seconds parts, padding each one below 10
        /// with a leading zero: the default 30 s gives 00:00:30 and 1 h 5 min gives 01:05:00.
        /// </summary>
        public string Getstr_Period()
        {
            string ret = "";
            if (Period.Hours < 10)
            {
                ret = ret + "0" + Period.Hours.ToString() + ":";
            }
            else
            {
                ret = ret + Period.Hours.ToString() + ":";
            }
            if (Period.Minutes < 10)
            {
                ret = ret + "0" + Period.Minutes.ToString() + ":";
            }
            else
            {
                ret = ret + Period.Minutes.ToString() + ":";
            }
            if (Period.Seconds < 10)
            {
                ret = ret + "0" + Period.Seconds.ToString();
            }
            else
            {
                ret = ret + Period.Seconds.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Same rule as Set_Period, for the faster period.
        /// </summary>
        public void Set_PeriodF(TimeSpan val)
        {
            if (val.TotalSeconds > 0)
            {
                PeriodF = val;
            }
        }
        public TimeSpan Get_PeriodF()
        {
            return PeriodF;
        }
        /// <summary>
        /// Same format as Getstr_Period; the default 5 s gives 00:00:05.
        /// </summary>
        public string Getstr_PeriodF()
        {
            string ret = "";
            if (PeriodF.Hours < 10)
            {
                ret = ret + "0" + PeriodF.Hours.ToString() + ":";
            }
            else
            {
                ret = ret + PeriodF.Hours.ToString() + ":";
            }
            if (PeriodF.Minutes < 10)
            {
                ret = ret + "0" + PeriodF.Minutes.ToString() + ":";
            }
            else
            {
                ret = ret + PeriodF.Minutes.ToString() + ":";
            }
            if (PeriodF.Seconds < 10)
            {
                ret = ret + "0" + PeriodF.Seconds.ToString();
            }
            else
            {
                ret = ret + PeriodF.Seconds.ToString();
            }
            return ret;
        }

        /// <summary>
        /// Clamps to the last DataToDB list entry; the stored value selects what ValToDB returns.
        /// </summary>
        public void Set_DataToDB(byte val)
        {
            if (val >= Constants_Enums.DataToDB.Length)
            {
                val = (byte)(Constants_Enums.DataToDB.Length - 1);
            }
            DataToDB = val;
        }
        public byte Get_DataToDB()
        {
            return DataToDB;
        }
        public string Getstr_DataToDB()
        {
            return Constants_Enums.DataToDB[DataToDB];
        }

        /// <summary>
        /// Данные для записи в базу.
        /// </summary>
        public float ValToDB
        {
            set
            {
            }
            get
            {
                // DataToDB chooses what goes to the database: 0 the raw value, 1 the period
                // minimum, 2 the period maximum, 3 the period average EqalValOnPer / EqalValCount.
                // Modes 1 to 3 return -11111 when pErrOnPer is nonzero, mode 3 returns 0 when no
                // samples were counted, and any other mode returns 0. Example: a sum of 105 over 4
                // samples in mode 3 gives 26.25.
                switch (DataToDB)
                {
                    case 0: return (float)pValue;
                    case 1: { if (pErrOnPer != 0) return -11111; return (float)MinValOnPer; }
                    case 2: { if (pErrOnPer != 0) return -11111; return (float)MaxValOnPer; }
                    case 3:
                        {
                            if (pErrOnPer != 0) return -11111;
                            float val = 0;
                            if (EqalValCount > 0)
                            {
                                val = (float)(EqalValOnPer / EqalValCount);
                            }
                            return val;
                        }
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// Доступ к переменной занчения перевода в пиксели для отрисовки.
        /// </summary>
        public float ValueOnPixel
        {
            set
            {
                // Negative factors are stored as 0, so the value is never below zero.
                if (value < 0) value = 0;
                pValueOnPixel = value;
            }
            get { return pValueOnPixel; }
        }
        /// <summary>
        /// Доступ к переменной занчения x конца отрисованной линии для отрисовки.
        /// </summary>
        public int x
        {
            set
            {
                // Negative coordinates are stored as 0; y below does the same.
                if (value < 0) value = 0;
                X = value;
            }
            get { return X; }
        }
        /// <summary>
        /// Доступ к переменной занчения y конца отрисованной линии для отрисовки.
        /// </summary>
        public int y
        {
            set
            {
                if (value < 0) value = 0;
                Y = value;
            }
            get { return Y; }
        }
        /// <summary>
        /// Доступ к переменной занчения шкалы delta.
        /// </summary>
        public double Delta
        {
            get
            {
                return pDelta;
            }
            set
            {
                // Setting Delta also recomputes dVal as Delta / 16, so the two stay in step; in
                // this file Set_MaxVal and Set_MinVal are the writers.
                pDelta = value;
                dVal = pDelta / 16;
            }
        }
        /// <summary>
        /// Добавлять данные для отрисовки.
        /// </summary>
        public void AddData(int i, int j)
        {
            // Negative i or j adds nothing. i counts peripherals first and then pens, and j picks
            // a channel or a pen slot, as the DataClass constructor resolves them; an index past
            // every list still adds an entry that links nothing. TrimToSize keeps capacity equal
            // to Count.
            lock (this)
            {
                if ((j < 0) || (i < 0)) return;
                Data.Add(new PenClass.DataClass(i, j, ParentDevice));
                Data.TrimToSize();
            }
        }
        /// <summary>
        /// Удалить данные для отрисовки по индексу.
        /// </summary>
        public void RemoveDataAt(int index)
        {
           // Under the pen's lock the entry is flagged Deleted and then removed from Data; an
           // index at or past Count returns without change.
           lock(this)
           {
              if (index >= Data.Count) return;
              ((DataClass)Data[index]).Deleted = true;
              Data.RemoveAt(index);
           }
        }

        /// <summary>
        /// Добавление уставки.
        /// </summary>
        public void AddUst(string need)
        {
            byte i, res;
            string str;
            int index = 0, j;
            // Under Ust.SyncRoot the new entry gets the first free name "Уставка N" counting from
            // N = Count + 1, an Index one above the highest existing Index (0 for an empty list),
            // and one ProfileValues entry per device profile. Example: entries "Уставка 2" and
            // "Уставка 3" hold Index 4 and 7; N = 3 is taken, so the new one is "Уставка 4" with
            // Index 8.
            lock (Ust.SyncRoot)
            {
                res = 1;
                index = -1;
                i = (byte)(Ust.Count + 1);
                str = "Уставка " + i.ToString();
                // The scan restarts after each clash, because the raised number may match a name
                // already passed earlier in the list.
                while (res == 1)
                {
                    res = 0;
                    foreach (UstClass us in Ust)
                    {
                        if (us.Name == str)
                        {
                            i++;
                            str = "Уставка " + i.ToString();
                            res = 1;
                            break;
                        }
                    }
                }
                // Taking max + 1 instead of Count keeps Index unique after deletions; gaps are not
                // reused. SaveSettings names the entry's folder Settings\<Index>, so this number
                // is also its folder on disk.
                foreach (UstClass us in Ust)
                {
                    if (us.Index > index) index = us.Index;
                }
                index++;
                j = Ust.Add(new UstClass(this, str));
                ((UstClass)Ust[j]).Index = index;
                // Each device profile gets a ProfileValClass holding the entry's current Value, 80
                // for a new entry; profiles added to the device later are not filled in here.
                foreach (ProfileClass prof in ParentDevice.Profile)
                {
                    ((UstClass)Ust[j]).ProfileValues.Add(new ProfileValClass(prof, ((UstClass)Ust[j]), ((UstClass)Ust[j]).Value));
                }
                Ust.TrimToSize();
            }
        }

        /// <summary>
        /// Добавление тренда.
        /// </summary>
        public void AddTrend(string need)
        {
            byte i, res;
            string str;
            int index = 0, j;
            // Same naming and numbering scheme as AddUst under Trend.SyncRoot, with the base name
            // "Тренд N" and per-profile values seeded from the Trend default Value of 10.
            lock (Trend.SyncRoot)
            {
                res = 1;
                index = -1;
                i = (byte)(Trend.Count + 1);
                str = "Тренд " + i.ToString();
                while (res == 1)
                {
                    res = 0;
                    foreach (TrendClass tn in Trend)
                    {
                        if (tn.Name == str)
                        {
                            i++;
                            str = "Тренд " + i.ToString();
                            res = 1;
                            break;
                        }
                    }
                }
                foreach (TrendClass us in Trend)
                {
                    if (us.Index > index) index = us.Index;
                }
                index++;
                j = Trend.Add(new TrendClass(this, str));
                ((TrendClass)Trend[j]).Index = index;
                foreach (ProfileClass prof in ParentDevice.Profile)
                {
                    ((TrendClass)Trend[j]).ProfileValues.Add(new ProfileValClass(prof, ((TrendClass)Trend[j]), ((TrendClass)Trend[j]).Value));
                }
                Trend.TrimToSize();
            }
        }

        /// <summary>
        /// Удалить перо.
        /// </summary>
        public void SetDeleted()
        {
            // Inside the pen's lock, each list is handled under its own SyncRoot: every Ust, Trend
            // and Data entry is flagged Deleted and the list emptied, and ErrorObject is flagged
            // as well. Files on disk stay; DeleteSettings removes them.
            lock (this)
            {
                Deleted = true;
                lock (Ust.SyncRoot)
                {
                    foreach (NamesClass us in Ust)
                    {
                        us.Deleted = true;
                    }
                    Ust.Clear();
                }
                lock (Trend.SyncRoot)
                {
                    foreach (NamesClass us in Trend)
                    {
                        us.Deleted = true;
                    }
                    Trend.Clear();
                }
                lock (Data.SyncRoot)
                {
                    foreach (NamesClass us in Data)
                    {
                        us.Deleted = true;
                    }
                    Data.Clear();
                }
                ErrorObject.Deleted = true;
            }
        }

        /// <summary>
        /// Загрузка настроек пера и его уставок.
        /// </summary>
        public bool LoadSettings()
        {
            string str = "";
            StreamReader sr = null;
            byte r = 0, r2 = 0;
            byte Count = 0;
            int MassIndex = 0, j;
            string[] Strings;
            ArrayList MassInt = new ArrayList();
            // The pen's folder is <PrjName>\Pens\<Index>, so Index must already hold the right
            // number before loading.
            string RazmDir = ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            bool ret = true;
            try
            {
                // A missing folder returns false without an error event; a folder without the pen
                // file reports one and returns false. Both leave every field untouched.
                if (!Directory.Exists(RazmDir)) return false;
                if (!File.Exists(RazmDir + "\\Pen.selvetix"))
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл пера не найден. Загрузка настроек невозможна.", 0));
                    return false;
                }
                sr = new StreamReader(RazmDir + "\\Pen.selvetix");

                // Lines are read in exactly the order SaveSettings writes them: name, Razm, Razm
                // text, color, width, Calc, DType, zn, MaxVal, MinVal, GMode, ArchivationEnable,
                // period hours, minutes and seconds, the same three for PeriodF, DataToDB, MaxVar,
                // MaxSkip. Adding or dropping a line in either method shifts every later field.
                Set_Name(sr.ReadLine());

                str = sr.ReadLine();
                // The Razm line decides what the next line means: 255 is not passed to Set_Razm
                // and instead makes the following line the free text through Set_RazmStr; any
                // other value leaves that line unused. The line is always read, so later fields
                // stay aligned.
                r2 = StrToByte(str, out r);
                if (r == 0)
                {
                    if (r2 < 255)
                    {
                        Set_Razm(r2);
                    }
                }
                str = sr.ReadLine();
                if (r2 == 255) Set_RazmStr(str);

                str = sr.ReadLine();
                r2 = StrToByte(str, out r);
                if (r == 0)
                {
                    Set_color(r2);
                }
                // String fields go straight to their setters, which parse and range-check them;
                // byte fields are parsed here and skipped when the parse fails, so a bad line
                // keeps the current value.
                Set_width(sr.ReadLine());
                Set_Calc(sr.ReadLine());

                str = sr.ReadLine();
                r2 = StrToByte(str, out r);
                if (r == 0)	Set_DType(r2);
                Set_zn(sr.ReadLine());
                // Max is applied before min, each checked against the other's current value. From
                // the defaults 9999 and -9999 any saved pair inside that range loads. A pen
                // currently scaled 500..1000 reloading a saved 0..100 rejects max 100, which is
                // not above 500, then accepts min 0, ending at 0..1000.
                Set_MaxVal(sr.ReadLine());
                Set_MinVal(sr.ReadLine());
                str = sr.ReadLine();
                r2 = StrToByte(str, out r);
                if (r == 0)
                {
                    Set_GMode(r2);
                }

                str = sr.ReadLine();
                r2 = StrToByte(str, out r);
                if (r == 0)
                {
                    Set_ArchivationEnable(r2);
                }

                str = sr.ReadLine();
                int p1 = StrToInt(str, out r);
                if (r != 0) p1 = 0;
                str = sr.ReadLine();
                int p2 = StrToInt(str, out r);
                if (r != 0) p2 = 0;
                str = sr.ReadLine();
                int p3 = StrToInt(str, out r);
                if (r != 0) p3 = 0;
                Set_Period(new TimeSpan(p1, p2, p3));
                str = sr.ReadLine();
                p1 = StrToInt(str, out r);
                if (r != 0) p1 = 0;
                str = sr.ReadLine();
                p2 = StrToInt(str, out r);
                if (r != 0) p2 = 0;
                str = sr.ReadLine();
                p3 = StrToInt(str, out r);
                if (r != 0) p3 = 0;
                Set_PeriodF(new TimeSpan(p1, p2, p3));

                str = sr.ReadLine();
                r2 = StrToByte(str, out r);
                if (r == 0) Set_DataToDB(r2);
                Set_MaxVar(sr.ReadLine());
                Set_MaxSkip(sr.ReadLine());

                // Ust entries are rebuilt from the subfolders of Settings. Each folder name that
                // parses as an integer is collected, the numbers are sorted, and for each one
                // AddUst makes an entry whose Index is then overwritten with the folder number
                // before that entry's LoadSettings reads its folder. Non-numeric folders are
                // skipped; without a Settings folder the list stays empty.
                Ust.Clear();
                if (Directory.Exists(ParentDevice.PrjName + "\\Pens\\" + Index.ToString() + "\\Settings"))
                {
                    Strings = Directory.GetDirectories(ParentDevice.PrjName + "\\Pens\\" + Index.ToString() + "\\Settings");
                    Count = (byte)Strings.Length;
                    lock (Ust.SyncRoot)
                    {
                        if (Count > 0)
                        {
                            MassInt.Clear();
                            for (int i = 0; i < Count; i++)
                            {
                                // Only the last path segment, the folder name, is parsed.
                                MassIndex = Strings[i].LastIndexOf(Path.DirectorySeparatorChar);
                                if (Strings[i].Length > (MassIndex + 1))
                                {
                                    Strings[i] = Strings[i].Substring(MassIndex + 1);
                                }
                                str = Strings[i];
                                j = StrToInt(str, out r);
                                if (r == 0)
                                {
                                    MassInt.Add(j);
                                }
                            }

                            // ArrayList.Sort compares the boxed ints numerically, so folder 10
                            // follows 9 rather than 1.
                            MassInt.Sort();

                            foreach (int ij in MassInt)
                            {
                                // AddUst takes Ust.SyncRoot again on the same thread; C# lock is
                                // reentrant, so this does not block. The Index AddUst assigns is
                                // replaced on the next line.
                                AddUst("0");
                                ((UstClass)Ust[Ust.Count - 1]).Index = ij;
                                ((UstClass)Ust[Ust.Count - 1]).LoadSettings();
                            }
                        }
                    }
                }

                // Trend entries are rebuilt the same way from the numeric subfolders of Trends.
                Trend.Clear();
                if (Directory.Exists(ParentDevice.PrjName + "\\Pens\\" + Index.ToString() + "\\Trends"))
                {
                    Strings = Directory.GetDirectories(ParentDevice.PrjName + "\\Pens\\" + Index.ToString() + "\\Trends");
                    Count = (byte)Strings.Length;
                    lock (Trend.SyncRoot)
                    {
                        if (Count > 0)
                        {
                            MassInt.Clear();
                            for (int i = 0; i < Count; i++)
                            {
                                MassIndex = Strings[i].LastIndexOf(Path.DirectorySeparatorChar);
                                if (Strings[i].Length > (MassIndex + 1))
                                {
                                    Strings[i] = Strings[i].Substring(MassIndex + 1);
                                }
                                str = Strings[i];
                                j = StrToInt(str, out r);
                                if (r == 0)
                                {
                                    MassInt.Add(j);
                                }
                            }

                            MassInt.Sort();

                            foreach (int ij in MassInt)
                            {
                                AddTrend("0");
                                ((TrendClass)Trend[Trend.Count - 1]).Index = ij;
                                ((TrendClass)Trend[Trend.Count - 1]).LoadSettings();
                            }
                            MassInt.Clear();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is reported with the pen's name and turns the result false; fields
                // applied before it keep their new values, later ones keep their old ones, and the
                // Ust and Trend lists may be only partly rebuilt.
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров пера " + Name + "." + e.Message, 0));
                ret = false;
            }
            finally
            {
                // The reader is closed whether loading finished or threw.
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Загрузка данных настроек для прорисовки пера.
        /// </summary>
        public bool LoadDataSettings()
        {
            // Rebuilds Data from the numbered subfolders of PenData. Names are matched against 0,
            // 1, 2 ... up to the folder count minus one, so entries load in numeric order and a
            // name outside that run is never reached: with folders 0, 1 and 5, only 0 and 1 load.
            // Returns false when PenData is missing or an exception occurs.
            byte Count = 0;
            byte i = 0;
            int MassIndex = 0;
            string[] Strings;
            string PenDir = ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            bool ret = true;
            try
            {
                // Without PenData the method returns before Data or Func is touched.
                if (!Directory.Exists(PenDir + "\\PenData")) return false;

                Data.Clear();

                Func.ClrParam();

                if (Directory.Exists(PenDir + "\\PenData"))
                {
                    Strings = Directory.GetDirectories(PenDir + "\\PenData");
                    Count = (byte)Strings.Length;
                    lock (Data.SyncRoot)
                    {
                        if (Count > 0)
                        {
                            for (int ii = 0; ii < Count; ii++)
                            {
                                MassIndex = Strings[ii].LastIndexOf(Path.DirectorySeparatorChar);
                                if (Strings[ii].Length > (MassIndex + 1))
                                {
                                    Strings[ii] = Strings[ii].Substring(MassIndex + 1);
                                }
                            }
                            for (; i < Count; i++)
                            {
                                for (int ii = 0; ii < Count; ii++)
                                {
                                    if (i.ToString() == Strings[ii])
                                    {
                                        // Each entry gets ParentDevice before its LoadSettings
                                        // runs, since the lookups inside search ParentDevice's
                                        // lists.
                                        Data.Add(new DataClass());
                                        ((DataClass)Data[Data.Count - 1]).ParentDevice = ParentDevice;
                                        ((DataClass)Data[Data.Count - 1]).LoadSettings(PenDir + "\\PenData\\" + Strings[ii]);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                Data.TrimToSize();
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров данных пера " + Name + "." + e.Message, 0));
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Загрузка настроек пера и его уставок из СОМ канала.
        /// </summary>
        public unsafe int LoadCOMSettings()
        {
            // Reads the pen from the device over the serial link. The result counts failed reads
            // plus what each Ust and Trend entry reports; it is 1 when the port cannot be opened
            // or the first write fails, and int.MaxValue after an exception. A field whose read
            // fails keeps its old value.
            int Err = 0;
            int inti = 0;
            double df = 0;
            byte outc;
            string tmp = "00";
            string rd;
            try
            {
                // The port is opened only when oCOM.stop is set, using the device's configured
                // port and speed.
                if (ParentDevice.oCOM.stop)
                {
                    if (ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate], 1000) == false) // если порт закрыт
                    {
                        return 1;
                    }
                }

                // The pen number sent to the device is Index + 1, turned into text by HexToStr;
                // pen Index 0 is sent as number 1.
                outc = (byte)(this.Index + 1);
                ParentDevice.oCOM.HexToStr(&outc, ref tmp, 1);
                // This fixed write is sent first; if it fails nothing is read.
                if (Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;000000;01;") == false)
                {
                    return 1;
                }

                // Every request is rd plus a four-character field code and ';'. Each code must
                // match the one SaveCOMSettings writes under ";38;" for the same field, e.g. 0007
                // for MaxVal and 0008 for MinVal.
                rd = ":" + ParentDevice.DevAddress.ToString() + ";37;" + tmp;
                // The name read has no success result and is applied whatever text comes back.
                Set_Name(Threads.intCOM_thread.ReadStrParameters(rd + "0001;"));

                if (Threads.intCOM_thread.ReadParameters(rd + "0002;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // The (byte) cast keeps the low 8 bits, so a reply of 300 becomes 44 before
                    // Set_Razm clamps it.
                    Set_Razm((byte)inti);
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "0003;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    Set_color((byte)inti);
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "0004;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // Written straight to width, without the 1..5 check; wPen keeps its current
                    // width until Set_width runs.
                    width = (byte)inti;
                }

                // Set_Calc keeps Func.Function in step and ignores an empty reply.
                Set_Calc(Threads.intCOM_thread.ReadStrParameters(rd + "0005;"));

                if (Threads.intCOM_thread.ReadParameters(rd + "0006;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // Written straight to zn, without Set_zn's 0..5 check.
                    zn = (byte)inti;
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "0010;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // MaxVar goes through Set_MaxVar as text, so its 0..10000 check applies.
                    Set_MaxVar(df.ToString());
                }
                if (Threads.intCOM_thread.ReadParameters(rd + "0011;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // Written straight to MaxSkip, without Set_MaxSkip's 0..5 check.
                    MaxSkip = (byte)inti;
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "0007;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // Through Set_MaxVal and Set_MinVal, as when loading from a file: max before
                    // min, the clamping, the max > min rule, the redraw flags and Delta.
                    Set_MaxVal(df.ToString());
                }
                if (Threads.intCOM_thread.ReadParameters(rd + "0008;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    Set_MinVal(df.ToString());
                }
                if (Threads.intCOM_thread.ReadParameters(rd + "0009;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // Going through Set_GMode clamps the value and raises GMode_new.
                    Set_GMode((byte)inti);
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "000C;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    Set_ArchivationEnable((byte)inti);
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "000D;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    // Periods arrive as seconds in df; the int cast drops the fraction, so 30.7
                    // becomes 30 s, and anything below 1 leaves the period unchanged through
                    // Set_Period.
                    Set_Period(new TimeSpan(0, 0, (int)(df)));
                }
                if (Threads.intCOM_thread.ReadParameters(rd + "000E;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    Set_PeriodF(new TimeSpan(0, 0, (int)(df)));
                }

                if (Threads.intCOM_thread.ReadParameters(rd + "000F;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    Set_DataToDB((byte)inti);
                }

                // The Ust list is rebuilt from the count read under code 000A; entries get Index 0
                // to count - 1, and each one's LoadCOMSettings adds its failures to Err. A failed
                // count read leaves the list empty.
                Ust.Clear();

                int count = 0;
                if (Threads.intCOM_thread.ReadParameters(rd + "000A;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    count = inti;
                }
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        AddUst("0");
                        ((UstClass)this.Ust[this.Ust.Count - 1]).Index = i;
                        Err += ((UstClass)this.Ust[this.Ust.Count - 1]).LoadCOMSettings();
                    }
                }
                // Trend entries follow under code 000B in the same way.
                Trend.Clear();
                int count2 = 0;
                if (Threads.intCOM_thread.ReadParameters(rd + "000B;", ref inti, ref df) == false)
                {
                    Err++;
                }
                else
                {
                    count2 = inti;
                }
                if (count2 > 0)
                {
                    for (int i = 0; i < count2; i++)
                    {
                        AddTrend("0");
                        ((TrendClass)this.Trend[this.Trend.Count - 1]).Index = i;
                        Err += ((TrendClass)this.Trend[this.Trend.Count - 1]).LoadCOMSettings();
                    }
                }
                // Failures are reported once, with their total, through SetErrorWrEvent.
                if (Err > 0)
                {
                    Constants_Enums.SetErrorWrEvent(this, new ErrorEventArgs("Ошибка загр. параметров пера " + Name + ":" + Err.ToString(), 0));
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров канала " + Name + "." + e.Message, 0));
                // int.MaxValue marks an exception, distinct from any count of failed fields.
                Err = int.MaxValue;
            }

            return Err;
        }

        /// <summary>
        /// Сохранение настроек пера и его уставок в СОМ канал.
        /// </summary>
        public unsafe int SaveCOMSettings()
        {
            // Writes the pen to the device under the same field codes LoadCOMSettings reads, then
            // each Ust and Trend entry. Each failed write is reported through SendError and
            // counted; the result is that count plus the children's results, 1 when the port or
            // the first write fails, and one more on an exception.
            int Err = 0;
            float fl;
            byte cb;
            string str = "", tmp = "00", cmd;
            if (ParentDevice.oCOM.stop)
            {
                if (ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate], 1000) == false) // если порт закрыт
                {
                    return 1;
                }
            }

            cb = (byte)(Index + 1);
            // The same pen number, Index + 1, that LoadCOMSettings uses.
            ParentDevice.oCOM.HexToStr(&cb, ref tmp, 1);

            try
            {
                if (Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString() + ";38;000000;01;") == false)
                {
                    return 1;
                }

                // Name and Calc go out as plain text between the separators; the other fields are
                // encoded by HexToStr.
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0001;" + Name + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера: Имя - " + Name);
                    Err++;
                }

                cb = Razm;
                // HexToStr gets a pointer to the value's bytes and their count: 1 for byte fields,
                // 4 for floats; str is overwritten by each call.
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0002;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": размерность " + str);
                    Err++;
                }
                cb = color;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0003;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": цвет " + str);
                    Err++;
                }
                cb = (byte)width;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0004;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": толщина " + str);
                    Err++;
                }
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0005;" + Calc + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": формула " + Calc);
                    Err++;
                }

                // Doubles are narrowed to float before encoding, so the device receives the
                // nearest float; 9999.99, for example, is not sent exactly.
                fl = (float)MaxVar;
                ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0010;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": макс. изм. значения " + str);
                    Err++;
                }

                cb = MaxSkip;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0011;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": макс. число пропущенных " + str);
                    Err++;
                }
                cb = zn;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0006;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": кол-во знаков " + str);
                    Err++;
                }
                fl = (float)MaxVal;
                ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0007;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": шкала макс. " + str);
                    Err++;
                }
                fl = (float)MinVal;
                ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0008;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": шкала мин. " + str);
                    Err++;
                }
                cb = GMode;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "0009;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": вкл.выкл. пера " + str);
                    Err++;
                }
                cb = ArchivationEnable;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "000C;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": архивация пера " + str);
                    Err++;
                }
                // Periods go out as total seconds, the unit LoadCOMSettings reads back.
                fl = (float)Period.TotalSeconds;
                ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "000D;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": период " + str);
                    Err++;
                }
                fl = (float)PeriodF.TotalSeconds;
                ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "000E;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": ускор. период " + str);
                    Err++;
                }
                cb = DataToDB;
                ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                cmd = ":" + ParentDevice.DevAddress.ToString() + ";38;" + tmp + "000F;" + str + ";";
                if (Threads.intCOM_thread.WriteParameters(cmd) == false)
                {
                    ParentDevice.SendError("Ошибка записи пера " + Name + ": тип арх. данных " + str);
                    Err++;
                }

                // Child entries are written under their list's SyncRoot, Ust first, then Trend.
                lock (Ust.SyncRoot)
                {
                    for (int i = 0; i < Ust.Count; i++)
                    {
                        Err += ((UstClass)Ust[i]).SaveCOMSettings();
                    }
                }

                lock (Trend.SyncRoot)
                {
                    for (int i = 0; i < Trend.Count; i++)
                    {
                        Err += ((TrendClass)Trend[i]).SaveCOMSettings();
                    }
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров пера " + Name + "." + e.Message, 0));
                Err++;
            }
            return Err;
        }

        /// <summary>
        /// Сохранение настроек пера и его уставок.
        /// </summary>
        public bool SaveSettings(bool Allsettings)
        {
            // Writes the pen file in the order LoadSettings reads it, then replaces PenData, and
            // with Allsettings also lets each Ust and Trend entry write its own folder. Returns
            // false after any exception, which is reported.
            byte i = 0;
            StreamWriter sw = null;
            string PenDir = ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            bool ret = true;
            try
            {
                if (!Directory.Exists(PenDir))
                {
                    Directory.CreateDirectory(PenDir);
                }
                // The false argument opens the file for overwrite, so the new lines replace the
                // old file.
                sw = new StreamWriter(PenDir + "\\Pen.selvetix",false);

                sw.WriteLine(Name);
                sw.WriteLine(Razm.ToString());
                // RazmStr is the resolved text, not pRazmStr: for a table entry this line holds
                // the table text, which LoadSettings ignores unless the Razm line is 255.
                sw.WriteLine(RazmStr);
                sw.WriteLine(color.ToString());
                sw.WriteLine(width.ToString());
                sw.WriteLine(Calc);
                sw.WriteLine(DType.ToString());
                sw.WriteLine(zn.ToString());
                sw.WriteLine(MaxVal.ToString());
                sw.WriteLine(MinVal.ToString());
                sw.WriteLine(GMode.ToString());
                sw.WriteLine(ArchivationEnable.ToString());
                // Only the Hours, Minutes and Seconds parts are stored, the three parts
                // LoadSettings reassembles.
                sw.WriteLine(Period.Hours.ToString());
                sw.WriteLine(Period.Minutes.ToString());
                sw.WriteLine(Period.Seconds.ToString());
                sw.WriteLine(PeriodF.Hours.ToString());
                sw.WriteLine(PeriodF.Minutes.ToString());
                sw.WriteLine(PeriodF.Seconds.ToString());
                sw.WriteLine(DataToDB.ToString());
                sw.WriteLine(MaxVar.ToString());
                sw.WriteLine(MaxSkip.ToString());
                // PenData is deleted and recreated, so only the current entries exist on disk
                // afterwards; they are saved as folders 0, 1, 2 ... in list order, which is the
                // run LoadDataSettings walks.
                PenDir = ParentDevice.PrjName + "\\Pens\\" + Index.ToString() + "\\PenData";
                if (Directory.Exists(PenDir))
                {
                    Directory.Delete(PenDir, true); // удаляем каталог со всем содержимым
                }

                Directory.CreateDirectory(PenDir); // создаем каталог
                lock (Data.SyncRoot)
                {
                    foreach (DataClass dt in Data)
                    {
                        dt.SaveSettings(PenDir + "\\" + i.ToString());
                        i++;
                    }
                }
                // With Allsettings false only the pen file and PenData change; Ust and Trend
                // folders on disk keep their earlier contents.
                if (Allsettings)
                {
                    lock (Ust.SyncRoot)
                    {
                        for (int i2 = 0; i2 < Ust.Count; i2++)
                        {
                            ((UstClass)Ust[i2]).SaveSettings();
                        }
                    }

                    lock (Trend.SyncRoot)
                    {
                        for (int i2 = 0; i2 < Trend.Count; i2++)
                        {
                            ((TrendClass)Trend[i2]).SaveSettings();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров пера " + Name + "." + e.Message, 0));
                ret = false;
            }
            finally
            {
                // The writer is flushed and closed whether saving finished or threw.
                if (sw != null)
                {
                    sw.Flush();
                    sw.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Removes the pen's folder together with its Settings, Trends and PenData subfolders; a
        /// failure is reported, not thrown.
        /// </summary>
        public void DeleteSettings()
        {
            string PenDir = ParentDevice.PrjName + "\\Pens\\" + Index.ToString();
            try
            {
                if (Directory.Exists(PenDir))
                {
                    Directory.Delete(PenDir, true); // на случай если удаление произошло в рабочем состоянии
                }
            }
            catch (Exception ex)
            {
                Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров пера " + Name + "." + ex.Message, 0));
            }
        }

        /// <summary>
        /// Copies configuration from this pen into Dest: Razm and its text, Calc through Set_Calc
        /// so Dest.Func follows, DType, zn, ranges, scale, modes and periods. Name, color, width
        /// and Index are not copied. The scale fields are assigned directly, so Dest's Delta and
        /// redraw flags are not updated.
        /// </summary>
        public void CopyTo(PenClass Dest)
        {
            Dest.Razm = this.Razm;
            Dest.pRazmStr = this.pRazmStr;
            Dest.Set_Calc(Calc);
            Dest.DType = DType;
            Dest.zn = this.zn;
            Dest.MaxVar = this.MaxVar;
            Dest.MaxSkip = this.MaxSkip;
            Dest.MaxVal = this.MaxVal;
            Dest.MinVal = this.MinVal;
            Dest.GMode = this.GMode;
            Dest.ArchivationEnable = this.ArchivationEnable;
            Dest.Period = this.Period;
            Dest.PeriodF = this.PeriodF;
            Dest.DataToDB = this.DataToDB;
            // Dest's current Ust entries are flagged Deleted and their folders removed before its
            // list is cleared.
            foreach (UstClass us in Dest.Ust)
            {
                us.Deleted = true;
                us.DeleteSettings();
            }
            lock (Dest.Ust.SyncRoot)
            {
                Dest.Ust.Clear();
                // Copies up to this pen's MaxUstCount entries and drops the rest, so 12 entries
                // with a limit of 10 leave 10. Each copy is made by Dest.AddUst, so it gets Index
                // 0, 1, 2 ... in the freshly cleared list and profile values seeded from the
                // default Value, then takes the source's name, Value, Gister, Type, Cost, Major
                // and TimeOut; the source's profile values are not copied.
                foreach (UstClass us in this.Ust)
                {
                    if (Dest.Ust.Count < MaxUstCount)
                    {
                        Dest.AddUst("");
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Set_Name(us.Name);
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Value = us.Value;
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Gister = us.Gister;
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Type = us.Type;
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Cost = us.Cost;
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Major = us.Major;
                        ((UstClass)Dest.Ust[Dest.Ust.Count - 1]).Set_TimeOut(us.TimeOut.ToString());
                    }
                }
            }
            // Dest's Trend entries go the same way: flagged, folders removed and list cleared,
            // then up to MaxTrendCount copies carrying name, Value, Type and TimeTrend.
            foreach (TrendClass us in Dest.Trend)
            {
                us.Deleted = true;
                us.DeleteSettings();
            }
            lock (Dest.Trend.SyncRoot)
            {
                Dest.Trend.Clear();
                foreach (TrendClass us in Trend)
                {
                    if (Dest.Trend.Count < MaxTrendCount)
                    {
                        Dest.AddTrend("");
                        ((TrendClass)Dest.Trend[Dest.Trend.Count - 1]).Set_Name(us.Name);
                        ((TrendClass)Dest.Trend[Dest.Trend.Count - 1]).Value = us.Value;
                        ((TrendClass)Dest.Trend[Dest.Trend.Count - 1]).Type = us.Type;
                        ((TrendClass)Dest.Trend[Dest.Trend.Count - 1]).Set_TimeTrend(us.TimeTrend.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public PenClass(DeviceVariables ParentDevice, string name, int MaxUstCount, int MaxTrdCount)
        {
            // Only the parent, name and limits are set here. Index stays 0 until the caller sets
            // it, and every folder path and device number is built from Index.
            Name = name;
            this.MaxUstCount = MaxUstCount;
            MaxTrendCount = MaxTrdCount;
            this.ParentDevice = ParentDevice;
            // wPen starts from the default color index 8 and width 2.
            wPen = new DrawingVALMETRA.PenVALMETRA(Constants_Enums.ColorList[this.color], width);
            Ust.TrimToSize();
            Trend.TrimToSize();
            Data.TrimToSize();
        }

        ~PenClass()
        {
            // The finalizer runs the same cleanup as Dispose.
            Dispose();
        }

        public void Dispose()
        {
            // Releases wPen, empties the three lists and drops ErrorObject, then suppresses
            // finalization so the finalizer does not repeat the cleanup.
            wPen.Dispose();
            Ust.Clear();
            Trend.Clear();
            Data.Clear();
            ErrorObject = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Класс уставки
        /// </summary>
        public class UstClass : NamesClass
        {
            /// <summary>
            /// Ссылка на класс пера.
            /// </summary>
            public PenClass ParentPen;
            /// <summary>
            /// Номер уставки.
            /// </summary>
            public int Index;

            /// <summary>
            /// Для переопределения оригинальной функции класса NamesClass.Value. Значение уставки событие для Остального.
            /// </summary>
            [NonSerialized]
            private bool cpEvent;

            /// <summary>
            /// Доступ к значению уставки события для Остального.
            /// </summary>
            private bool pEvent
            {
                get
                {
                    return cpEvent;
                }
                set
                {
                    // UstClass entries belong to a pen through ParentPen. This setter mirrors the
                    // event flag into NamesClass's pValue as 1 or 0 and resets State and
                    // LoadState's sibling LineState on every write, so the entry, handed out by
                    // DataClass.GetNamesObject, reads as a 0/1 value.
                    cpEvent = value;
                    if (cpEvent == true)
                    {
                        pValue = 1;
                    }
                    else
                    {
                        pValue = 0;
                    }
                    State = 0;
                    LineState = 0;
                }
            }

            /// <summary>
            /// Доступ к значению уставки события для Остального.
            /// </summary>
            public bool Event
            {
                get
                {
                    // Type 0 forces the event off on read, so an entry of that type never reports
                    // an active event, even one set before its type changed.
                    if (Type == 0)
                    {
                        if (pEvent) pEvent = false;
                    }
                    return pEvent;
                }
                set
                {
                    lock (this)
                    {
                        // Type 0 turns any write into false; only a real change raises the four
                        // event flags, all under the entry's lock.
                        if (Type == 0) value = false;
                        if (pEvent != value)
                        {
                            pEvent = value;
                            Event_new = true;
                            dEvent_new = true;
                            gistEvent_new = true;
                            grafEvent_new = true;
                        }
                    }
                }
            }
            /// <summary>
            /// The four event flags are raised together by Event's setter; this file never clears
            /// them.
            /// </summary>
            [NonSerialized]
            public bool Event_new = false;
            [NonSerialized]
            public bool dEvent_new = false;
            [NonSerialized]
            public bool gistEvent_new = false;
            [NonSerialized]
            public bool grafEvent_new = false;

            /// <summary>
            /// Значение уставки.
            /// </summary>
            public double Value = 80;
            /// <summary>
            /// Raised together by Set_Value when the stored Value changes.
            /// </summary>
            public bool gistValue_new = false;
            public bool grafValue_new = false;

            /// <summary>
            /// Input is clamped into -9999.99..9999.99, then stored only if the parse succeeded and
            /// it differs from Value; "12000" stores 9999.99. Direct writes to Value, as in
            /// LoadCOMSettings and CopyTo, skip both the clamp and the flags.
            /// </summary>
            public void Set_Value(string val)
            {
                byte r;
                double r2 = 0;
                r2 = StrToFloat(val, out r);
                if (r2 <= -9999.99)
                {
                    r2 = -9999.99;
                }
                if (r2 >= 9999.99)
                {
                    r2 = 9999.99;
                }
                if (r == 0)
                {
                    if (r2 != Value)
                    {
                        lock (this)
                        {
                            if ((r2 >= -9999.99) && (r2 <= 9999.99))
                            {
                                Value = r2;
                                gistValue_new = true;
                                grafValue_new = true;
                            }
                        }
                    }
                }
            }
            public string Getstr_Value()
            {
                return Value.ToString();
            }

            /// <summary>
            /// Гистерезис уставки.
            /// </summary>
            public double Gister = 5;
            /// <summary>
            /// Raised by Set_Type when the type changes, not by Set_Gister.
            /// </summary>
            public bool gistType_new = false;
            public bool grafType_new = false;

            /// <summary>
            /// Accepts 0 up to but not including 10000 and raises no flag; other input is ignored.
            /// </summary>
            public void Set_Gister(string val)
            {
                byte r;
                double r2 = 0;
                r2 = StrToFloat(val, out r);
                if (r == 0)
                {
                    lock (this)
                    {
                        if ((r2 >= 0) && (r2 < 10000))
                        {
                            Gister = r2;
                        }
                    }
                }
            }
            public string Getstr_Gister()
            {
                return Gister.ToString();
            }

            /// <summary>
            /// Тип уставки (!!!Меняется в ячейке только).
            /// </summary>
            public byte Type = 0;

            /// <summary>
            /// An out-of-range type falls back to 0, and choosing 0 clears Event first; Event's
            /// setter takes the same lock again, which does not block because C# lock is reentrant.
            /// The flags rise only when Type actually changes.
            /// </summary>
            public void Set_Type(byte val)
            {
                lock (this)
                {
                    if (val >= Constants_Enums.UstType.Length)
                    {
                        val = 0;
                    }
                    if (val == 0) Event = false;
                    if (val != Type)
                    {
                        Type = val;
                        gistType_new = true;
                        grafType_new = true;
                    }
                }
            }
            public byte Get_Type()
            {
                return Type;
            }
            public string Getstr_Type()
            {
                return Constants_Enums.UstType[Type];
            }
            /// <summary>
            /// Мажоритарная логика (MINOR/MAJOR).
            /// </summary>
            public byte Major = 0;

            /// <summary>
            /// An out-of-range value falls back to 0.
            /// </summary>
            public void Set_Major(byte val)
            {
                if (val >= Constants_Enums.MajorType.Length)
                {
                    val = 0;
                }
                lock (this)
                {
                    Major = val;
                }
            }
            public byte Get_Major()
            {
                return Major;
            }
            public string Getstr_Major()
            {
                return Constants_Enums.MajorType[Major];
            }

            /// <summary>
            /// Выдержка по времени.
            /// </summary>
            public int TimeOut = 0;
            /// <summary>
            /// Выдержка по времени - переменная времени.
            /// </summary>
            private TimeSpan tsTimeOut = TimeSpan.FromSeconds(0);

            /// <summary>
            /// Accepts 0 to 3600 and keeps tsTimeOut in step as that many seconds, e.g. "90" gives
            /// 1 min 30 s.
            /// </summary>
            public void Set_TimeOut(string val)
            {
                byte r;
                int r2 = 0;
                r2 = StrToInt(val, out r);
                if ((r2 >= 0) && (r2 < 3601) && (r == 0))
                {
                    lock (this)
                    {
                        TimeOut = r2;
                        tsTimeOut = TimeSpan.FromSeconds(TimeOut);
                    }
                }
            }
            public string Getstr_TimeOut()
            {
                return TimeOut.ToString();
            }

            /// <summary>
            /// Значимость уставки в группе.
            /// </summary>
            public byte Cost = 0;

            /// <summary>
            /// Out-of-range values fall back to 0, as in Set_Major.
            /// </summary>
            public void Set_Cost(byte val)
            {
                if (val >= Constants_Enums.UstCostType.Length)
                {
                    val = 0;
                }
                lock (this)
                {
                    Cost = val;
                }
            }
            public byte Get_Cost()
            {
                return Cost;
            }
            public string Getstr_Cost()
            {
                return Constants_Enums.UstCostType[Cost];
            }

            /// <summary>
            /// Переменная хранит координату y конца отрисованной линии.
            /// </summary>
            [NonSerialized]
            private int Y = 0;
            /// <summary>
            /// Переменная хранит координату yold конца отрисованной линии.
            /// </summary>
            [NonSerialized]
            public int yold = 0;

            /// <summary>
            /// Переменная хранит координату x конца отрисованной линии.
            /// </summary>
            [NonSerialized]
            private int X = 0;
            /// <summary>
            /// Переменная хранит координату xold конца отрисованной линии.
            /// </summary>
            [NonSerialized]
            public int xold = 0;

            /// <summary>
            /// Доступ к переменной занчения y конца отрисованной линии для отрисовки.
            /// </summary>
            public int y
            {
                set
                {
                    // Negative coordinates are stored as 0, as in x below.
                    if (value < 0) value = 0;
                    Y = value;
                }
                get { return Y; }
            }
            /// <summary>
            /// Доступ к переменной занчения x конца отрисованной линии для отрисовки.
            /// </summary>
            public int x
            {
                set
                {
                    if (value < 0) value = 0;
                    X = value;
                }
                get { return X; }
            }

            /// <summary>
            /// Время начала выдержки по времени.
            /// </summary>
            public DateTime EventTime = DateTime.Now;
            /// <summary>
            /// Связь с базой данных. Значение индекса данной уставки если она есть в списке базы данных.
            /// </summary>
            public int IndexDB = -1;
            /// <summary>
            /// Связь с базой данных. Значение указывающее на положение в списке данных базы, относительно других данных.
            /// </summary>
            public long iR = -1;
            /// <summary>
            /// Связь с базой данных. Значение указывающее на положение в списке данных базы, относительно других данных.
            /// </summary>
            public long iW = -1;
            /// <summary>
            /// Массивы данных для выборки по времени.
            /// </summary>
            public ArrayList ProfileValues = new ArrayList();
            /// <summary>
            /// Выбранное значения из списка значение профилей относительно других профилей (для подсчета только).
            /// </summary>
            public ProfileValClass SelectedProfileVal;

            /// <summary>
            /// Конструктор.
            /// </summary>
            public UstClass(PenClass ParentPen, string name)
            {
                // Index stays 0 here; AddUst assigns it right after construction.
                this.ParentPen = ParentPen;
                Name = name;
            }

            /// <summary>
            /// Загрузка уставки.
            /// </summary>
            public unsafe int LoadCOMSettings()
            {
                // Reads one Ust entry from the device: each failed field adds 1 and leaves the old
                // value. Returns 1 if the port cannot be opened, and one more than the count so
                // far on an exception.
                int Err = 0;
                int inti = 0;
                double df = 0;
                byte outb;
                string tmp = "00";
                string res = "00";
                string rd;

                try
                {
                    if (ParentPen.ParentDevice.oCOM.stop)
                    {
                        if (ParentPen.ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentPen.ParentDevice.ComId], Constants_Enums.ComSpeed[ParentPen.ParentDevice.OutCOM_BaudRate], 1000) == false) // если порт закрыт
                        {
                            return 1;
                        }
                    }

                    outb = (byte)(ParentPen.Index + 1);
                    ParentPen.ParentDevice.oCOM.HexToStr(&outb, ref tmp, 1);
                    outb = (byte)(Index + 1);
                    ParentPen.ParentDevice.oCOM.HexToStr(&outb, ref res, 1);
                    // The entry address is the pen's HexToStr text, then the second character of
                    // the entry's own HexToStr text, then '0'; TrendClass puts the '0' before that
                    // character. Only that one character of the encoded Index + 1 reaches the
                    // address.
                    res = tmp + res[1] + "0";

                    rd = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";37;" + res;
                    Set_Name(Threads.intCOM_thread.ReadStrParameters(rd + "01;"));

                    if (Threads.intCOM_thread.ReadParameters(rd + "02;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        // Value and Gister are written directly, without Set_Value's clamp or
                        // flags and without Set_Gister's range check.
                        Value = df;
                    }
                    if (Threads.intCOM_thread.ReadParameters(rd + "03;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        Gister = df;
                    }
                    if (Threads.intCOM_thread.ReadParameters(rd + "04;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        Set_Type((byte)inti);
                    }
                    if (Threads.intCOM_thread.ReadParameters(rd + "05;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        Set_Major((byte)inti);
                    }
                    if (Threads.intCOM_thread.ReadParameters(rd + "06;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        // The timeout goes through Set_TimeOut as text, so its 0..3600 check
                        // applies.
                        Set_TimeOut(inti.ToString());
                    }
                    if (Threads.intCOM_thread.ReadParameters(rd + "07;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        Set_Cost((byte)inti);
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров уставки " + Name + "." + e.Message, 0));
                    Err++;
                }
                return Err;
            }

            /// <summary>
            /// Загрузка уставки.
            /// </summary>
            public void LoadSettings()
            {
                // Reads the entry's file from Pens\<pen Index>\Settings\<Index> in the order
                // SaveSettings writes it: name, Value, Gister, Type, Major, TimeOut, Cost, then
                // profile pairs. A missing folder returns silently and a missing file is reported.
                // Nothing is returned, so callers cannot tell a failed load.
                string str = "";
                StreamReader sr = null;
                byte r = 0, r2 = 0;
                double v = 0;
                string RazmDir;
                ProfileClass prof;
                RazmDir = ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Settings\\" + Index.ToString();
                try
                {
                    if (!Directory.Exists(RazmDir)) return;

                    if (!File.Exists(RazmDir + "\\Setting.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл уставки не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    sr = new StreamReader(RazmDir + "\\Setting.selvetix");

                    Set_Name(sr.ReadLine());
                    Set_Value(sr.ReadLine());
                    Set_Gister(sr.ReadLine());

                    str = sr.ReadLine();
                    r2 = StrToByte(str, out r);
                    if (r == 0)
                    {
                        Set_Type(r2);
                    }

                    str = sr.ReadLine();
                    r2 = StrToByte(str, out r);
                    if (r == 0)
                    {
                        Set_Major(r2);
                    }

                    Set_TimeOut(sr.ReadLine());

                    str = sr.ReadLine();
                    r2 = StrToByte(str, out r);
                    if (r == 0)
                    {
                        Set_Cost(r2);
                    }

                    // The ProfileValues that AddUst seeded are replaced by the pairs in the file;
                    // a profile with no pair in the file gets no entry.
                    ProfileValues.Clear();
                    // Profile pairs are read until the "null" line, the end of the file or
                    // MaxProfileCount pairs. A pair whose index matches no profile is skipped.
                    for (int ii = 0; ii < ParentPen.ParentDevice.MaxProfileCount; ii++)
                    {
                        prof = null;
                        str = sr.ReadLine();
                        if (str == "null" || str == null) break;
                        r2 = StrToByte(str, out r);
                        if (r == 0)
                        {
                            foreach (ProfileClass pc in ParentPen.ParentDevice.Profile)
                            {
                                if (pc.Index == r2)
                                {
                                    prof = pc;
                                    break;
                                }
                            }
                        }
                        // The value line is read even when the profile was not found, so the next
                        // pair stays aligned.
                        str = sr.ReadLine();
                        v = StrToFloat(str, out r);
                        if (prof != null) ProfileValues.Add(new ProfileValClass(prof, this, v));
                    }
                    ProfileValues.TrimToSize();
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров уставки " + Name + "." + e.Message, 0));
                }
                finally
                {
                    if (sr != null)
                    {
                        // The reader is closed whether loading finished or threw.
                        sr.Close();
                    }
                }
            }

            /// <summary>
            /// Сохранение уставки в COM.
            /// </summary>
            public unsafe int SaveCOMSettings()
            {
                // Writes the seven fields under codes 01 to 07, the ones LoadCOMSettings reads, at
                // an address built the same way; each failure is reported and counted.
                int Err = 0;
                float fl;
                byte cb;
                string str = "", tmp = "00", tmp2 = "00";

                if (ParentPen.ParentDevice.oCOM.stop)
                {
                    if (ParentPen.ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentPen.ParentDevice.ComId], Constants_Enums.ComSpeed[ParentPen.ParentDevice.OutCOM_BaudRate], 1000) == false) // если порт закрыт
                    {
                        return 1;
                    }
                }

                cb = (byte)(ParentPen.Index + 1);
                ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref tmp, 1);
                cb = (byte)(Index + 1);
                ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref tmp2, 1);
                // Same address rule as LoadCOMSettings: pen text, second character of the entry
                // text, then '0'.
                tmp2 = tmp + tmp2[1] + "0";

                try
                {
                    if (Threads.intCOM_thread.WriteParameters(":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;000000;01;") == false)
                    {
                        return 1;
                    }

                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "01;" + Name + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": имя ");
                        Err++;
                    }
                    fl = (float)Value;
                    ParentPen.ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "02;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": порог " + str);
                        Err++;
                    }
                    fl = (float)Gister;
                    ParentPen.ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "03;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": гистерезис " + str);
                        Err++;
                    }
                    cb = Type;
                    ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "04;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": тип " + str);
                        Err++;
                    }
                    cb = Major;
                    ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "05;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": мажор. логика " + str);
                        Err++;
                    }
                    // TimeOut is sent in 2 bytes; Set_TimeOut's 0..3600 limit keeps it within
                    // ushort range.
                    ushort us = (ushort)TimeOut;
                    ParentPen.ParentDevice.oCOM.HexToStr((byte*)(&us), ref str, 2);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "06;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": задержка " + str);
                        Err++;
                    }
                    cb = Cost;
                    ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "07;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи уставки " + ParentPen.Name + "/" + Name + ": значимость " + str);
                        Err++;
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров уставки " + Name + "." + e.Message, 0));
                    Err++;
                }

                return Err;
            }

            /// <summary>
            /// Сохранение уставки.
            /// </summary>
            public bool SaveSettings()
            {
                // Writes the entry's file with File.Create, which replaces an existing file; the
                // closing "null" line ends the profile pairs for LoadSettings.
                string RazmDir;
                StreamWriter sw = null;
                bool ret = true;
                FileStream fs;
                RazmDir = ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Settings\\" + Index.ToString();

                try
                {
                    if (!Directory.Exists(RazmDir))
                    {
                        Directory.CreateDirectory(RazmDir);
                    }

                    fs = File.Create(RazmDir + "\\Setting.selvetix");
                    sw = new StreamWriter(fs);

                    sw.WriteLine(Name);
                    sw.WriteLine(Value.ToString());
                    sw.WriteLine(Gister.ToString());
                    sw.WriteLine(Type.ToString());
                    sw.WriteLine(Major.ToString());
                    sw.WriteLine(TimeOut.ToString());
                    sw.WriteLine(Cost.ToString());

                    foreach (ProfileValClass pv in ProfileValues)
                    {
                        sw.WriteLine(pv.ParentProfile.Index.ToString());
                        sw.WriteLine(pv.Value.ToString());
                    }
                    sw.WriteLine("null");
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров уставки " + Name + "." + e.Message, 0));
                    ret = false;
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Flush();
                        sw.Close();
                    }
                }
                return ret;
            }

            /// <summary>
            /// Removes Settings\&lt;Index&gt; for this entry; a failure is reported, not thrown.
            /// </summary>
            public void DeleteSettings()
            {
                string RazmDir;
                RazmDir = ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Settings\\" + Index.ToString();
                try
                {
                    if (Directory.Exists(RazmDir))
                    {
                        Directory.Delete(RazmDir, true); // на случай если удаление произошло в рабочем состоянии
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров уставки " + Name + "." + e.Message, 0));
                }
            }
        }

        /// <summary>
        /// Класс тренда
        /// </summary>
        public class TrendClass : NamesClass
        {
            /// <summary>
            /// Ссылка на класс пера.
            /// </summary>
            public PenClass ParentPen;
            /// <summary>
            /// Номер тренда.
            /// </summary>
            public int Index;

            /// <summary>
            /// Для переопределения оригинальной функции класса NamesClass.Value. Значение тренда событие для Остального.
            /// </summary>
            [NonSerialized]
            private bool cpEvent;

            /// <summary>
            /// Доступ к значению тренда события для Остального.
            /// </summary>
            private bool pEvent
            {
                get
                {
                    return cpEvent;
                }
                set
                {
                    // TrendClass entries belong to a pen through ParentPen. As in UstClass, the
                    // flag is mirrored into pValue as 1 or 0, and LineState and State are reset on
                    // every write.
                    cpEvent = value;
                    if (cpEvent == true)
                    {
                        pValue = 1;
                    }
                    else
                    {
                        pValue = 0;
                    }
                    LineState = 0;
                    State = 0;
                }
            }

            /// <summary>
            /// Доступ к значению тренда события для Остального.
            /// </summary>
            public bool Event
            {
                get
                {
                    // Type 0 forces the event off on read.
                    if (Type == 0)
                    {
                        if (pEvent) pEvent = false;
                    }
                    return pEvent;
                }
                set
                {
                    lock (this)
                    {
                        // Type 0 turns any write into false; only a real change raises Event_new,
                        // the only event flag this class has.
                        if (Type == 0) value = false;
                        if (pEvent != value)
                        {
                            pEvent = value;
                            Event_new = true;
                        }
                    }
                }
            }
            [NonSerialized]
            public bool Event_new = false;

            /// <summary>
            /// Значение тренда.
            /// </summary>
            public double Value = 10;
            /// <summary>
            /// Accepts 0 up to but not including 10000; there is no clamp and no flag, so
            /// out-of-range input is simply ignored.
            /// </summary>
            public void Set_Value(string val)
            {
                byte r;
                double r2 = 0;
                r2 = StrToFloat(val, out r);
                if (r == 0)
                {
                    lock (this)
                    {
                        if ((r2 >= 0) && (r2 < 10000))
                        {
                            Value = r2;
                        }
                    }
                }
            }
            public string Getstr_Value()
            {
                return Value.ToString();
            }

            /// <summary>
            /// Тип тренда.
            /// </summary>
            public byte Type = 0;
            /// <summary>
            /// Out-of-range falls back to 0, and choosing 0 clears Event before the type is stored.
            /// Type is written even when unchanged and no flag is raised.
            /// </summary>
            public void Set_Type(byte val)
            {
                if (val >= Constants_Enums.TrendType.Length)
                {
                    val = 0;
                }
                if (val == 0) Event = false;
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
                return Constants_Enums.TrendType[Type];
            }

            /// <summary>
            /// Время тренда.
            /// </summary>
            public int TimeTrend = 30;
            /// <summary>
            /// Accepts 5 to 10000; anything else is ignored.
            /// </summary>
            public void Set_TimeTrend(string val)
            {
                byte r;
                int r2 = 0;
                r2 = StrToInt(val, out r);
                if ((r2 >= 5) && (r2 < 10001) && (r == 0))
                {
                    lock (this)
                    {
                        TimeTrend = r2;
                    }
                }
            }
            public string Getstr_TimeTrend()
            {
                return TimeTrend.ToString();
            }

            /// <summary>
            /// Связь с базой данных. Время последнего значения тренда записанного в базу.
            /// </summary>
            public long iW = -1;
            /// <summary>
            /// Связь с базой данных. Значение индекса данного тренда если он есть в списке базы данных.
            /// </summary>
            public int IndexDB = -1;
            /// <summary>
            /// Связь с базой данных. Значение указывающее на положение в списке данных базы, относительно других данных.
            /// </summary>
            public long iR = -1;

            /// <summary>
            /// Массивы данных для выборки по времени.
            /// </summary>
            public ArrayList ProfileValues = new ArrayList();
            /// <summary>
            /// Выбранное значения из списка значение профилей относительно других профилей (для подсчета только).
            /// </summary>
            public ProfileValClass SelectedProfileVal;

            /// <summary>
            /// Конструктор.
            /// </summary>
            public TrendClass(PenClass ParentPen, string name)
            {
                // Index stays 0 here; AddTrend assigns it right after construction.
                this.ParentPen = ParentPen;
                Name = name;
            }

            /// <summary>
            /// Загрузка тренда.
            /// </summary>
            public unsafe int LoadCOMSettings()
            {
                // Reads one Trend entry from the device under codes 01 to 04; each failed field
                // adds 1 and keeps the old value, and 1 is returned if the port cannot be opened.
                int Err = 0;
                int inti = 0;
                double df = 0;
                byte outb;
                string tmp = "00";
                string res = "00";
                string rd;
                try
                {
                    if (ParentPen.ParentDevice.oCOM.stop)
                    {
                        if (ParentPen.ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentPen.ParentDevice.ComId], Constants_Enums.ComSpeed[ParentPen.ParentDevice.OutCOM_BaudRate], 1000) == false) // если порт закрыт
                        {
                            return 1;
                        }
                    }

                    outb = (byte)(ParentPen.Index + 1);
                    ParentPen.ParentDevice.oCOM.HexToStr(&outb, ref tmp, 1);
                    outb = (byte)(Index + 1);
                    ParentPen.ParentDevice.oCOM.HexToStr(&outb, ref res, 1);
                    // The address is the pen's HexToStr text, then '0', then the second character
                    // of the entry's own HexToStr text.
                    res = tmp + "0" + res[1];

                    rd = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";37;" + res;
                    Set_Name(Threads.intCOM_thread.ReadStrParameters(rd + "01;"));

                    if (Threads.intCOM_thread.ReadParameters(rd + "02;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        // Value is written directly, without Set_Value's range check.
                        Value = df;
                    }

                    if (Threads.intCOM_thread.ReadParameters(rd + "03;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        Set_Type((byte)inti);
                    }

                    if (Threads.intCOM_thread.ReadParameters(rd + "04;", ref inti, ref df) == false)
                    {
                        Err++;
                    }
                    else
                    {
                        // TimeTrend passes through Set_TimeTrend as text, so its 5..10000 check
                        // applies.
                        Set_TimeTrend(inti.ToString());
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров тренда " + Name + "." + e.Message, 0));
                    Err++;
                }
                return Err;
            }

            /// <summary>
            /// Загрузка тренда.
            /// </summary>
            public void LoadSettings()
            {
                // Reads Trends\<Index> under the pen's folder in the order SaveSettings writes it:
                // name, Value, Type, TimeTrend, then profile index/value pairs until "null", the
                // end of the file or MaxProfileCount pairs.
                string str = "";
                StreamReader sr = null;
                byte r = 0, r2 = 0;
                double v = 0;
                string RazmDir;
                ProfileClass prof;
                RazmDir = ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Trends\\" + Index.ToString();
                try
                {
                    if (!Directory.Exists(RazmDir)) return;

                    if (!File.Exists(RazmDir + "\\Trend.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл тренда не найден. Загрузка настроек невозможна.", 0));
                        return;
                    }
                    sr = new StreamReader(RazmDir + "\\Trend.selvetix");

                    Set_Name(sr.ReadLine());
                    Set_Value(sr.ReadLine());

                    str = sr.ReadLine();
                    r2 = StrToByte(str, out r);
                    if (r == 0)
                    {
                        Set_Type(r2);
                    }

                    Set_TimeTrend(sr.ReadLine());

                    // Seeded ProfileValues are replaced; a pair with an unknown profile index is
                    // dropped, but its value line is still read so the next pair stays aligned.
                    ProfileValues.Clear();
                    for (int ii = 0; ii < ParentPen.ParentDevice.MaxProfileCount; ii++)
                    {
                        prof = null;
                        str = sr.ReadLine();
                        if (str == "null" || str == null) break;
                        r2 = StrToByte(str, out r);
                        if (r == 0)
                        {
                            foreach (ProfileClass pc in ParentPen.ParentDevice.Profile)
                            {
                                if (pc.Index == r2)
                                {
                                    prof = pc;
                                    break;
                                }
                            }
                        }
                        str = sr.ReadLine();
                        v = StrToFloat(str, out r);
                        if (prof != null) ProfileValues.Add(new ProfileValClass(prof, this, v));
                    }
                    ProfileValues.TrimToSize();
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. параметров тренда " + Name + "." + e.Message, 0));
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }

            /// <summary>
            /// Сохранение тренда в COM.
            /// </summary>
            public unsafe int SaveCOMSettings()
            {
                // Writes the four fields under codes 01 to 04 at the same address LoadCOMSettings
                // reads; each failure is reported and counted.
                int Err = 0;
                float fl;
                byte cb;
                ushort us;
                string str = "", tmp = "00", tmp2 = "00";

                if (ParentPen.ParentDevice.oCOM.stop)
                {
                    if (ParentPen.ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentPen.ParentDevice.ComId], Constants_Enums.ComSpeed[ParentPen.ParentDevice.OutCOM_BaudRate], 1000) == false) // если порт закрыт
                    {
                        return 1;
                    }
                }

                cb = (byte)(ParentPen.Index + 1);
                ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref tmp, 1);
                cb = (byte)(Index + 1);
                ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref tmp2, 1);
                tmp2 = tmp + "0" + tmp2[1];

                try
                {
                    if (Threads.intCOM_thread.WriteParameters(":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;000000;01;") == false)
                    {
                        return 1;
                    }

                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "01;" + Name + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи тренда " + ParentPen.Name + "/" + Name + ": имя ");
                        Err++;
                    }
                    fl = (float)Value;
                    ParentPen.ParentDevice.oCOM.HexToStr((byte*)(&fl), ref str, 4);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "02;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи тренда " + ParentPen.Name + "/" + Name + ": порог " + str);
                        Err++;
                    }
                    cb = Type;
                    ParentPen.ParentDevice.oCOM.HexToStr(&cb, ref str, 1);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "03;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи тренда " + ParentPen.Name + "/" + Name + ": тип " + str);
                        Err++;
                    }
                    // TimeTrend is sent in 2 bytes; Set_TimeTrend's 10000 limit keeps it within
                    // ushort range.
                    us = (ushort)TimeTrend;
                    ParentPen.ParentDevice.oCOM.HexToStr((byte*)(&us), ref str, 2);
                    tmp = ":" + ParentPen.ParentDevice.DevAddress.ToString() + ";38;" + tmp2 + "04;" + str + ";";
                    if (Threads.intCOM_thread.WriteParameters(tmp) == false)
                    {
                        ParentPen.ParentDevice.SendError("Ошибка записи тренда " + ParentPen.Name + "/" + Name + ": время " + str);
                        Err++;
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров тренда " + Name + "." + e.Message, 0));
                    Err++;
                }
                return Err;
            }
            /// <summary>
            /// Сохранение тренда.
            /// </summary>
            public bool SaveSettings()
            {
                // Writes the Trend file with File.Create, replacing an existing one, and ends the
                // profile pairs with "null".
                string RazmDir;
                StreamWriter sw = null;
                bool ret = true;
                FileStream fs;
                RazmDir = ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Trends\\" + Index.ToString();

                try
                {
                    if (!Directory.Exists(RazmDir))
                    {
                        Directory.CreateDirectory(RazmDir);
                    }

                    fs = File.Create(RazmDir + "\\Trend.selvetix");
                    sw = new StreamWriter(fs);

                    sw.WriteLine(Name);
                    sw.WriteLine(Value.ToString());
                    sw.WriteLine(Type.ToString());
                    sw.WriteLine(TimeTrend.ToString());

                    foreach (ProfileValClass pv in ProfileValues)
                    {
                        sw.WriteLine(pv.ParentProfile.Index.ToString());
                        sw.WriteLine(pv.Value.ToString());
                    }
                    sw.WriteLine("null");
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. параметров тренда " + Name + "." + e.Message, 0));
                    ret = false;
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Flush();
                        sw.Close();
                    }
                }
                return ret;
            }

            /// <summary>
            /// Removes Trends\&lt;Index&gt; for this entry; a failure is reported, not thrown.
            /// </summary>
            public void DeleteSettings()
            {
                string RazmDir;
                RazmDir = ParentPen.ParentDevice.PrjName + "\\Pens\\" + ParentPen.Index.ToString() + "\\Trends\\" + Index.ToString();
                try
                {
                    if (Directory.Exists(RazmDir))
                    {
                        Directory.Delete(RazmDir, true); // на случай если удаление произошло в рабочем состоянии
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка удал. файла параметров тренда " + Name + "." + e.Message, 0));
                }
            }
        }

        /// <summary>
        /// DataClass links a drawing slot either to a peripheral channel or to a pen's value,
        /// error, Ust entry or Trend entry. Which links are non-null decides everything: Name and
        /// GetNamesObject check them in the order channel, Ust, Trend, then pen, and SaveSettings
        /// stores each link by Index so LoadSettings can look it up again.
        /// </summary>
        public class DataClass : NamesClass
        {
            /// <summary>
            /// Ссылка на каркасный класс.
            /// </summary>
            public DeviceVariables ParentDevice;
            public PeriferalsClass Periferal;
            public PeriferalsClass.Channal_class Channal;

            public PenClass Pen;
            public PenClass.UstClass Ust;
            public PenClass.TrendClass Trend;

            /// <summary>
            /// With only Pen linked, true selects the pen's ErrorObject and the error label instead
            /// of the pen's value.
            /// </summary>
            public bool Error;

            /// <summary>
            /// Название данного объекта, состоящее из имени пера и имени принадлежности (указанной переферии или устройства в котором хранится данный объект).
            /// </summary>
            public new string Name
            {
                // The new keyword hides NamesClass.Name. The label is rebuilt from the links on
                // each read, e.g. a pen named "T1" with Error set gives "T1 | Ошибка", and "Data
                // NIL" comes back when nothing usable is linked. The setter writes the base name,
                // which this getter never returns.
                get
                {
                    if (Channal != null && Periferal != null)
                    {
                        return this.Periferal.Name + " | " + this.Channal.Name;
                    }
                    else if (Ust != null && Pen != null)
                    {
                        return this.Pen.Name + " | " + this.Ust.Name;
                    }
                    else if (Trend != null && Pen != null)
                    {
                        return this.Pen.Name + " | " + this.Trend.Name;
                    }
                    else if (Pen != null)
                    {
                        if (this.Error)
                        {
                            return this.Pen.Name + " | " + "Ошибка";
                        }
                        else
                        {
                            return this.Pen.Name + " | " + "Значение";
                        }
                    }
                    else
                    {
                        return "Data NIL";
                    }
                }
                set
                {
                    base.Name = value;
                }
            }

            /// <summary>
            /// Конструкторы
            /// </summary>
            public DataClass()
            {

            }
            /// <summary>
            /// Конструкторы
            /// </summary>
            public DataClass(int i, int j, DeviceVariables ParentDevice)
            {
                // i counts peripherals first, then pens. Below Periferals.Count, i picks a
                // peripheral and j its channel; an out-of-range j leaves Channal null and Name
                // reads "Data NIL". Otherwise i - Periferals.Count picks a pen and j picks 0
                // value, 1 error, then Ust entries from 2 and Trend entries after them. Example:
                // with 3 peripherals, i = 4 is pen 1; with 2 Ust and 1 Trend entries, j = 3 is the
                // second Ust entry, j = 4 the Trend, and j = 5 leaves only the pen, read as its
                // value.
                this.ParentDevice = ParentDevice;
                if (i < ParentDevice.Periferals.Count)
                {
                    Periferal = ((PeriferalsClass)ParentDevice.Periferals[i]);
                    if (j < ((PeriferalsClass)ParentDevice.Periferals[i]).Channal.Count)
                    {
                        Channal = ((PeriferalsClass.Channal_class)Periferal.Channal[j]);
                    }
                }
                else
                {
                    i = i - ParentDevice.Periferals.Count;
                    if (i < ParentDevice.Pen.Count)
                    {
                        Pen = ((PenClass)ParentDevice.Pen[i]);
                    }
                    if (Pen != null)
                    {
                        switch (j)
                        {
                            // These writes set the base name; the Name getter still builds its own
                            // label from the links.
                            case 0: Name = Pen.Name + " | " + "Значение"; break;
                            case 1: Error = true; Name = Pen.Name + " | " + "Ошибка"; break;
                            default:
                                {
                                    if (j - 2 < Pen.Ust.Count)
                                    {
                                        Ust = ((PenClass.UstClass)Pen.Ust[j - 2]);
                                        Name = Pen.Name + " | " + Ust.Name;
                                    }
                                    else if (j - 2 - Pen.Ust.Count < Pen.Trend.Count)
                                    {
                                        Trend = ((PenClass.TrendClass)Pen.Trend[j - 2 - Pen.Ust.Count]);
                                        Name = Pen.Name + " | " + Trend.Name;
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Функция возвращает объект, состоящий из канала или пера пренадлежащего данному объекту DataClass.
            /// </summary>
            /// <returns></returns>
            public NamesClass GetNamesObject()
            {
                // Returns the object whose value this slot stands for. Unlike Name, a channel wins
                // here even without Periferal; null comes back when nothing is linked.
                if (Channal != null)
                {
                    return Channal;
                }
                else if (Ust != null)
                {
                    return Ust;
                }
                else if (Trend != null)
                {
                    return Trend;
                }
                else if (Pen != null)
                {
                    if (Error)
                    {
                        return Pen.ErrorObject;
                    }
                    else
                    {
                        return Pen;
                    }
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Сохранение данных пера.
            /// </summary>
            public void SaveSettings(string Dir)
            {
                // Writes the label and then each link's Index, or "null" when it is absent, in the
                // fixed order peripheral, channel, pen, Ust, Trend, followed by 1 or 0 for Error.
                // Links are stored by Index, not list position.
                StreamWriter sw = null;
                try
                {
                    if (!Directory.Exists(Dir))
                    {
                        Directory.CreateDirectory(Dir);
                    }

                    // File.Create replaces an existing file.
                    var fs = File.Create(Dir + "\\DPen.selvetix");
                    sw = new StreamWriter(fs);

                    sw.WriteLine(Name);
                    if (Periferal != null)
                    {
                        sw.WriteLine(Periferal.Index.ToString());
                    }
                    else
                    {
                        sw.WriteLine("null");
                    }
                    if (Channal != null)
                    {
                        sw.WriteLine(Channal.Index.ToString());
                    }
                    else
                    {
                        sw.WriteLine("null");
                    }
                    if (Pen != null)
                    {
                        sw.WriteLine(Pen.Index.ToString());
                    }
                    else
                    {
                        sw.WriteLine("null");
                    }
                    if (Ust != null)
                    {
                        sw.WriteLine(Ust.Index.ToString());
                    }
                    else
                    {
                        sw.WriteLine("null");
                    }
                    if(Trend!=null)
                    {
                        sw.WriteLine(Trend.Index.ToString());
                    }
                    else
                    {
                        sw.WriteLine("null");
                    }
                    if (Error)
                    {
                        sw.WriteLine("1");
                    }
                    else
                    {
                        sw.WriteLine("0");
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка сохр. данных пера " + Name + "." + e.Message, 0));
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Flush();
                        sw.Close();
                    }
                }                
            }

            /// <summary>
            /// Добавление данных настроек для прорисовки пера.
            /// </summary>
            public bool LoadSettings(string Dir)
            {
                // Reads that layout back and resolves each Index by searching the live lists under
                // their SyncRoot; the channel needs its peripheral found first, and the Ust and
                // Trend entries need the pen. An Index that matches nothing leaves its link null,
                // so peripherals, pens and their entries must already be loaded for the links to
                // resolve.
                string str = "";
                StreamReader sr = null;
                byte r = 0;
                int r2 = 0;
                bool ret = true;
                try
                {
                    if (!Directory.Exists(Dir)) return false;

                    if (!File.Exists(Dir + "\\DPen.selvetix"))
                    {
                        Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Файл данных пера не найден.", 0));
                        return false;
                    }
                    sr = new StreamReader(Dir + "\\DPen.selvetix");

                    Set_Name(sr.ReadLine());

                    str = sr.ReadLine();
                    if (str != "null")
                    {
                        r2 = StrToInt(str, out r);
                        if (r == 0)
                        {
                            lock (ParentDevice.Periferals.SyncRoot)
                            {
                                foreach (PeriferalsClass pc in ParentDevice.Periferals)
                                {
                                    if (pc.Index == r2)
                                    {
                                        Periferal = pc;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    str = sr.ReadLine();
                    if (str != "null")
                    {
                        r2 = StrToInt(str, out r);
                        if ((r == 0) && (Periferal != null))
                        {
                            lock (Periferal.Channal.SyncRoot)
                            {
                                foreach (PeriferalsClass.Channal_class cc in Periferal.Channal)
                                {
                                    if (cc.Index == r2)
                                    {
                                        Channal = cc;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    str = sr.ReadLine();
                    if (str != "null")
                    {
                        r2 = StrToInt(str, out r);
                        if (r == 0)
                        {
                            lock (ParentDevice.Pen.SyncRoot)
                            {
                                foreach (PenClass pn in ParentDevice.Pen)
                                {
                                    if (pn.Index == r2)
                                    {
                                        Pen = pn;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    str = sr.ReadLine();
                    if (str != "null")
                    {
                        r2 = StrToInt(str, out r);
                        if ((r == 0) && (Pen != null))
                        {
                            lock (Pen.Ust.SyncRoot)
                            {
                                foreach (PenClass.UstClass us in Pen.Ust)
                                {
                                    if (us.Index == r2)
                                    {
                                        Ust = us;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    str = sr.ReadLine();
                    if (str != "null")
                    {
                        r2 = StrToInt(str, out r);
                        if ((r == 0) && (Pen != null))
                        {
                            lock (Pen.Trend.SyncRoot)
                            {
                                foreach (PenClass.TrendClass tn in Pen.Trend)
                                {
                                    if (tn.Index == r2)
                                    {
                                        Trend = tn;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    str = sr.ReadLine();
                    // Only the exact text "1" sets Error; anything else, including a missing line,
                    // clears it.
                    if (str == "1")
                    {
                        Error = true;
                    }
                    else
                    {
                        Error = false;
                    }
                }
                catch (Exception e)
                {
                    Constants_Enums.SetErrorEvent(this, new ErrorEventArgs("Ошибка загр. данных пера " + Name + "." + e.Message, 0));
                    ret = false;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
                return ret;
            }
        }
    }	
}

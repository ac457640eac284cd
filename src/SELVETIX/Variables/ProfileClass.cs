/*
 * Keeps named profiles of device settings by giving every pen setpoint and trend, every type-2
 * peripheral channel and every event of a device one ProfileValClass entry per profile. Each entry
 * is seeded from the item's live value when the profile is built. Entries are found again by
 * comparing ParentProfile.Index with the profile's Index, and the first match in each list wins.
 * Show copies a profile's entries back onto the live items and can save them; Load runs Show(true)
 * while the COM port is open; DeleteSettings removes the profile's entries.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SELVETIX.Variables
{
    /// <summary>
    /// One profile's stored value for one item: the numeric Value is used for pen setpoints and
    /// trends, and the text StrValue for channels and events.
    /// </summary>
    public class ProfileValClass : NamesClass
    {
        /// <summary>
        /// Show and DeleteSettings match this entry to its profile only through
        /// ParentProfile.Index.
        /// </summary>
        public ProfileClass ParentProfile;
        /// <summary>
        /// The item whose ProfileValues list holds this entry.
        /// </summary>
        public Object ParentObject;
        public double Value;
        /// <summary>
        /// Only the string constructor replaces this; entries built from numbers keep "0".
        /// </summary>
        public string StrValue = "0";
        public FuncCalc Func = new FuncCalc();

        public ProfileValClass(ProfileClass ParentProfile, Object ParentObject)
        {
            this.ParentProfile = ParentProfile;
            this.ParentObject = ParentObject;
            Value = 0;
        }
        public ProfileValClass(ProfileClass ParentProfile, Object ParentObject, double Value)
        {
            this.ParentProfile = ParentProfile;
            this.ParentObject = ParentObject;
            this.Value = Value;
        }
        /// <summary>
        /// Value is left at its default of 0 here.
        /// </summary>
        public ProfileValClass(ProfileClass ParentProfile, Object ParentObject, string Value)
        {
            this.ParentProfile = ParentProfile;
            this.ParentObject = ParentObject;
            StrValue=Value;
        }

        /// <summary>
        /// Parses the text with StrToFloat and limits out-of-range numbers to ±9999.99, so "12345"
        /// stores 9999.99. A nonzero ErrorCode leaves Value as it was.
        /// </summary>
        public void Setstr_Value(string val)
        {
            byte ErrorCode;
            double dVal=0;
            dVal = StrToFloat(val, out ErrorCode);
            if (dVal <= -9999.99) dVal = -9999.99;
            if (dVal >= 9999.99) dVal = 9999.99;
            if ((ErrorCode == 0) && (dVal >= -9999.99) && (dVal <= 9999.99))
            {
                Value = dVal;
            }
        }
        /// <summary>
        /// Uses the current culture's number format.
        /// </summary>
        public string Getstr_Value()
        {
            return Value.ToString();
        }

        /// <summary>
        /// The text is stored before it is checked, so a formula that fails evaluation is still
        /// kept. The user only sees a warning box with Func.LastError.
        /// </summary>
        public void Setstr_StrValue(string val)
        {
            StrValue = val;
            Func.Function = val;
            bool ERR;
            Func.GetFuncResult(out ERR);
            if (ERR)
                MessageBox.Show(Constants_Enums.ErrFuncText + Func.LastError, Constants_Enums.WarningCaption);
        }
        public string Getstr_StrValue()
        {
            return StrValue;
        }
    }
    public class ProfileClass : NamesClass
    {
        public DeviceVariables ParentDevice;
        public int Index;

        /// <summary>
        /// With a null device only the name is set and no entries are created anywhere. Pens and
        /// trends are seeded from their numeric Value, and channels and events from their Calc
        /// text.
        /// </summary>
        public ProfileClass(DeviceVariables ParentDevice, string name)
        {
            Name = name;
            this.ParentDevice = ParentDevice;
            if (ParentDevice == null) return;

            foreach (PenClass k in ParentDevice.Pen)
            {
                foreach (PenClass.UstClass p in k.Ust)
                {
                    p.ProfileValues.Add(new ProfileValClass(this, p, p.Value));
                }
                foreach (PenClass.TrendClass p in k.Trend)
                {
                    p.ProfileValues.Add(new ProfileValClass(this, p, p.Value));
                }
            }

            foreach (PeriferalsClass p in ParentDevice.Periferals)
            {
                foreach (PeriferalsClass.Channal_class c in p.Channal)
                {
                    // Only type-2 channels get entries. Show and DeleteSettings apply the same
                    // filter, so other channels are never touched.
                    if (c.Type == 2)
                        c.ProfileValues.Add(new ProfileValClass(this, c, c.Calc));
                }
            }
            foreach (EventClass k in ParentDevice.Event)
            {
                k.ProfileValues.Add(new ProfileValClass(this, k, k.Calc));
            }
        }

        /// <summary>
        /// For each item, takes the first entry whose profile Index equals this one and writes it
        /// to the live item. With Write set it also calls SaveCOMSettings per item. Items with no
        /// matching entry keep their current value.
        /// </summary>
        public void Show(bool Write)
        {
            if (ParentDevice == null) return;
            foreach (PenClass k in ParentDevice.Pen)
            {
                foreach (PenClass.UstClass p in k.Ust)
                {
                    foreach (ProfileValClass v in p.ProfileValues)
                    {
                        if (v.ParentProfile.Index == Index)
                        {
                            p.Value = v.Value;
                            if (Write) p.SaveCOMSettings();
                            break;
                        }
                    }
                }
                foreach (PenClass.TrendClass p in k.Trend)
                {
                    foreach (ProfileValClass v in p.ProfileValues)
                    {
                        if (v.ParentProfile.Index == Index)
                        {
                            p.Value = v.Value;
                            if (Write) p.SaveCOMSettings();
                            break;
                        }
                    }
                }
            }


            foreach (PeriferalsClass p in ParentDevice.Periferals)
            {
                foreach (PeriferalsClass.Channal_class c in p.Channal)
                {
                    if (c.Type == 2)
                        foreach (ProfileValClass v in c.ProfileValues)
                        {
                            if (v.ParentProfile.Index == Index)
                            {
                                // Channels and events take the text value, not the numeric one.
                                c.Calc = v.StrValue;
                                if (Write) c.SaveCOMSettings();
                                break;
                            }
                        }
                }
            }
            foreach (EventClass k in ParentDevice.Event)
            {
                foreach (ProfileValClass v in k.ProfileValues)
                {
                    if (v.ParentProfile.Index == Index)
                    {
                        k.Calc = v.StrValue;
                        if (Write) k.SaveCOMSettings();
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Returns silently if the port does not open, which is tried with a 1000 argument. The
        /// progress bar shows 40 before writing and 100 after.
        /// </summary>
        public void Load()
        {
            if (!ParentDevice.oCOM.Open(Constants_Enums.ComPort[ParentDevice.ComId], Constants_Enums.ComSpeed[ParentDevice.OutCOM_BaudRate],1000)) return;
            try
            {
                MainForm.MForm.progressBar.Value = 40;MainForm.MForm.progressBar.Refresh();
                Show(true);
                MainForm.MForm.progressBar.Value = 100;MainForm.MForm.progressBar.Refresh();
                // DevAddress is formatted as plain decimal, so address 5 sends ":5;38;0000C8;00;".
                Threads.intCOM_thread.WriteParameters(":" + ParentDevice.DevAddress.ToString("D") + ";38;" + "0000C8" + ";" + "00" + ";");
            }
            catch (Exception e)
            {
                // An exception from Show or the write is reported through SetErrorEvent with code
                // 0 and is not rethrown.
                Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Сбой сохранения параметров в прибор. " + e.Message, 0));
            }
            finally
            {
                // The port is closed whether or not the write succeeded.
                if (!ParentDevice.oCOM.Close())
                {
                    Constants_Enums.SetErrorEvent(this,new ErrorEventArgs("Ошибка закрытия порта "+Constants_Enums.ComPort[ParentDevice.ComId],0));
                }
            }
            // The completion event is raised even after a caught failure.
            Constants_Enums.SetEVENTEvent(this,new EVENTEventArgs("Загрузка параметров завершена.", 0));
            MainForm.MForm.progressBar.Value = 0;
        }
        /// <summary>
        /// Removes this profile's entry from each item's list but leaves the profile object itself
        /// in place.
        /// </summary>
        public void DeleteSettings()
        {
            if (ParentDevice == null) return;
            foreach (PenClass k in ParentDevice.Pen)
            {
                foreach (PenClass.UstClass p in k.Ust)
                {
                    foreach (ProfileValClass v in p.ProfileValues)
                    {
                        if (v.ParentProfile.Index == Index)
                        {
                            // Leaving the loop right after Remove keeps the enumeration from
                            // moving on over the list it has just changed.
                            p.ProfileValues.Remove(v);
                            break;
                        }
                    }
                }
                foreach (PenClass.TrendClass p in k.Trend)
                {
                    foreach (ProfileValClass v in p.ProfileValues)
                    {
                        if (v.ParentProfile.Index == Index)
                        {
                            p.ProfileValues.Remove(v);
                            break;
                        }
                    }
                }
            }


            foreach (PeriferalsClass p in ParentDevice.Periferals)
            {
                foreach (PeriferalsClass.Channal_class c in p.Channal)
                {
                    if (c.Type == 2)
                        foreach (ProfileValClass v in c.ProfileValues)
                        {
                            if (v.ParentProfile.Index == Index)
                            {
                                c.ProfileValues.Remove(v);
                                break;
                            }
                        }
                }
            }
            foreach (EventClass k in ParentDevice.Event)
            {
                foreach (ProfileValClass v in k.ProfileValues)
                {
                    if (v.ParentProfile.Index == Index)
                    {
                        k.ProfileValues.Remove(v);
                        break;
                    }
                }
            }
        }
    }
}

/*
 * Binds the device settings menu to the device's data and opens editors for its rows. Before a
 * panel redraws, each row gets a getter delegate for its displayed text and either a setter
 * delegate or a domain object that later editing code uses. The panels cover network settings, a
 * user password list, the profile list, per-profile values for setpoints, trends, relay channels
 * and events, and the pen, setpoint and trend property panels. The Execute methods place the main
 * form's shared EditBox over a row's value area and store a setter in MForm.SetVal, so committed
 * text goes to the object bound during the last redraw. List panels lock each device collection's
 * SyncRoot while walking it, and the profile value panels read the profile from ProfileListPanel's
 * selected item, so a profile row must be selected before they redraw.
 */
using System;
using MenuVALMETRA;
using System.Windows.Forms;
using SELVETIX.Variables;
using System.Drawing;


using SELVETIX;

namespace Menu
{
    public partial class SELVETIX_Menu
    {
        #region Сеть
        /// <summary>
        /// Binds the six network rows to Device getters and setters by fixed index, so the index
        /// order must match the panel's item layout. Row 0 uses a list-value handler with
        /// EthernetIpArray as its choices, and rows 1 to 5 take free text through string setters.
        /// </summary>
        private void BeforeRedrawEthernetPanel(SubMenuPanel panel)
        {
            panel.GetItem(0).GetValStr = Device.Getstr_DHCPenable;
            panel.GetItem(0).ItemObject = new Menu_SetListVal_Handler(Device.Set_DHCPenable);
            panel.GetItem(0).ItemObjectCollection = Constants_Enums.EthernetIpArray;
            panel.GetItem(1).GetValStr = Device.Get_MACaddress;
            panel.GetItem(1).ItemObject = new Menu_SetStrVal_Handler(Device.Set_MACaddress);
            panel.GetItem(2).GetValStr = Device.Get_IPaddress;
            panel.GetItem(2).ItemObject = new Menu_SetStrVal_Handler(Device.Set_IPaddress);
            panel.GetItem(3).GetValStr = Device.Get_SubnetMask;
            panel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler(Device.Set_SubnetMask);
            panel.GetItem(4).GetValStr = Device.Get_Gateway;
            panel.GetItem(4).ItemObject = new Menu_SetStrVal_Handler(Device.Set_Gateway);
            panel.GetItem(5).GetValStr = Device.Getstr_TCPort;
            panel.GetItem(5).ItemObject = new Menu_SetStrVal_Handler(Device.Set_TCPort);
        }
        #endregion

        #region Пользователи
        /// <summary>
        /// Rebuilds the user list. It hides and clears the rows, then fills one row per user in
        /// collection order while holding the Users lock, so other code locking the same SyncRoot
        /// cannot change the list mid-walk.
        /// </summary>
        private void BeforeRedrawUserListPanel(SubMenuPanel panel)
        {
            // The bound ItemsCount - 1 leaves the last row untouched, so that row keeps its
            // visibility and ItemObject from before.
            for (int i = 0; i < panel.ItemsCount - 1; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            // The Count check only skips the walk: with no users every cleared row stays hidden.
            lock (Device.Users.SyncRoot)
            {
                if (Device.Users.Count > 0)
                {
                    int counter = 0;
                    foreach (Identify_User_class.UserClass User in (Device.Users))
                    {
                        MenuItemClass menuItem = panel.GetItem(counter);
                        // If GetItem returns null for the current position, the walk stops and the
                        // remaining users get no row.
                        if (menuItem == null) break;

                        menuItem.Name = User.Name;
                        // ExecuteUser checks that ItemObject holds a user before it opens the
                        // password editor.
                        menuItem.ItemObject = User;

                        if (User != null)
                        {
                            // The displayed value is a live getter, so each redraw shows the
                            // user's current password string rather than a copy.
                            menuItem.GetValStr = User.Getstr_Pass;

                            menuItem.Visible = true;
                        }
                        // The counter advances once per user, so row i shows the i-th user in the
                        // collection.
                        ++counter;
                    }
                }
            }
        }
        #endregion // Пользователя

        /// <summary>
        /// When the row holds a user, this opens the shared edit box over the row's value area with
        /// the current text and makes the user's password setter the target for committed text. The
        /// method returns false only if an exception is thrown. A row without a user returns true
        /// and does nothing.
        /// </summary>
        private bool ExecuteUser(MenuItemClass item)
        {
            try
            {

                if (item.ItemObject is Identify_User_class.UserClass)
                {
                    // The box takes its x position, width and height from the value rectangle and
                    // its y position from the row rectangle, so it covers only the value column of
                    // that row.
                    SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                    SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                    SELVETIX.MainForm.MForm.EditBox.Text = item.GetValStr();
                    // Tag keeps the edited row so the edit-box handling can find which item the
                    // text belongs to.
                    SELVETIX.MainForm.MForm.EditBox.Tag = item;
                    SELVETIX.MainForm.MForm.EditBox.Visible = true;
                    SELVETIX.MainForm.MForm.EditBox.Focus();
                    // SetVal is one shared slot, so opening any other editor replaces this binding
                    // before commit.
                    SELVETIX.MainForm.MForm.SetVal = (item.ItemObject as Identify_User_class.UserClass).Setstr_Pass;
                }

            }
            catch
            {
                return false;
            }
            return true;
        }

        #region Профиль

        /// <summary>
        /// Rows 2 to 4 are first made visible, and the switch then hides them for one device type
        /// constant. The other listed type and any unlisted type keep them visible. Setting them
        /// visible first matters because the panel is reused and the rows would otherwise keep the
        /// state the last redraw left.
        /// </summary>
        private void BeforeRedrawProfilePropertiesPanel(SubMenuPanel panel)
        {
            panel.GetItem(2).Visible = true;
            panel.GetItem(3).Visible = true;
            panel.GetItem(4).Visible = true;
            switch (Device.Type)
            {
                case Constants_Enums.SELVETIX_46:
                    {
                        panel.GetItem(2).Visible = true;
                        panel.GetItem(3).Visible = true;
                        panel.GetItem(4).Visible = true;
                        break;
                    }
                case Constants_Enums.SELVETIX_80:
                    {
                        panel.GetItem(2).Visible = false;
                        panel.GetItem(3).Visible = false;
                        panel.GetItem(4).Visible = false;
                        break;
                    }
            }
            // The profile row assigned here is what actions on this panel reach through
            // item.ParentPanel.ParentItem, and the title is a fixed prefix plus that row's name.
            panel.ParentItem = ProfileListPanel.SelectedItem;
            panel.Name = "Профиль: " + panel.ParentItem.Name;
        }

        /// <summary>
        /// Shows one row per setpoint of every pen for the selected profile. For each setpoint it
        /// looks up the ProfileValClass whose parent profile has the same Index as the selected
        /// one. If none matches, it creates one seeded from the setpoint's current Value and
        /// appends it, so after the visit the setpoint has an entry for this profile.
        /// </summary>
        private void BeforeRedrawprUstListPanel(SubMenuPanel panel)
        {
            try
            {
                // This is a direct cast, so if the selected row holds no ProfileClass it throws
                // and the empty catch ends the redraw before any row is changed.
                ProfileClass Profile = (ProfileClass)ProfileListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                int counter = 0;
                // The locks nest as Device.Pen first and then each pen's Ust list; code that takes
                // both should keep this order to avoid a deadlock.
                lock (Device.Pen.SyncRoot)
                {
                    foreach (PenClass Pen in (Device.Pen))
                    {
                        lock (Pen.Ust.SyncRoot)
                        {
                            if (Pen.Ust.Count > 0)
                            {
                                foreach (PenClass.UstClass Ust in (Pen.Ust))
                                {
                                    MenuItemClass menuItem = panel.GetItem(counter);
                                    ProfileValClass ProfileVal = null;
                                    // This break leaves only the current pen's setpoint loop. The
                                    // next pen asks GetItem for the same counter again, so while
                                    // that position keeps returning null no further rows are
                                    // filled.
                                    if (menuItem == null) break;

                                    // Example: the first time profile Index 2 is shown, an empty
                                    // list gets a new entry for profile 2. A later visit with
                                    // Index 2 finds that entry by the Index comparison, and a
                                    // visit with Index 3 appends a second entry.
                                    if (Ust.ProfileValues.Count == 0)
                                    {
                                        // Seeding from the setpoint's live Value means a profile
                                        // starts with whatever the device currently holds.
                                        ProfileVal = new ProfileValClass(Profile, Ust, Ust.Value);
                                        Ust.ProfileValues.Add(ProfileVal);
                                    }
                                    else
                                    {
                                        foreach (ProfileValClass PV in Ust.ProfileValues)
                                        {
                                            if (PV.ParentProfile.Index == Profile.Index)
                                            {
                                                ProfileVal = PV;
                                                break;
                                            }
                                        }
                                        if (ProfileVal == null)
                                        {
                                            ProfileVal = new ProfileValClass(Profile, Ust, Ust.Value);
                                            Ust.ProfileValues.Add(ProfileVal);
                                        }
                                    }
                                    menuItem.Name = Pen.Name + "/" + Ust.Name;
                                    menuItem.ItemObject = Ust;

                                    if (ProfileVal != null)
                                    {
                                        // SelectedProfileVal is the link ExecuteprUst edits. It
                                        // points at the entry for the profile shown in the most
                                        // recent redraw, so an edit must follow a redraw of this
                                        // panel for the intended profile.
                                        Ust.SelectedProfileVal = ProfileVal;
                                        menuItem.GetValStr = ProfileVal.Getstr_Value;

                                        menuItem.Visible = true;
                                    }
                                    ++counter;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Works the same way as the setpoint panel, but walks each pen's Trend list under the
        /// Device.Pen then Pen.Trend locks. New entries are seeded from Trend.Value, and each row
        /// shows the entry's numeric value through Getstr_Value.
        /// </summary>
        private void BeforeRedrawprTrdListPanel(SubMenuPanel panel)
        {
            try
            {
                ProfileClass Profile = (ProfileClass)ProfileListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                int counter = 0;
                lock (Device.Pen.SyncRoot)
                {
                    foreach (PenClass Pen in (Device.Pen))
                    {
                        lock (Pen.Trend.SyncRoot)
                        {
                            if (Pen.Trend.Count > 0)
                            {
                                foreach (PenClass.TrendClass Trend in (Pen.Trend))
                                {
                                    MenuItemClass menuItem = panel.GetItem(counter);
                                    ProfileValClass ProfileVal = null;
                                    // A null row ends only this pen's trend loop, and the next pen
                                    // retries the same counter.
                                    if (menuItem == null) break;

                                    if (Trend.ProfileValues.Count == 0)
                                    {
                                        ProfileVal = new ProfileValClass(Profile, Trend, Trend.Value);
                                        Trend.ProfileValues.Add(ProfileVal);
                                    }
                                    else
                                    {
                                        foreach (ProfileValClass PV in Trend.ProfileValues)
                                        {
                                            if (PV.ParentProfile.Index == Profile.Index)
                                            {
                                                ProfileVal = PV;
                                                break;
                                            }
                                        }
                                        if (ProfileVal == null)
                                        {
                                            ProfileVal = new ProfileValClass(Profile, Trend, Trend.Value);
                                            Trend.ProfileValues.Add(ProfileVal);
                                        }
                                    }
                                    menuItem.Name = Pen.Name + "/" + Trend.Name;
                                    menuItem.ItemObject = Trend;
                                    if (ProfileVal != null)
                                    {
                                        // ExecuteprTrd reads this SelectedProfileVal, so it always
                                        // refers to the profile used in the last redraw.
                                        Trend.SelectedProfileVal = ProfileVal;
                                        menuItem.GetValStr = ProfileVal.Getstr_Value;

                                        menuItem.Visible = true;
                                    }
                                    ++counter;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Walks peripherals and their channels under nested locks, but only channels whose Type is
        /// 2 get a row. Channels of other types neither take a row nor advance the counter. New
        /// entries are seeded from Channal.Calc, and each row shows the entry's text form, matching
        /// ExecuteprRel, which edits StrValue.
        /// </summary>
        private void BeforeRedrawprRelayListPanel(SubMenuPanel panel)
        {
            try
            {
                ProfileClass Profile = (ProfileClass)ProfileListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                int counter = 0;
                lock (Device.Periferals.SyncRoot)
                {
                    foreach (PeriferalsClass Perif in (Device.Periferals))
                    {
                        lock (Perif.Channal.SyncRoot)
                        {
                            if (Perif.Channal.Count > 0)
                            {
                                foreach (PeriferalsClass.Channal_class Channal in Perif.Channal)
                                {
                                    // Example: channels of types 1, 2 and 2 fill rows 0 and 1,
                                    // because the type-1 channel leaves the counter at 0.
                                    if (Channal.Type == 2)
                                    {
                                        MenuItemClass menuItem = panel.GetItem(counter);
                                        ProfileValClass ProfileVal = null;
                                        if (menuItem == null) break;

                                        if (Channal.ProfileValues.Count == 0)
                                        {
                                            ProfileVal = new ProfileValClass(Profile, Channal, Channal.Calc);
                                            Channal.ProfileValues.Add(ProfileVal);
                                        }
                                        else
                                        {
                                            foreach (ProfileValClass PV in Channal.ProfileValues)
                                            {
                                                if (PV.ParentProfile.Index == Profile.Index)
                                                {
                                                    ProfileVal = PV;
                                                    break;
                                                }
                                            }
                                            if (ProfileVal == null)
                                            {
                                                ProfileVal = new ProfileValClass(Profile, Channal, Channal.Calc);
                                                Channal.ProfileValues.Add(ProfileVal);
                                            }
                                        }
                                        menuItem.Name = Perif.Name + "/" + Channal.Name;
                                        menuItem.ItemObject = Channal;

                                        if (ProfileVal != null)
                                        {
                                            Channal.SelectedProfileVal = ProfileVal;
                                            // The relay and event rows display Getstr_StrValue
                                            // where the setpoint and trend rows use Getstr_Value,
                                            // because relay and event values are edited as text.
                                            menuItem.GetValStr = ProfileVal.Getstr_StrValue;

                                            menuItem.Visible = true;
                                        }
                                        ++counter;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Makes a single flat walk over Device.Event under its lock. Each row label is the event
        /// name alone, new entries are seeded from Event.Calc, and each row shows the entry's text
        /// value.
        /// </summary>
        private void BeforeRedrawprEventListPanel(SubMenuPanel panel)
        {
            try
            {
                ProfileClass Profile = (ProfileClass)ProfileListPanel.SelectedItem.ItemObject;
                for (int i = 0; i < panel.ItemsCount - 1; i++)
                {
                    panel.GetItem(i).Visible = false;
                    panel.GetItem(i).ItemObject = null;
                }
                int counter = 0;
                lock (Device.Event.SyncRoot)
                {
                    if (Device.Event.Count > 0)
                    {
                        foreach (EventClass Event in Device.Event)
                        {
                            MenuItemClass menuItem = panel.GetItem(counter);
                            ProfileValClass ProfileVal = null;
                            if (menuItem == null) break;

                            if (Event.ProfileValues.Count == 0)
                            {
                                ProfileVal = new ProfileValClass(Profile, Event, Event.Calc);
                                Event.ProfileValues.Add(ProfileVal);
                            }
                            else
                            {
                                foreach (ProfileValClass PV in (Event.ProfileValues))
                                {
                                    if (PV.ParentProfile.Index == Profile.Index)
                                    {
                                        ProfileVal = PV;
                                        break;
                                    }
                                }
                                if (ProfileVal == null)
                                {
                                    ProfileVal = new ProfileValClass(Profile, Event, Event.Calc);
                                    Event.ProfileValues.Add(ProfileVal);
                                }
                            }
                            menuItem.Name = Event.Name;
                            menuItem.ItemObject = Event;
                            if (ProfileVal != null)
                            {
                                // ExecuteprEvnt reads this selected entry when the row is edited.
                                Event.SelectedProfileVal = ProfileVal;
                                menuItem.GetValStr = ProfileVal.Getstr_StrValue;

                                menuItem.Visible = true;
                            }
                            ++counter;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Opens the edit box with the ToString of the numeric Value held by the setpoint's
        /// SelectedProfileVal and commits through that entry's Setstr_Value. The edit therefore
        /// changes the value stored for the profile, not the setpoint's own Value. Any exception,
        /// including a missing selected entry, makes it return false.
        /// </summary>
        private bool ExecuteprUst(MenuItemClass item)
        {
            try
            {
                if (item.ItemObject != null)
                {
                    if (item.ItemObject is PenClass.UstClass)
                    {
                        PenClass.UstClass ust = item.ItemObject as PenClass.UstClass;
                        SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                        SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                        SELVETIX.MainForm.MForm.EditBox.Text = ust.SelectedProfileVal.Value.ToString();
                        SELVETIX.MainForm.MForm.EditBox.Tag = item;
                        SELVETIX.MainForm.MForm.EditBox.Visible = true;
                        SELVETIX.MainForm.MForm.EditBox.Focus();
                        SELVETIX.MainForm.MForm.SetVal = ust.SelectedProfileVal.Setstr_Value;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Trend counterpart of ExecuteprUst: it edits the numeric Value of the trend entry for the
        /// profile shown in the last redraw.
        /// </summary>
        private bool ExecuteprTrd(MenuItemClass item)
        {
            try
            {
                if (item.ItemObject != null)
                {
                    if (item.ItemObject is PenClass.TrendClass)
                    {
                        PenClass.TrendClass trend = item.ItemObject as PenClass.TrendClass;
                        SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                        SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                        SELVETIX.MainForm.MForm.EditBox.Text = trend.SelectedProfileVal.Value.ToString();
                        SELVETIX.MainForm.MForm.EditBox.Tag = item;
                        SELVETIX.MainForm.MForm.EditBox.Visible = true;
                        SELVETIX.MainForm.MForm.EditBox.Focus();
                        SELVETIX.MainForm.MForm.SetVal = trend.SelectedProfileVal.Setstr_Value;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Relay counterpart that works on the text form: the box starts with StrValue and commits
        /// through Setstr_StrValue of the channel's selected profile entry.
        /// </summary>
        private bool ExecuteprRel(MenuItemClass item)
        {
            try
            {
                if (item.ItemObject != null)
                {
                    if (item.ItemObject is PeriferalsClass.Channal_class)
                    {
                        PeriferalsClass.Channal_class relay = item.ItemObject as PeriferalsClass.Channal_class;
                        SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                        SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                        SELVETIX.MainForm.MForm.EditBox.Text = relay.SelectedProfileVal.StrValue;
                        SELVETIX.MainForm.MForm.EditBox.Tag = item;
                        SELVETIX.MainForm.MForm.EditBox.Visible = true;
                        SELVETIX.MainForm.MForm.EditBox.Focus();
                        SELVETIX.MainForm.MForm.SetVal = relay.SelectedProfileVal.Setstr_StrValue;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Event counterpart: it edits the selected profile entry's StrValue through
        /// Setstr_StrValue.
        /// </summary>
        private bool ExecuteprEvnt(MenuItemClass item)
        {
            try
            {
                if (item.ItemObject != null)
                {
                    if (item.ItemObject is EventClass)
                    {
                        EventClass evnt = item.ItemObject as EventClass;
                        SELVETIX.MainForm.MForm.EditBox.Location = new Point(item.ValRect.X, item.Rect.Y);
                        SELVETIX.MainForm.MForm.EditBox.Size = new Size(item.ValRect.Width, item.ValRect.Height);
                        SELVETIX.MainForm.MForm.EditBox.Text = evnt.SelectedProfileVal.StrValue;
                        SELVETIX.MainForm.MForm.EditBox.Tag = item;
                        SELVETIX.MainForm.MForm.EditBox.Visible = true;
                        SELVETIX.MainForm.MForm.EditBox.Focus();
                        SELVETIX.MainForm.MForm.SetVal = evnt.SelectedProfileVal.Setstr_StrValue;
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// After a Yes answer, and only while any profile exists, this hides this panel and its
        /// parent panel and clears Focused two panel levels up. It then calls DeleteSettings on the
        /// row's profile, removes the profile from Device.Profile and shows the list panel again.
        /// It returns true only on that path; a No answer or an empty list returns false.
        /// </summary>
        private bool DelProfile(MenuItemClass item)
        {
            if (MessageBox.Show(Constants_Enums.DelProfStrText, Constants_Enums.DelProfStrCaption, MessageBoxButtons.YesNo) ==
                DialogResult.Yes)
            {
                if (Device.Profile.Count > 0)
                {
                    item.ParentPanel.Hide();
                    item.ParentPanel.ParentItem.ParentPanel.Hide();
                    // The chain runs from this panel to its parent profile row, to the list panel
                    // holding that row, to the list panel's parent row, and then to that row's
                    // panel, whose focus is cleared.
                    item.ParentPanel.ParentItem.ParentPanel.ParentItem.ParentPanel.Focused = false;
                    (item.ItemObject as ProfileClass).DeleteSettings();
                    // The index comes from the list panel's selection rather than from a search
                    // for the profile, so it relies on the list rows matching Device.Profile
                    // order. BeforeRedrawProfileListPanel builds the rows that way, one row per
                    // profile in collection order.
                    Device.Profile.RemoveAt(item.ParentPanel.ParentItem.ParentPanel.SelectedIndex);
                    item.ParentPanel.ParentItem.ParentPanel.Show();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// After a Yes answer, this loads the profile held by the panel's parent row and then
        /// reports success. It returns false only when an exception is thrown, including one from
        /// Load. A No answer, or a parent row holding no profile, returns true with nothing loaded.
        /// </summary>
        private bool ExecuteLoadProf(MenuItemClass item)
        {
            try
            {

                if (item.ParentPanel.ParentItem.ItemObject is ProfileClass)
                {
                    if (MessageBox.Show(Constants_Enums.LoadProfStrText,
                                        Constants_Enums.LoadProfStrCaption, MessageBoxButtons.YesNo) ==
                                        DialogResult.Yes)
                    {
                        (item.ParentPanel.ParentItem.ItemObject as ProfileClass).Load();
                        MessageBox.Show("Профиль загружен.", Constants_Enums.ShowProfStrCaption, MessageBoxButtons.OK);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same flow as ExecuteLoadProf, but it calls Show(false) on the parent row's profile and
        /// reports that the profile was restored.
        /// </summary>
        private bool ExecuteShowProf(MenuItemClass item)
        {
            try
            {

                if (item.ParentPanel.ParentItem.ItemObject is ProfileClass)
                {
                    if (MessageBox.Show(Constants_Enums.ShowProfStrText,
                                        Constants_Enums.ShowProfStrCaption, MessageBoxButtons.YesNo) ==
                                        DialogResult.Yes)
                    {
                        (item.ParentPanel.ParentItem.ItemObject as ProfileClass).Show(false);
                        MessageBox.Show("Профиль восстановлен.", Constants_Enums.ShowProfStrCaption, MessageBoxButtons.OK);
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds a profile with an empty name only while the count is below MaxProfileCount, then
        /// redraws this panel so the new row appears. Example: with a maximum of 4, a count of 3
        /// adds a profile and returns true, while a count of 4 shows the limit warning and returns
        /// false.
        /// </summary>
        private bool AddProfile(MenuItemClass item)
        {
            if (Device.Profile.Count < Device.MaxProfileCount)
            {
                Device.AddProfile("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(Constants_Enums.ExtLimitStrText,Constants_Enums.WarningCaption);
            }
            return false;

        }

        /// <summary>
        /// The loop clears every row, unlike the other list panels. It then gives each profile a
        /// row that leads to ProfilePropertiesPanel and carries the profile object.
        /// </summary>
        private void BeforeRedrawProfileListPanel(SubMenuPanel panel)
        {
            // очищаются все MaxProfileCount строк: последняя тоже занята профилем
            for (int i = 0; i < panel.ItemsCount; i++)
            {
                panel.GetItem(i).Visible = false;
                panel.GetItem(i).ItemObject = null;
            }
            // The lock keeps other code that locks Device.Profile.SyncRoot from changing the list
            // while rows are matched to positions, which DelProfile's index-based removal depends
            // on.
            lock (Device.Profile.SyncRoot)
            {
                if (Device.Profile.Count > 0)
                {
                    int counter = 0;
                    foreach (ProfileClass Profile in (Device.Profile))
                    {
                        MenuItemClass menuItem = panel.GetItem(counter);
                        if (menuItem == null) break;

                        menuItem.Name = Profile.Name;
                        // Every profile row points at the same properties panel instance, which
                        // finds out which profile to show from ProfileListPanel's selection during
                        // its own redraw.
                        menuItem.NextPanel = ProfilePropertiesPanel;
                        menuItem.ItemObject = Profile;
                        menuItem.Visible = true;
                        ++counter;
                    }
                }
            }
        }
        /// <summary>
        /// Binds the shared properties panel to the chosen profile before that panel opens. Row 0
        /// reads and writes the profile name through delegates bound to this profile instance, and
        /// row 7 carries the profile object itself. The method always returns true, and it throws
        /// if the row holds no profile.
        /// </summary>
        private bool ExecuteProfile(MenuItemClass item)
        {
            ProfilePropertiesPanel.GetItem(0).GetValStr = (item.ItemObject as ProfileClass).Get_Name;
            ProfilePropertiesPanel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((item.ItemObject as ProfileClass).Set_Name);
            ProfilePropertiesPanel.GetItem(7).ItemObject = item.ItemObject;
            return true;
        }

        #endregion //Профиль

        #region ПерьЯ
        /// <summary>
        /// Adopts the selected pen row as parent and builds the title from its name. Rows 10, 15,
        /// 16, 21 and 22 are made visible, and the switch then hides them for one device type
        /// constant. The other listed type and any unlisted type leave them visible.
        /// </summary>
        private void BeforeRedrawPenPropertiesPanel(SubMenuPanel panel)
        {
            panel.ParentItem = PenListPanel.SelectedItem;
            panel.Name = "Перо: " + panel.ParentItem.Name;

            // These rows are reset to visible on every redraw because the panel is reused, and
            // otherwise an earlier hiding redraw would carry over to a later one.
            panel.GetItem(10).Visible = true;
            panel.GetItem(15).Visible = true;
            panel.GetItem(16).Visible = true;
            panel.GetItem(21).Visible = true;
            panel.GetItem(22).Visible = true;
            
            switch (Device.Type)
            {
                case Constants_Enums.SELVETIX_46:
                    {
                        break;
                    }
                case Constants_Enums.SELVETIX_80:
                    {
                        panel.GetItem(10).Visible = false;
                        panel.GetItem(15).Visible = false;
                        panel.GetItem(16).Visible = false;
                        panel.GetItem(21).Visible = false;
                        panel.GetItem(22).Visible = false;
                        break;
                    }
            }
        }

        /// <summary>
        /// Binds the setpoint properties panel to the selected setpoint. Rows 0, 1, 3 and 7 take
        /// free text, rows 4 to 6 are list choices with their own collections, and row 8 carries
        /// the setpoint object. Row 2 is left unbound. The delegates are bound to this setpoint
        /// instance, so the panel must be redrawn after the selection changes.
        /// </summary>
        private void BeforeRedrawUstPropertiesPanel(SubMenuPanel panel)
        {
            panel.ParentItem = UstListPanel.SelectedItem;
            panel.Name = "Уставка: " + panel.ParentItem.Name;
            panel.GetItem(0).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Get_Name;
            panel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_Name);
            panel.GetItem(1).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Getstr_Value;
            panel.GetItem(1).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_Value);
            panel.GetItem(3).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Getstr_Gister;
            panel.GetItem(3).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_Gister);
            panel.GetItem(4).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Getstr_Type;
            panel.GetItem(4).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_Type);
            panel.GetItem(4).ItemObjectCollection = Constants_Enums.UstType;
            panel.GetItem(5).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Getstr_Cost;
            panel.GetItem(5).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_Cost);
            panel.GetItem(5).ItemObjectCollection = Constants_Enums.UstCostType;
            panel.GetItem(6).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Getstr_Major;
            panel.GetItem(6).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_Major);
            panel.GetItem(6).ItemObjectCollection = Constants_Enums.MajorType;
            panel.GetItem(7).GetValStr = (panel.ParentItem.ItemObject as PenClass.UstClass).Getstr_TimeOut;
            panel.GetItem(7).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.UstClass).Set_TimeOut);
            panel.GetItem(8).ItemObject = panel.ParentItem.ItemObject;
            // Row 5 is reset to visible before the switch hides it for one device type, so a
            // reused panel does not keep an earlier hidden state.
            panel.GetItem(5).Visible = true; 
            switch (Device.Type)
            {
                case Constants_Enums.SELVETIX_46:
                    {
                        panel.GetItem(5).Visible = true;
                        break;
                    }
                case Constants_Enums.SELVETIX_80:
                    {
                        panel.GetItem(5).Visible = false;
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Binds the trend properties panel to the selected trend. Rows 0, 1 and 4 take free text,
        /// row 3 is a list choice from TrendType, and row 5 carries the trend object. Row 2 is left
        /// unbound, and no row depends on the device type.
        /// </summary>
        private void BeforeRedrawTrdPropertiesPanel(SubMenuPanel panel)
        {
            panel.ParentItem = TrdListPanel.SelectedItem;
            panel.Name = "Тренд: " + panel.ParentItem.Name;
            panel.GetItem(0).GetValStr = (panel.ParentItem.ItemObject as PenClass.TrendClass).Get_Name;
            panel.GetItem(0).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.TrendClass).Set_Name);
            panel.GetItem(1).GetValStr = (panel.ParentItem.ItemObject as PenClass.TrendClass).Getstr_Value;
            panel.GetItem(1).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.TrendClass).Set_Value);
            panel.GetItem(3).GetValStr = (panel.ParentItem.ItemObject as PenClass.TrendClass).Getstr_Type;
            panel.GetItem(3).ItemObject = new Menu_SetListVal_Handler((panel.ParentItem.ItemObject as PenClass.TrendClass).Set_Type);
            panel.GetItem(3).ItemObjectCollection = Constants_Enums.TrendType;
            panel.GetItem(4).GetValStr = (panel.ParentItem.ItemObject as PenClass.TrendClass).Getstr_TimeTrend;
            panel.GetItem(4).ItemObject = new Menu_SetStrVal_Handler((panel.ParentItem.ItemObject as PenClass.TrendClass).Set_TimeTrend);
            panel.GetItem(5).ItemObject = panel.ParentItem.ItemObject;
        }
        #endregion // ПерьЯ

        #region Пера

        /// <summary>
        /// Finds the pen four links up: from this row's panel to its parent row, to that row's
        /// panel, to that panel's parent row, whose ItemObject is the pen. It adds a setpoint with
        /// an empty name while the pen is below MaxUstCount and redraws this panel; at the limit it
        /// warns and returns false.
        /// </summary>
        private bool AddUst(MenuItemClass item)
        {
            PenClass Pen = item.ParentPanel.ParentItem.ParentPanel.ParentItem.ItemObject as PenClass;
            if (Pen.Ust.Count < Pen.MaxUstCount)
            {
                Pen.AddUst("");
                item.ParentPanel.Redraw();
                return true;
            }
            else
            {
                MessageBox.Show(Constants_Enums.ExtLimitStrText, Constants_Enums.WarningCaption);
            }
            return false;
        }
        #endregion // Пера
    }
}

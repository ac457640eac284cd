/*
 * Builds the whole configuration menu in one constructor pass: the root actions, a Settings branch
 * (relays, analog outputs, recorder settings, peripherals and channels, pens with setpoints and
 * trends, events, reports, screens, users, file actions) and a library profile branch. Each
 * variable-length list is a Paging panel with a fixed pool of hidden "need" placeholders, sized
 * from constants or Device.Max* limits, and one shared properties panel on placeholder 0. Items
 * get ExecuteItem handlers and panels get BeforeRedraw handlers of this class, and chosen items
 * also go into SceneCOMItems or SceneUSBItems. The field initializers read the main form's Device
 * and AccessC, so MForm must be built first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MenuVALMETRA;
using SELVETIX.Variables;


namespace Menu
{
    public partial class SELVETIX_Menu
    {

        /// <summary>
        /// This is the shared device model from the main form, not a copy. The menu reads its
        /// capacity limits (Max*Count, MODE) while building lists.
        /// </summary>
        public SELVETIX.Variables.DeviceVariables Device = SELVETIX.MainForm.MForm.Device;
        /// <summary>
        /// Items added to SceneCOMItems and SceneUSBItems are grouped by reference. The same item
        /// may appear in either list, and separators are included too.
        /// </summary>
        public System.Collections.ArrayList SceneCOMItems = new System.Collections.ArrayList();
        public System.Collections.ArrayList SceneUSBItems = new System.Collections.ArrayList();
        /// <summary>
        /// Read from the main form once, when the menu object is created, just like Device. The
        /// constructor body does not use it.
        /// </summary>
        private SELVETIX.Variables.Identify_User_class AccessC = SELVETIX.MainForm.MForm.AccessC;
        /// <summary>
        /// These three dialogs are created together with the menu object and last as long as it
        /// does. Only MainConnectForm is public; the other two can be reached only from inside this
        /// class.
        /// </summary>
        private SELVETIX.ProgProperties MainPropertiesForm = new SELVETIX.ProgProperties();
        public SELVETIX.ConnectProperties MainConnectForm = new SELVETIX.ConnectProperties();
        private SELVETIX.ConnectDev ConnectDevForm = new SELVETIX.ConnectDev();
        /// <summary>
        /// The constructor changes only one thing on this style: the item font color, which it sets
        /// to gray.
        /// </summary>
        private MenuVALMETRA.MenuStyleClass DisabledStyle = new MenuVALMETRA.MenuStyleClass();
        #region Формы дискретных и аналоговых данных 
        /// <summary>
        /// One picker of each kind serves every add request from the menu, so each form keeps its
        /// state between uses. AddDataForPenForm.ShowDialog therefore resets its own lists and
        /// column on each call.
        /// </summary>
        public AddDiskrDataForm AddDiskrForm = new AddDiskrDataForm();
        public AddDataForPenForm AddDataForm = new AddDataForPenForm();
        #endregion

        /// <summary>
        /// Builds the whole menu tree once. The field initializers above run before this body, so
        /// SELVETIX.MainForm.MForm must already exist, with its Device and AccessC set. The Device.Max*
        /// counts read below are fixed at this moment; changing them later does not resize any list
        /// built here.
        /// </summary>
        public SELVETIX_Menu()
        {

            #region Корневой уровень
            // The menu area is inset 5 px inside the main form's MenuPanel and is 785 x 490 px.
            System.Drawing.Rectangle panBounds = new Rectangle(5, 5, 785, 490);
            // menu is the root of the tree. Every panel created below is reached from
            // menu.BaseNode, and its drawing is confined to panBounds inside MForm.MenuPanel.
            menu = new MenuVALMETRA.MainMenu("Главное меню", SELVETIX.MainForm.MForm.MenuPanel, panBounds);
            // BeforeRedraw handlers are attached one per panel. The root gets
            // BeforeRedrawMainPanel, and each submenu and list below gets its own handler when it
            // is created.
            menu.BaseNode.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawMainPanel);
            //New Item Styles...
            DisabledStyle.ItemFontColor = Color.Gray;
            #region Проверка связи
            // item0 starts as the link-check root item and is then reused as a scratch reference
            // for every item created afterwards. At any point it holds only the most recently
            // added item, so code that needs an item later must keep it in its own variable, as
            // item11, item12 and item4 do.
            MenuVALMETRA.MenuItemClass item0 = menu.BaseNode.AddItem("Проверка связи");
            // The root items placed in SceneCOMItems are link check, read, write and profiles.
            // Settings itself goes into neither group.
            SceneCOMItems.Add(item0);
            item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteConnect);
            #endregion
            #region Чтение настроек
            MenuVALMETRA.MenuItemClass item11 = menu.BaseNode.AddItem("Чтение настроек");
            SceneCOMItems.Add(item11);
            item11.Type = MenuVALMETRA.ItemTypeEnum.Exec;
            item11.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteRead);
            #endregion
            #region Настройки
            // Unlike the Exec root items, Settings is a Next item and has no ExecuteItem handler.
            // Its content is the panel created on the next line, and everything built below hangs
            // from it.
            MenuVALMETRA.MenuItemClass item1 = menu.BaseNode.AddItem("Настройки");
            item1.Type = MenuVALMETRA.ItemTypeEnum.Next;
            MenuVALMETRA.SubMenuPanel item1Panel = item1.CreateNextPanel("Настройки");
            // Every CreateNextPanel result is checked for null. If this one is null, the whole
            // Settings subtree is skipped, and none of the list or properties panel fields from
            // RelayListPanel through UserListPanel is assigned here; only the profile branch at
            // root level is still built.
            if (item1Panel != null)
            {

                // Settings-level groups (this panel and recorder settings) and the peripheral,
                // channel, pen, setpoint, trend, event, report and screen properties panels use
                // Intersect. Every list panel, plus the relay, current output and profile
                // properties panels, uses Paging.
                item1Panel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                item1Panel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawSetPanel);

                #region Релейные выходы
                // Relay outputs is the first row of Settings; analog outputs, recorder settings,
                // pens, events, reports, screens and users follow in the order of these AddItem
                // calls.
                item0 = item1Panel.AddItem("Релейные выходы");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // The relay list is kept in the RelayListPanel field. Its profile value list, by
                // contrast, is only the local RelayPrListPanel and cannot be reached once this
                // block ends.
                RelayListPanel = item0.CreateNextPanel("Реле");
                if (RelayListPanel != null)
                {
                    RelayListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    // Fixed lists all get the same four settings: Numerical, ZeroBased = false, an
                    // empty PrefixNumerical and CanAdded = false. Lists the user can grow differ
                    // by CanAdded = true with a CanAddedFunc, and data lists also use the "D"
                    // prefix.
                    RelayListPanel.Numerical = true;
                    RelayListPanel.ZeroBased = false;
                    RelayListPanel.PrefixNumerical = "";
                    RelayListPanel.CanAdded = false;
                    RelayListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawRelayListPanel);
                    // Every list panel gets a fixed pool of hidden "need" placeholders. The loop
                    // count is the most entries that panel can ever show, so a device with more
                    // than 60 relays would have entries with no item.
                    for (int i = 0; i < 60; i++)
                    {
                        // All placeholders in the tree start with the text "need" and are hidden.
                        // What a row finally shows is left to the list's BeforeRedraw handler
                        // attached above.
                        item0 = RelayListPanel.AddItem("need");
                        item0.Visible = false;
                        // All 60 relay placeholders share one ExecuteRelay delegate. Nothing in
                        // this loop gives an item its own relay number; only its position in
                        // RelayListPanel tells rows apart.
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteRelay);
                    }
                    // There is one properties panel per list, hung on item 0 only. It needs the
                    // loop above to have added at least one item, or GetItem(0) has nothing to
                    // return.
                    RelayPropertiesPanel = RelayListPanel.GetItem(0).CreateNextPanel("Реле: ");
                    // The relay properties panel lists, in this order: data for calculations,
                    // calculation, profiles and majority logic. Adding a row in between changes
                    // the position of every row after it.
                    if (RelayPropertiesPanel != null)
                    {
                        RelayPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        RelayPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawRelayPropertiesPanel);
                        // The data-for-calculations entries of relays, current outputs, pens,
                        // events and reports all go into SceneUSBItems, while the matching profile
                        // entries go into SceneCOMItems.
                        item0 = RelayPropertiesPanel.AddItem("Данные для вычислений");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // DataItem is a local name used only inside this block. Every properties
                        // panel below declares its own DataItem inside its own braces, so two of
                        // them never refer to the same panel.
                        MenuVALMETRA.SubMenuPanel DataItem = item0.CreateNextPanel("Дискретные данные");
                        if (DataItem != null)
                        {
                            DataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DataItem.Numerical = true;
                            DataItem.ZeroBased = false;
                            DataItem.PrefixNumerical = "D";
                            // The add callback is attached before CanAdded is turned on, so the
                            // list never allows adding without a handler. Lists with CanAdded =
                            // false get no add callback at all.
                            DataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddRelData);
                            DataItem.CanAdded = true;
                            DataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawRelayDataListPanel);
                            // Each of the 20 relay data rows is wired to DelRelData, and adding
                            // goes through AddRelData on the panel. The pool is a fixed 20 and
                            // does not follow any Device limit.
                            for (int i = 0; i < 20; i++)
                            {
                                item0 = DataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelRelData);
                            }
                        }
                        // Calculation is a plain value row: it has ExecuteDevicePar and no Type
                        // set, like most value fields inside properties panels.
                        item0 = RelayPropertiesPanel.AddItem("Расчёт");
                        // ValueLength sets the width given to the value column. Calculation and
                        // list fields in the relay and current output panels use 150; most other
                        // fields use 120.
                        item0.ValueLength = 150;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // The profile links in the relay, setpoint, trend and event properties
                        // panels all go into SceneCOMItems, as does the root Profiles item.
                        item0 = RelayPropertiesPanel.AddItem("Профили: ");
                        SceneCOMItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel RelayPrListPanel = item0.CreateNextPanel("Значения профилей");
                        if (RelayPrListPanel != null)
                        {
                            RelayPrListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            RelayPrListPanel.Numerical = true;
                            RelayPrListPanel.ZeroBased = false;
                            RelayPrListPanel.PrefixNumerical = "";
                            RelayPrListPanel.CanAdded = false;
                            RelayPrListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawRelayPrListPanel);
                            // Profile value pools are sized from Device.MaxProfileCount, read once
                            // here. For example, MaxProfileCount = 4 gives 4 rows in each profile
                            // value list. The loop uses j instead of i but otherwise follows the
                            // usual pattern.
                            for (int j = 0; j < Device.MaxProfileCount; j++)
                            {
                                item0 = RelayPrListPanel.AddItem("need");
                                item0.Visible = false;
                                // Profile value rows get a 120 value width, unlike the relay and
                                // current output placeholders, which set none.
                                item0.ValueLength = 120;
                                // The relay profile rows use ExecuteEvntPr, the same handler as
                                // the event profile rows in the events region.
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteEvntPr);
                            }
                        }
                        // Majority logic is the last relay property and is wired to
                        // ExecuteListPar, while calculation uses ExecuteDevicePar.
                        item0 = RelayPropertiesPanel.AddItem("Мажоритарная логика");
                        item0.ValueLength = 150;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                    }
                }
                #endregion
                #region Аналоговые выходы
                item0 = item1Panel.AddItem("Аналоговые выходы");
                // On PMT69 the analog output branch is hidden, but it is still built. The panel
                // fields stay non-null for every device type.
                if (SELVETIX.Variables.Constants_Enums.DevType == SELVETIX.Variables.Constants_Enums.DeviceType.PMT69)
                    item0.Visible = false;
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // PVIListPanel follows the relay list pattern: a 60-item pool, one properties
                // panel on item 0 and a 20-row data list. Its rows, however, run ExecutePVI.
                PVIListPanel = item0.CreateNextPanel("Токовые выходы");
                if (PVIListPanel != null)
                {
                    PVIListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    PVIListPanel.Numerical = true;
                    PVIListPanel.ZeroBased = false;
                    PVIListPanel.PrefixNumerical = "";
                    PVIListPanel.CanAdded = false;
                    PVIListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPVIListPanel);
                    for (int i = 0; i < 60; i++)
                    {
                        item0 = PVIListPanel.AddItem("need");
                        item0.Visible = false;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecutePVI);
                    }
                    // The current output properties hang on PVIListPanel item 0. The fixed pool of
                    // 60 guarantees that this item exists, so GetItem(0) always has something to
                    // return here.
                    PVIPropertiesPanel = PVIListPanel.GetItem(0).CreateNextPanel("Токовый выход: ");
                    if (PVIPropertiesPanel != null)
                    {
                        PVIPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        PVIPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPVIPropertiesPanel);
                        item0 = PVIPropertiesPanel.AddItem("Данные для вычислений");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // This panel's title differs from the relay one (source data rather than
                        // discrete data). Its rows run DelPVIData, and adding runs AddPVIData.
                        MenuVALMETRA.SubMenuPanel DataItem = item0.CreateNextPanel("Исходные данные");
                        if (DataItem != null)
                        {
                            DataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DataItem.Numerical = true;
                            DataItem.ZeroBased = false;
                            DataItem.PrefixNumerical = "D";
                            DataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddPVIData);
                            DataItem.CanAdded = true;
                            DataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPVIDataListPanel);
                            // The current output data pool is a fixed 20, the same as the relay
                            // data pool.
                            for (int i = 0; i < 20; i++)
                            {
                                item0 = DataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelPVIData);
                            }
                        }
                        // All four current output properties use the 150 width: calculation,
                        // output type, and the upper and lower conversion limits. The type uses
                        // ExecuteListPar; the other three use ExecuteDevicePar.
                        item0 = PVIPropertiesPanel.AddItem("Расчёт : ");
                        item0.ValueLength = 150;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                        item0 = PVIPropertiesPanel.AddItem("Тип токового выхода : ");
                        item0.ValueLength = 150;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteListPar);
                        item0 = PVIPropertiesPanel.AddItem("Верх диап. преобразования : ");
                        item0.ValueLength = 150;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                        item0 = PVIPropertiesPanel.AddItem("Низ диап. преобразования : ");
                        item0.ValueLength = 150;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteDevicePar);
                    }
                }
                #endregion
                #region Настройки регистратора
                item0 = item1Panel.AddItem("Настройки регистратора");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // item2Panel is declared here as a local of the Settings block, which is why the
                // screen branch further down can reassign it.
                MenuVALMETRA.SubMenuPanel item2Panel = item0.CreateNextPanel("Настройки регистратора");
                if (item2Panel != null)
                {
                    item2Panel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                    item2Panel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawSettingsPanel);
                    #region Настройки прибора
                    // In the recorder settings panel each item sets Type explicitly (Exec, or None
                    // for display rows). Items in properties panels leave Type alone unless they
                    // open a submenu.
                    item0 = item2Panel.AddItem("Имя прибора: ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    // Device type and serial number are Type None and have no handler attached, so
                    // they only show a value. Both go into SceneCOMItems.
                    item0 = item2Panel.AddItem("Тип прибора:");
                    SceneCOMItems.Add(item0);
                    item0.Type = MenuVALMETRA.ItemTypeEnum.None;
                    item0.ValueLength = 120;
                    item0 = item2Panel.AddItem("Зав. номер:");
                    SceneCOMItems.Add(item0);
                    item0.Type = MenuVALMETRA.ItemTypeEnum.None;
                    item0.ValueLength = 120;
                    // Separator rows are plain text items made inactive so they cannot be
                    // selected. Their label is only a line of underscores.
                    item0 = item2Panel.AddItem("_________________________________________");
                    item0.Active = false;
                    // Network address uses ExecuteDevicePar, while COM port speed below uses
                    // ExecuteListPar. A separator closes this communication block.
                    item0 = item2Panel.AddItem("Сетевой адрес:");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    item0 = item2Panel.AddItem("Скорость СОМ порта:  ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                    item0 = item2Panel.AddItem("_________________________________________");
                    item0.Active = false;
                    #endregion
                    #region Периферийные устройства
                    item0 = item2Panel.AddItem("Устройства ввода / вывода");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    // PerifListPanel is the peripheral list. Unlike the relay and current output
                    // lists, it can grow, through AddPeriferal.
                    PerifListPanel = item0.CreateNextPanel("Устройства ввода / вывода");
                    if (PerifListPanel != null)
                    {
                        PerifListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        PerifListPanel.Numerical = true;
                        PerifListPanel.ZeroBased = false;
                        PerifListPanel.PrefixNumerical = "";
                        PerifListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddPeriferal);
                        PerifListPanel.CanAdded = true;
                        PerifListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPerifListPanel);
                        // The pool has exactly Device.MaxPeriferalsCount items, with no +1. With a
                        // limit of 0 the loop adds nothing, and GetItem(0) below has no item to
                        // hang the properties panel on.
                        for (int i = 0; i < Device.MaxPeriferalsCount; i++)
                        {
                            item0 = PerifListPanel.AddItem("need");
                            item0.Visible = false;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecutePerif);
                        }
                        // The single peripheral properties panel serves every row. Everything down
                        // to the delete row is built inside it, including the channel list and the
                        // channel properties.
                        PerifPropertiesPanel = PerifListPanel.GetItem(0).CreateNextPanel("Устройство: ");
                        if (PerifPropertiesPanel != null)
                        {
                            PerifPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                            PerifPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPerifPropertiesPanel);
                            item0 = PerifPropertiesPanel.AddItem("Имя : ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                            item0 = PerifPropertiesPanel.AddItem("Тип : ");
                            // Type has the widest value column in the tree, 220.
                            item0.ValueLength = 220;
                            // The device type can be edited only when Device.MODE is 1. In any
                            // other mode the item has no ExecuteItem handler, so it only displays
                            // the value.
                            if (Device.MODE == (byte)Device_MODE.NoLink)
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            // The network address row is created hidden and with no handler. It
                            // still keeps its place between type and channels, so the rows after
                            // it keep their positions.
                            item0 = PerifPropertiesPanel.AddItem("Сетевой адрес: ");
                            item0.Visible = false;
                            item0.ValueLength = 120;
                            item0 = PerifPropertiesPanel.AddItem("Каналы ");
                            item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                            // ChanListPanel sits inside the peripheral properties panel. It cannot
                            // be grown from the menu, because CanAdded is false and no
                            // CanAddedFunc is set.
                            ChanListPanel = item0.CreateNextPanel("Каналы ");
                            if (ChanListPanel != null)
                            {
                                ChanListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                ChanListPanel.Numerical = true;
                                ChanListPanel.ZeroBased = false;
                                ChanListPanel.PrefixNumerical = "";
                                ChanListPanel.CanAdded = false;
                                ChanListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawChanListPanel);
                                // The channel pool size is Device.MaxDataCount, read once here.
                                // The same limit sizes the event data pool in the second event
                                // build in the users section.
                                for (int i = 0; i < Device.MaxDataCount; i++)
                                {
                                    item0 = ChanListPanel.AddItem("need");
                                    item0.Visible = false;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteChannal);
                                }
                                // A single channel properties panel is shared by all channel rows
                                // and hangs on channel placeholder 0, as with the other lists.
                                ChanPropertiesPanel = ChanListPanel.GetItem(0).CreateNextPanel("Канал: ");
                                if (ChanPropertiesPanel != null)
                                {
                                    ChanPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                                    ChanPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawChanPropertiesPanel);
                                    // Number, type and compensator type are value rows with no
                                    // handler. Every other channel row runs ExecuteDevicePar or
                                    // ExecuteListPar.
                                    item0 = ChanPropertiesPanel.AddItem("Имя : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Номер : ");
                                    item0.ValueLength = 120;
                                    item0 = ChanPropertiesPanel.AddItem("Тип : ");
                                    item0.ValueLength = 120;
                                    // The separators split the channel panel into identity rows,
                                    // sensor rows, correction rows and the copy action. Moving a
                                    // row across a separator changes its position in the panel.
                                    item0 = ChanPropertiesPanel.AddItem("_________________________________________");
                                    item0.Active = false;
                                    // Sensor type, wiring scheme, square root, root linearization
                                    // and apply corrections are ExecuteListPar rows. The numeric
                                    // fields in between (averaging, resistances, ranges, break
                                    // limits, zero and span corrections) are ExecuteDevicePar
                                    // rows.
                                    item0 = ChanPropertiesPanel.AddItem("Тип датчика : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                    item0 = ChanPropertiesPanel.AddItem("Схема включения : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                    item0 = ChanPropertiesPanel.AddItem("Количество усреднений : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Сопротивление датчика в 0,Ом : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Сопротивление провода,Ом : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Диапазон макс. : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Диапазон мин. : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Обрыв датчика (верх) : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Обрыв датчика (низ) : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Тип компенсатора ");
                                    item0.ValueLength = 120;
                                    item0 = ChanPropertiesPanel.AddItem("Сопротивл. комп. в 0, Ом : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Квадратный корень : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                    item0 = ChanPropertiesPanel.AddItem("Линеаризация квадр. корня : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                    item0 = ChanPropertiesPanel.AddItem("_________________________________________");
                                    item0.Active = false;
                                    item0 = ChanPropertiesPanel.AddItem("Корректировка нуля : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Корректир. диапазона : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                    item0 = ChanPropertiesPanel.AddItem("Учитывать корректировки : ");
                                    item0.ValueLength = 120;
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                    item0 = ChanPropertiesPanel.AddItem("_________________________________________");

                                    item0.Active = false;
                                    // Copy is the last channel row and goes into SceneUSBItems. It
                                    // opens the list of channels available as copy targets.
                                    item0 = ChanPropertiesPanel.AddItem("Копировать ");
                                    SceneUSBItems.Add(item0);
                                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                                    MenuVALMETRA.SubMenuPanel CopyChListPanel = item0.CreateNextPanel("Доступные каналы");
                                    if (CopyChListPanel != null)
                                    {
                                        CopyChListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                        CopyChListPanel.Numerical = true;
                                        CopyChListPanel.ZeroBased = false;
                                        // The copy list sets no PrefixNumerical, unlike the fixed
                                        // lists above that set it to an empty string explicitly.
                                        CopyChListPanel.CanAdded = false;
                                        CopyChListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawCopyChListPanel);
                                        // The copy target list is limited to 50 candidate
                                        // channels; the pen copy list below has the same cap.
                                        for (int i = 0; i < 50; i++)
                                        {
                                            item0 = CopyChListPanel.AddItem("need");
                                            item0.Visible = false;
                                            // All 50 candidates share CopyChData, so only a row's
                                            // position tells them apart.
                                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.CopyChData);
                                        }
                                    }

                                }
                            }

                            // Delete device is added after the whole channel branch, which makes
                            // it the last row of the peripheral properties panel. It goes into
                            // SceneUSBItems.
                            item0 = PerifPropertiesPanel.AddItem("Удалить устройство ");
                            SceneUSBItems.Add(item0);
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelPeriferal);
                        }
                    }
                    #endregion
                    #region Настройки регистрации
                    item0 = item2Panel.AddItem("Параметры регистрации");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    // RegistrPanel holds two groups, typical and accelerated registration. Each
                    // group opens with an inactive header row whose title is framed by
                    // underscores.
                    MenuVALMETRA.SubMenuPanel RegistrPanel = item0.CreateNextPanel("Параметры регистрации");
                    if (RegistrPanel != null)
                    {
                        RegistrPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        RegistrPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawRegistrPanel);
                        item0 = RegistrPanel.AddItem("_________Типовая регистрация__________");
                        item0.Active = false;
                        // Typical registration: the constant, by time and on alarm rows use
                        // ExecuteListPar, and the start and stop time rows use ExecuteTimePar.
                        item0 = RegistrPanel.AddItem("Постоянная:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = RegistrPanel.AddItem("По времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = RegistrPanel.AddItem("Запуск по времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = RegistrPanel.AddItem("Останов по времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = RegistrPanel.AddItem("При аварии:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        // By button exists only in the typical group. The accelerated group has by
                        // time, start, stop, on alarm, alarm write mode and pre/post registration
                        // times.
                        item0 = RegistrPanel.AddItem("По кнопке:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = RegistrPanel.AddItem("_________________________________________");
                        item0.Active = false;
                        item0 = RegistrPanel.AddItem("_________Ускоренная регистрация__________");
                        item0.Active = false;
                        item0 = RegistrPanel.AddItem("По времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = RegistrPanel.AddItem("Запуск по времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = RegistrPanel.AddItem("Останов по времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = RegistrPanel.AddItem("_________________________________________");
                        item0.Active = false;
                        item0 = RegistrPanel.AddItem("При аварии:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        // Alarm write mode is chosen through ExecuteListPar. The pre-registration
                        // and post-registration times below use ExecuteTimePar, like the start and
                        // stop rows.
                        item0 = RegistrPanel.AddItem("Режим записи при аварии:  ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = RegistrPanel.AddItem("Время предрегистрации:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = RegistrPanel.AddItem("Время пострегистрации:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                    }
                    #endregion
                    #region Экран
                    // This separator opens the screen group at the end of the recorder settings
                    // panel: start screen, switch period and display off.
                    item0 = item2Panel.AddItem("_________________________________________");
                    item0.Active = false;
                    // Start screen goes into SceneUSBItems; switch period does not.
                    item0 = item2Panel.AddItem("Стартовый экран");
                    SceneUSBItems.Add(item0);
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                    item0 = item2Panel.AddItem("Период переключения экранов     ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                    item0 = item2Panel.AddItem("Выключение дисплея");
                    // The display-off submenu is built for every device type but hidden on PMT69.
                    if (SELVETIX.Variables.Constants_Enums.DevType == SELVETIX.Variables.Constants_Enums.DeviceType.PMT69)
                        item0.Visible = false;
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    // ScrSavePanel has two blocks split by a separator: switching off by signal
                    // (mode and signal source) and by time (mode and wait interval).
                    MenuVALMETRA.SubMenuPanel ScrSavePanel = item0.CreateNextPanel("Выключение экрана");
                    if (ScrSavePanel != null)
                    {

                        ScrSavePanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        ScrSavePanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawScrSavePanel);
                        item0 = ScrSavePanel.AddItem("По сигналу:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        // Unlike the other rows here, the signal row is wired to
                        // AddScreenSygnalData and goes into SceneUSBItems.
                        item0 = ScrSavePanel.AddItem("Сигнал:");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(AddScreenSygnalData);
                        item0 = ScrSavePanel.AddItem("_________________________________________");
                        item0.Active = false;
                        item0 = ScrSavePanel.AddItem("По времени:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ScrSavePanel.AddItem("Интервал ожидания [мин].  ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // This is the only item in the tree that carries a setter delegate in
                        // ItemObject. It keeps the Device.Set_WaitTime handler with the item
                        // alongside its ExecuteItem handler.
                        item0.ItemObject = new Menu_SetStrVal_Handler(Device.Set_WaitTime);
                    }
                    #endregion
                    // Date and time entry is created hidden but is still wired to
                    // ExecuteDateTimePar. It keeps its place before the Ethernet item.
                    item0 = item2Panel.AddItem("Ввод времени и даты");
                    item0.Visible = false;
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDateTimePar);
                    #region Ethernet
                    item0 = item2Panel.AddItem("Настройки Ethernet");
                    SceneUSBItems.Add(item0);
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    // EthernetPanel is a field. Its rows are, in order: how settings are obtained,
                    // MAC, IP, mask, gateway and port.
                    EthernetPanel = item0.CreateNextPanel("Настройки Ethernet");
                    if (EthernetPanel != null)
                    {
                        EthernetPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        EthernetPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEthernetPanel);
                        item0 = EthernetPanel.AddItem("Получение настроек ");
                        // The settings-source row has a 200 value column, the widest in this
                        // panel, and runs ExecuteListPar.
                        item0.ValueLength = 200;
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = EthernetPanel.AddItem("MAC адрес:");
                        // The inverse of the PMT69 checks above: the MAC address row is visible
                        // only on PMT69.
                        if (SELVETIX.Variables.Constants_Enums.DevType != SELVETIX.Variables.Constants_Enums.DeviceType.PMT69)
                            item0.Visible = false;
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // IP address, subnet mask, gateway and port are all ExecuteDevicePar rows
                        // with the 120 width.
                        item0 = EthernetPanel.AddItem("IP адрес:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = EthernetPanel.AddItem("Маска подсети:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = EthernetPanel.AddItem("Шлюз:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = EthernetPanel.AddItem("Порт:");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    }
                    #endregion
                }
                #endregion
                #region Перья
                item0 = item1Panel.AddItem("Перья(карандаши)");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // PenListPanel can grow through AddPen. Its placeholders run ExecutePen and share
                // one properties panel on item 0.
                PenListPanel = item0.CreateNextPanel("Перья(карандаши)");
                if (PenListPanel != null)
                {
                    PenListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    PenListPanel.Numerical = true;
                    PenListPanel.ZeroBased = false;
                    PenListPanel.PrefixNumerical = "";
                    PenListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddPen);
                    PenListPanel.CanAdded = true;
                    PenListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPenListPanel);
                    // One more placeholder than MaxPenCount is created; for example, MaxPenCount =
                    // 16 gives 17 items. Event, report and screen lists use the same +1.
                    for (int i = 0; i < Device.MaxPenCount +1; i++)
                    {
                        item0 = PenListPanel.AddItem("need");
                        item0.Visible = false;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecutePen);
                    }
                    // The pen properties panel is the largest one here. Its rows, in order: name,
                    // units, color, thickness, data, calculation, discrete type, change and skip
                    // limits, decimals, scale, setpoints, trends, archiving, indication, delete
                    // and copy.
                    PenPropertiesPanel = PenListPanel.GetItem(0).CreateNextPanel("Перо: ");
                    if (PenPropertiesPanel != null)
                    {
                        PenPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                        PenPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPenPropertiesPanel);
                        item0 = PenPropertiesPanel.AddItem("Имя: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("Единицы измерения");
                        item0.ValueLength = 120;
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // RazmSelectPanel offers two ways to set units: from a list
                        // (ExecuteListPar) or arbitrary (ExecuteDevicePar). Only the arbitrary row
                        // goes into SceneUSBItems.
                        RazmSelectPanel = item0.CreateNextPanel("Ед. измерения");
                        if (RazmSelectPanel != null)
                        {
                            RazmSelectPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            item0 = RazmSelectPanel.AddItem("Из списка   ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = RazmSelectPanel.AddItem("Произвольно   ");
                            SceneUSBItems.Add(item0);
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        }
                        // The color row gets a next panel, but it has no Type and no ExecuteItem
                        // of its own. The handlers sit on the swatches.
                        item0 = PenPropertiesPanel.AddItem("Цвет: ");
                        item0.ValueLength = 120;
                        MenuVALMETRA.SubMenuPanel ColorPanel = item0.CreateNextPanel("Цвет ");
                        if (ColorPanel != null)
                        {
                            ColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            ColorPanel.Numerical = true;
                            ColorPanel.ZeroBased = false;
                            // One color item is added per ColorList entry in the same order. An
                            // item's position in this panel therefore matches its index in
                            // ColorList, and its swatch comes from ValColor, not from its blank
                            // label.
                            for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                            {
                                // Swatch labels are four spaces, so the row shows only its
                                // ValColor. Every swatch runs ExecutePenColor.
                                item0 = ColorPanel.AddItem("    ");
                                item0.ValueLength = 120;
                                item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecutePenColor);
                            }
                        }
                        item0 = PenPropertiesPanel.AddItem("Толщина: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("________________________________________");
                        item0.Active = false;
                        // Pen data for calculations uses a 70-row pool, like events and reports;
                        // relays and current outputs use 20.
                        item0 = PenPropertiesPanel.AddItem("Данные для вычислений");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel DataItem = item0.CreateNextPanel("Исходные данные");
                        if (DataItem != null)
                        {
                            DataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DataItem.Numerical = true;
                            DataItem.ZeroBased = false;
                            DataItem.PrefixNumerical = "D";
                            // Pen data rows run DelPenData, and the panel's add action runs
                            // AddPenData.
                            DataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddPenData);
                            DataItem.CanAdded = true;
                            DataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawPenDataListPanel);
                            for (int i = 0; i < 70; i++)
                            {
                                item0 = DataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelPenData);
                            }
                        }
                        item0 = PenPropertiesPanel.AddItem("Расчёт: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // Besides data, delete, the last separator and copy, discrete
                        // representation type is the only pen row that goes into SceneUSBItems.
                        item0 = PenPropertiesPanel.AddItem("Тип дискр. представления: ");
                        SceneUSBItems.Add(item0);
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        // Max change of value and max number of skipped values are both
                        // ExecuteDevicePar fields.
                        item0 = PenPropertiesPanel.AddItem("Макс. изменение значения: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("Макс. число пропущенных: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("________________________________________");
                        item0.Active = false;
                        // Decimal places and the scale maximum and minimum follow the second
                        // separator.
                        item0 = PenPropertiesPanel.AddItem("Количество знаков после зап.: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("Шкала макс.: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("Шкала мин.: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = PenPropertiesPanel.AddItem("Уставки ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // UstListPanel (setpoints) lives inside the pen properties panel and grows
                        // through AddUst. Its pool is a fixed 20.
                        UstListPanel = item0.CreateNextPanel("Уставки");
                        if (UstListPanel != null)
                        {
                            UstListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            UstListPanel.Numerical = true;
                            UstListPanel.ZeroBased = false;
                            UstListPanel.PrefixNumerical = "";
                            UstListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddUst);
                            UstListPanel.CanAdded = true;
                            UstListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawUstListPanel);
                            // The setpoint and trend placeholders get no ExecuteItem handler,
                            // unlike the other list pools.
                            for (int i = 0; i < 20; i++)
                            {
                                item0 = UstListPanel.AddItem("need");
                                item0.Visible = false;
                            }
                            // The setpoint properties are shared by all setpoint rows and hang on
                            // setpoint placeholder 0.
                            UstPropertiesPanel = UstListPanel.GetItem(0).CreateNextPanel("Уставка: ");
                            if (UstPropertiesPanel != null)
                            {
                                UstPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                                UstPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawUstPropertiesPanel);
                                item0 = UstPropertiesPanel.AddItem("Имя: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                item0 = UstPropertiesPanel.AddItem("Значение: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                item0 = UstPropertiesPanel.AddItem("Профили: ");
                                SceneCOMItems.Add(item0);
                                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                                // UstPrListPanel is a field, like TrdPrListPanel. The relay and
                                // event profile lists are only locals.
                                UstPrListPanel = item0.CreateNextPanel("Значения профилей");
                                if (UstPrListPanel != null)
                                {
                                    UstPrListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                    UstPrListPanel.Numerical = true;
                                    UstPrListPanel.ZeroBased = false;
                                    UstPrListPanel.PrefixNumerical = "";
                                    UstPrListPanel.CanAdded = false;
                                    UstPrListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawUstPrListPanel);
                                    for (int i = 0; i < Device.MaxProfileCount; i++)
                                    {
                                        item0 = UstPrListPanel.AddItem("need");
                                        item0.Visible = false;
                                        item0.ValueLength = 120;
                                        // Setpoint profile rows run ExecuteUstPr, which the trend
                                        // profile rows below also use.
                                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteUstPr);
                                    }
                                }
                                // Hysteresis and delay are ExecuteDevicePar fields. Type,
                                // significance and majority logic are ExecuteListPar rows.
                                item0 = UstPropertiesPanel.AddItem("Гистерезис: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                item0 = UstPropertiesPanel.AddItem("Тип: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                item0 = UstPropertiesPanel.AddItem("Значимость: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                item0 = UstPropertiesPanel.AddItem("Мажоритарная логика:  ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                item0 = UstPropertiesPanel.AddItem("Задержка срабатывания,сек.:    ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                // Delete setpoint is the last row of its panel and goes into
                                // SceneUSBItems.
                                item0 = UstPropertiesPanel.AddItem("Удалить уставку");
                                SceneUSBItems.Add(item0);
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelUst);

                            }
                        }
                        item0 = PenPropertiesPanel.AddItem("Тренды ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // TrdListPanel follows the setpoint list pattern: it grows through AddTrd,
                        // has a fixed pool of 20 with no handler and one properties panel on item
                        // 0.
                        TrdListPanel = item0.CreateNextPanel("Тренды");
                        if (TrdListPanel != null)
                        {
                            TrdListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            TrdListPanel.Numerical = true;
                            TrdListPanel.ZeroBased = false;
                            TrdListPanel.PrefixNumerical = "";
                            TrdListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddTrd);
                            TrdListPanel.CanAdded = true;
                            TrdListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawTrdListPanel);
                            for (int i = 0; i < 20; i++)
                            {
                                item0 = TrdListPanel.AddItem("need");
                                item0.Visible = false;
                            }
                            TrdPropertiesPanel = TrdListPanel.GetItem(0).CreateNextPanel("Тренд: ");
                            if (TrdPropertiesPanel != null)
                            {
                                TrdPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                                TrdPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawTrdPropertiesPanel);
                                item0 = TrdPropertiesPanel.AddItem("Имя: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                // Per its label, the trend value is in units per hour; it uses
                                // ExecuteDevicePar.
                                item0 = TrdPropertiesPanel.AddItem("Значение, ед/час: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                item0 = TrdPropertiesPanel.AddItem("Профили: ");
                                SceneCOMItems.Add(item0);
                                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                                TrdPrListPanel = item0.CreateNextPanel("Значения профилей");
                                if (TrdPrListPanel != null)
                                {
                                    TrdPrListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                    TrdPrListPanel.Numerical = true;
                                    TrdPrListPanel.ZeroBased = false;
                                    TrdPrListPanel.PrefixNumerical = "";
                                    TrdPrListPanel.CanAdded = false;
                                    TrdPrListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawTrdPrListPanel);
                                    for (int i = 0; i < Device.MaxProfileCount; i++)
                                    {
                                        item0 = TrdPrListPanel.AddItem("need");
                                        item0.Visible = false;
                                        item0.ValueLength = 120;
                                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteUstPr);
                                    }
                                }
                                item0 = TrdPropertiesPanel.AddItem("Тип: ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                                // The calculation time in seconds and then the delete row finish
                                // the trend properties. The delete row goes into SceneUSBItems.
                                item0 = TrdPropertiesPanel.AddItem("Время вычисления,сек.:    ");
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                                item0 = TrdPropertiesPanel.AddItem("Удалить тренд");
                                SceneUSBItems.Add(item0);
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelTrd);

                            }
                        }
                        item0 = PenPropertiesPanel.AddItem("________________________________________");
                        item0.Active = false;
                        // Pen archiving: archiving mode and stored value are ExecuteListPar rows.
                        // The typical and accelerated archiving periods use ExecuteTimePar, the
                        // same handler as the registration times.
                        item0 = PenPropertiesPanel.AddItem("Архивация пера: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = PenPropertiesPanel.AddItem("Сохраняемое значение: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = PenPropertiesPanel.AddItem("Период тип. архивации: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = PenPropertiesPanel.AddItem("Период ускор. архивации: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteTimePar);
                        item0 = PenPropertiesPanel.AddItem("________________________________________");
                        item0.Active = false;
                        // Pen indication is an ExecuteListPar row placed between the archiving
                        // block and the delete row.
                        item0 = PenPropertiesPanel.AddItem("Индикация пера: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = PenPropertiesPanel.AddItem("Удалить перо ");
                        SceneUSBItems.Add(item0);
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelPen);
                        // This separator goes into SceneUSBItems, as does the copy row after it.
                        item0 = PenPropertiesPanel.AddItem("_________________________________________");
                        item0.Active = false;
                        SceneUSBItems.Add(item0);
                        item0 = PenPropertiesPanel.AddItem("Копировать");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // CopyPenListPanel has 50 rows that all run CopyPenData. It cannot be
                        // grown and sets no prefix.
                        MenuVALMETRA.SubMenuPanel CopyPenListPanel = item0.CreateNextPanel("Доступные перья");
                        if (CopyPenListPanel != null)
                        {
                            CopyPenListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            CopyPenListPanel.Numerical = true;
                            CopyPenListPanel.ZeroBased = false;
                            CopyPenListPanel.CanAdded = false;
                            CopyPenListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawCopyPenListPanel);
                            for (int i = 0; i < 50; i++)
                            {
                                item0 = CopyPenListPanel.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.CopyPenData);
                            }
                        }
                    }
                }
                #endregion
                #region События
                item0 = item1Panel.AddItem("События");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // EventListPanel grows through AddEvent. Its MaxEventCount + 1 placeholders run
                // ExecuteEvent; for example, MaxEventCount = 8 gives 9.
                EventListPanel = item0.CreateNextPanel("События");
                if (EventListPanel != null)
                {
                    EventListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    EventListPanel.Numerical = true;
                    EventListPanel.ZeroBased = false;
                    EventListPanel.PrefixNumerical = "";
                    EventListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddEvent);
                    EventListPanel.CanAdded = true;
                    EventListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEventListPanel);
                    for (int i = 0; i < Device.MaxEventCount +1; i++)
                    {
                        item0 = EventListPanel.AddItem("need");
                        item0.Visible = false;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteEvent);
                    }
                    // This first build normally assigns EventPropertiesPanel, and that value
                    // decides whether the users section builds the panel again.
                    EventPropertiesPanel = EventListPanel.GetItem(0).CreateNextPanel("Событие: ");
                    if (EventPropertiesPanel != null)
                    {
                        EventPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                        EventPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEventPropertiesPanel);
                        item0 = EventPropertiesPanel.AddItem("Имя события: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // Event color uses the same ColorList swatch panel as pens, but its
                        // swatches run ExecuteEventColor.
                        item0 = EventPropertiesPanel.AddItem("Цвет: ");
                        item0.ValueLength = 120;
                        MenuVALMETRA.SubMenuPanel ColorPanel = item0.CreateNextPanel("Цвет ");
                        if (ColorPanel != null)
                        {
                            ColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            ColorPanel.Numerical = true;
                            ColorPanel.ZeroBased = false;
                            for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                            {
                                item0 = ColorPanel.AddItem("    ");
                                item0.ValueLength = 120;
                                item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteEventColor);
                            }
                        }
                        item0 = EventPropertiesPanel.AddItem("Данные для вычислений");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel DataItem = item0.CreateNextPanel("Исходные данные");
                        if (DataItem != null)
                        {
                            DataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DataItem.Numerical = true;
                            DataItem.ZeroBased = false;
                            DataItem.PrefixNumerical = "D";
                            DataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddEventData);
                            DataItem.CanAdded = true;
                            DataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEventDataListPanel);
                            // This event data pool is a fixed 70 rows. The second build in the
                            // users section uses Device.MaxDataCount instead.
                            for (int i = 0; i < 70; i++)
                            {
                                item0 = DataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelEventData);
                            }
                        }
                        item0 = EventPropertiesPanel.AddItem("Расчёт: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = EventPropertiesPanel.AddItem("Профили: ");
                        SceneCOMItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // EventPrListPanel is local to this block. Its rows run ExecuteEvntPr, as
                        // the relay profile rows do.
                        MenuVALMETRA.SubMenuPanel EventPrListPanel = item0.CreateNextPanel("Значения профилей");
                        if (EventPrListPanel != null)
                        {
                            EventPrListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            EventPrListPanel.Numerical = true;
                            EventPrListPanel.ZeroBased = false;
                            EventPrListPanel.PrefixNumerical = "";
                            EventPrListPanel.CanAdded = false;
                            EventPrListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEvntPrListPanel);
                            for (int i = 0; i < Device.MaxProfileCount; i++)
                            {
                                item0 = EventPrListPanel.AddItem("need");
                                item0.Visible = false;
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteEvntPr);
                            }
                        }
                        // Delete event goes into SceneUSBItems and closes the event properties
                        // panel.
                        item0 = EventPropertiesPanel.AddItem("Удалить событие ");
                        SceneUSBItems.Add(item0);
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelEvnt);
                    }
                }
                #endregion
                #region Рапорты
                item0 = item1Panel.AddItem("Отчёты");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // ReportListPanel grows through AddReport. Its MaxReportCount + 1 placeholders run
                // ExecuteReport.
                ReportListPanel = item0.CreateNextPanel("Отчёты");
                if (ReportListPanel != null)
                {
                    ReportListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    ReportListPanel.Numerical = true;
                    ReportListPanel.ZeroBased = false;
                    ReportListPanel.PrefixNumerical = "";
                    ReportListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddReport);
                    ReportListPanel.CanAdded = true;
                    ReportListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawReportListPanel);
                    for (int i = 0; i < Device.MaxReportCount + 1; i++)
                    {
                        item0 = ReportListPanel.AddItem("need");
                        item0.Visible = false;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteReport);
                    }
                    ReportPropertiesPanel = ReportListPanel.GetItem(0).CreateNextPanel("Отчёт: ");
                    if (ReportPropertiesPanel != null)
                    {
                        ReportPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                        ReportPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawReportPropertiesPanel);
                        item0 = ReportPropertiesPanel.AddItem("Имя : ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // Report type is an ExecuteListPar row right after the name and before the
                        // report data list.
                        item0 = ReportPropertiesPanel.AddItem("Тип отчёта : ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ReportPropertiesPanel.AddItem("Данные для вычислений");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel DataItem = item0.CreateNextPanel("Исходные данные");
                        if (DataItem != null)
                        {
                            DataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DataItem.Numerical = true;
                            DataItem.ZeroBased = false;
                            DataItem.PrefixNumerical = "D";
                            DataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddReportData);
                            DataItem.CanAdded = true;
                            DataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawReportDataListPanel);
                            // Report data rows run DelReportData. The pool is 70, like pens and
                            // events.
                            for (int i = 0; i < 70; i++)
                            {
                                item0 = DataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelReportData);
                            }
                        }
                        item0 = ReportPropertiesPanel.AddItem("Расчёт : ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // Units, like calculation, is an ExecuteDevicePar field.
                        item0 = ReportPropertiesPanel.AddItem("Ед. измерения: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = ReportPropertiesPanel.AddItem("___________________________________________");
                        item0.Active = false;
                        // Period is an ExecuteListPar row; synchronization time is an
                        // ExecuteDevicePar field.
                        item0 = ReportPropertiesPanel.AddItem("Период: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ReportPropertiesPanel.AddItem("Время синхронизации:  ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // The control signal row runs AddSygnalData, gets the wider 150 column and
                        // goes into SceneUSBItems.
                        item0 = ReportPropertiesPanel.AddItem("Управляющий сигнал: ");
                        item0.ValueLength = 150;
                        SceneUSBItems.Add(item0);
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddSygnalData);
                        item0 = ReportPropertiesPanel.AddItem("___________________________________________");
                        item0.Active = false;
                        // Integrator block: integrator, reverse flow accounting and time axis
                        // scale are ExecuteListPar rows, and integrator units is an
                        // ExecuteDevicePar field.
                        item0 = ReportPropertiesPanel.AddItem("Интегратор: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ReportPropertiesPanel.AddItem("Учёт обратного потока:  ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ReportPropertiesPanel.AddItem("Масштаб по оси времени:  ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ReportPropertiesPanel.AddItem("Ед. измерения интегратора:   ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = ReportPropertiesPanel.AddItem("___________________________________________");
                        item0.Active = false;
                        // Report state is an ExecuteListPar row, and delete report comes last.
                        item0 = ReportPropertiesPanel.AddItem("Состояние отчёта:  ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ReportPropertiesPanel.AddItem("Удалить отчёт ");
                        SceneUSBItems.Add(item0);
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelReport);
                    }
                }
                #endregion
                #region Схемы
                item0 = item1Panel.AddItem("Экранные формы");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                // ScreenListPanel grows through AddScreen. Its MaxScreenCount + 1 placeholders run
                // ExecuteScreen.
                ScreenListPanel = item0.CreateNextPanel("Экраны");
                if (ScreenListPanel != null)
                {
                    ScreenListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    ScreenListPanel.Numerical = true;
                    ScreenListPanel.ZeroBased = false;
                    ScreenListPanel.PrefixNumerical = "";
                    ScreenListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddScreen);
                    ScreenListPanel.CanAdded = true;
                    ScreenListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawScreenListPanel);
                    for (int i = 0; i < Device.MaxScreenCount + 1; i++)
                    {
                        item0 = ScreenListPanel.AddItem("need");
                        item0.Visible = false;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteScreen);
                    }
                    ScreenPropertiesPanel = ScreenListPanel.GetItem(0).CreateNextPanel("Экран: ");
                    if (ScreenPropertiesPanel != null)
                    {
                        ScreenPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                        ScreenPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawScreenPropertiesPanel);
                        item0 = ScreenPropertiesPanel.AddItem("Имя : ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        // Screen type and layout are ExecuteListPar rows.
                        item0 = ScreenPropertiesPanel.AddItem("Тип экрана : ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        item0 = ScreenPropertiesPanel.AddItem("Расположение : ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        // This separator and the analog and discrete data rows below all go into
                        // SceneUSBItems.
                        item0 = ScreenPropertiesPanel.AddItem("__________________________________");
                        item0.Active = false;
                        SceneUSBItems.Add(item0);
                        item0 = ScreenPropertiesPanel.AddItem("Аналоговые данные");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel AnalDataItem = item0.CreateNextPanel("Исходные данные");
                        if (AnalDataItem != null)
                        {
                            AnalDataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            AnalDataItem.Numerical = true;
                            AnalDataItem.ZeroBased = false;
                            // Analog data rows run DelAnalData, and adding goes through
                            // AddAnalData. The list sets no PrefixNumerical.
                            AnalDataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddAnalData);
                            AnalDataItem.CanAdded = true;
                            AnalDataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawAnalDataListPanel);
                            // The analog data pool is 255 items, far larger than the 20-item
                            // discrete data pool below.
                            for (int j = 0; j < 255; j++)
                            {
                                item0 = AnalDataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelAnalData);
                            }
                        }
                        item0 = ScreenPropertiesPanel.AddItem("Дискретные данные");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel DiskrDataItem = item0.CreateNextPanel("Исходные данные");
                        if (DiskrDataItem != null)
                        {
                            DiskrDataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DiskrDataItem.Numerical = true;
                            DiskrDataItem.ZeroBased = false;
                            // Discrete data rows run DelDiskrData, and adding goes through
                            // AddDiskrData.
                            DiskrDataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddDiskrData);
                            DiskrDataItem.CanAdded = true;
                            DiskrDataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawDiskrDataListPanel);
                            for (int i = 0; i < 20; i++)
                            {
                                item0 = DiskrDataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelDiskrData);
                            }
                        }
                        item0 = ScreenPropertiesPanel.AddItem("__________________________________");
                        item0.Active = false;
                        SceneUSBItems.Add(item0);
                        // The graph, histogram and table rows each open a properties panel through
                        // item2Panel, and each has a 120 value column of its own.
                        item0 = ScreenPropertiesPanel.AddItem("График : ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        item0.ValueLength = 120;
                        // item2Panel is reused here for the graph properties panel. From this
                        // point on it no longer refers to the recorder settings panel; the
                        // histogram and table panels below overwrite it again in the same way.
                        item2Panel = item0.CreateNextPanel("Свойства графика");
                        if (item2Panel != null)
                        {
                            item2Panel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            item2Panel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawGraphikPanel);
                            // Each of the three view panels starts with a display row followed by
                            // a separator.
                            item0 = item2Panel.AddItem("Отображение ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("__________________________________");
                            item0.Active = false;
                            item0 = item2Panel.AddItem("Cкорость бумаги: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            // Paper color has no ValueLength, unlike the color rows in the pen and
                            // event panels. Its swatches run ExecutePaperColor.
                            item0 = item2Panel.AddItem("Цвет бумаги: ");
                            // ColorPanel is declared inside this if block, so it does not clash
                            // with the other ColorPanel locals.
                            MenuVALMETRA.SubMenuPanel ColorPanel = item0.CreateNextPanel("Цвет ");
                            if (ColorPanel != null)
                            {
                                ColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                ColorPanel.Numerical = true;
                                ColorPanel.ZeroBased = false;
                                for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                                {
                                    item0 = ColorPanel.AddItem("    ");
                                    item0.ValueLength = 120;
                                    item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecutePaperColor);
                                }
                            }
                            item0 = item2Panel.AddItem("__________________________________");
                            item0.Active = false;
                            // Grid settings: show grid is an ExecuteListPar row, while the grid
                            // time step in mm and the number of scale divisions are
                            // ExecuteDevicePar fields.
                            item0 = item2Panel.AddItem("Показывать сетку: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Шаг сетки по времени, мм: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                            item0 = item2Panel.AddItem("Число делений шкалы: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                            // Grid color has its own swatch panel, GridColorPanel, whose swatches
                            // run ExecuteGridColor.
                            item0 = item2Panel.AddItem("Цвет сетки: ");
                            MenuVALMETRA.SubMenuPanel GridColorPanel = item0.CreateNextPanel("Цвет ");
                            if (GridColorPanel != null)
                            {
                                GridColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                GridColorPanel.Numerical = true;
                                GridColorPanel.ZeroBased = false;
                                for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                                {
                                    item0 = GridColorPanel.AddItem("    ");
                                    item0.ValueLength = 120;
                                    item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteGridColor);
                                }
                            }
                            item0 = item2Panel.AddItem("__________________________________");
                            item0.Active = false;
                            // Scale and the show options for setpoints, perforation, pens, time,
                            // date and discrete signals are all ExecuteListPar rows.
                            item0 = item2Panel.AddItem("Масштаб: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Отображать уставки: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Отображать перфорацию: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Отображать карандаши: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Отображать время: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Отображать дату: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            // Label color swatches run ExecuteGrFontColor.
                            item0 = item2Panel.AddItem("Цвет надписей: ");
                            MenuVALMETRA.SubMenuPanel GFontColorPanel = item0.CreateNextPanel("Цвет ");
                            if (GFontColorPanel != null)
                            {
                                GFontColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                GFontColorPanel.Numerical = true;
                                GFontColorPanel.ZeroBased = false;
                                for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                                {
                                    item0 = GFontColorPanel.AddItem("    ");
                                    item0.ValueLength = 120;
                                    item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteGrFontColor);
                                }
                            }
                            item0 = item2Panel.AddItem("Отображать дискр. сигналы: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        }
                        item0 = ScreenPropertiesPanel.AddItem("Гистограмма : ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        item0.ValueLength = 120;
                        item2Panel = item0.CreateNextPanel("Свойства гистограммы");
                        if (item2Panel != null)
                        {
                            item2Panel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            // The histogram panel holds display, background color, scale
                            // divisions, scale and a hidden frames row.
                            item2Panel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawGistogrammPanel);
                            item0 = item2Panel.AddItem("Отображение ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("__________________________________");
                            item0.Active = false;
                            item0 = item2Panel.AddItem("Цвет фона: ");
                            MenuVALMETRA.SubMenuPanel ColorPanel = item0.CreateNextPanel("Цвет ");
                            if (ColorPanel != null)
                            {
                                ColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                ColorPanel.Numerical = true;
                                ColorPanel.ZeroBased = false;
                                for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                                {
                                    item0 = ColorPanel.AddItem("    ");
                                    item0.ValueLength = 120;
                                    item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                    // Histogram background swatches run ExecuteBackColor; the
                                    // table's cell background swatches use ExecuteBackTColor
                                    // instead.
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteBackColor);
                                }
                            }
                            item0 = item2Panel.AddItem("Число делений шкалы:    ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                            item0 = item2Panel.AddItem("__________________________________");
                            item0.Active = false;
                            item0 = item2Panel.AddItem("Масштаб: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            // The frames row is hidden but still wired to ExecuteListPar, and it
                            // keeps the last position in the panel.
                            item0 = item2Panel.AddItem("Отображать рамки: ");
                            item0.Visible = false;
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        }
                        item0 = ScreenPropertiesPanel.AddItem("Таблица : ");
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        item0.ValueLength = 120;
                        item2Panel = item0.CreateNextPanel("Свойства таблицы");
                        if (item2Panel != null)
                        {
                            item2Panel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            // The table panel holds display, cell background color, show scale
                            // limits and show signal backlash.
                            item2Panel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawTablePanel);
                            item0 = item2Panel.AddItem("Отображение ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("__________________________________");
                            item0.Active = false;
                            item0 = item2Panel.AddItem("Цвет фона ячеек: ");
                            MenuVALMETRA.SubMenuPanel ColorPanel = item0.CreateNextPanel("Цвет ");
                            if (ColorPanel != null)
                            {
                                ColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                                ColorPanel.Numerical = true;
                                ColorPanel.ZeroBased = false;
                                for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                                {
                                    item0 = ColorPanel.AddItem("    ");
                                    item0.ValueLength = 120;
                                    item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteBackTColor);
                                }
                            }
                            item0 = item2Panel.AddItem("Отображать пределы шкалы:    ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                            item0 = item2Panel.AddItem("Отображать люфт сигнала: ");
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteListPar);
                        }
                        // Row count and column count are ExecuteDevicePar fields in SceneUSBItems.
                        // They are followed by delete screen, which is also in that group.
                        item0 = ScreenPropertiesPanel.AddItem("Число строк : ");
                        SceneUSBItems.Add(item0);
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = ScreenPropertiesPanel.AddItem("Число столбцов : ");
                        SceneUSBItems.Add(item0);
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = ScreenPropertiesPanel.AddItem("Удалить экран ");
                        SceneUSBItems.Add(item0);
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelScreen);
                    }
                }
                #endregion
                #region Доступ пользователей
                item0 = item1Panel.AddItem("Пользователи и пароли");
                // Users and passwords goes into SceneCOMItems. Unlike the other lists it has no
                // properties panel; each row runs ExecuteUser directly.
                SceneCOMItems.Add(item0);
                item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                UserListPanel = item0.CreateNextPanel("Пользователи и пароли");
                if (UserListPanel != null)
                {
                    UserListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    UserListPanel.Numerical = true;
                    UserListPanel.ZeroBased = false;
                    UserListPanel.PrefixNumerical = "";
                    // CanAdded is false, so the user list size is bounded by the
                    // Device.MaxUsersCount placeholders created below.
                    UserListPanel.CanAdded = false;
                    UserListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawUserListPanel);
                    for (int i = 0; i < Device.MaxUsersCount; i++)
                    {
                        item0 = UserListPanel.AddItem("need");
                        item0.Visible = false;
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteUser);
                    }
                    // The events region has already built this panel on EventListPanel item 0, its
                    // data list longer than an event's data can grow. It is built here only if it is
                    // missing, so that panel is not replaced by a copy.
                    if ((EventPropertiesPanel == null) && ((EventPropertiesPanel = EventListPanel.GetItem(0).CreateNextPanel("Событие: ")) != null))
                    {
                        EventPropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Intersect;
                        EventPropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEventPropertiesPanel);
                        item0 = EventPropertiesPanel.AddItem("Имя события: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = EventPropertiesPanel.AddItem("Цвет: ");
                        item0.ValueLength = 120;
                        MenuVALMETRA.SubMenuPanel ColorPanel = item0.CreateNextPanel("Цвет ");
                        if (ColorPanel != null)
                        {
                            ColorPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            ColorPanel.Numerical = true;
                            ColorPanel.ZeroBased = false;
                            for (int i = 0; i < SELVETIX.Variables.Constants_Enums.ColorList.Length; i++)
                            {
                                item0 = ColorPanel.AddItem("    ");
                                item0.ValueLength = 120;
                                item0.ValColor = SELVETIX.Variables.Constants_Enums.ColorList[i];
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteEventColor);
                            }
                        }
                        item0 = EventPropertiesPanel.AddItem("Данные для вычислений");
                        SceneUSBItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        MenuVALMETRA.SubMenuPanel DataItem = item0.CreateNextPanel("Исходные данные");
                        if (DataItem != null)
                        {
                            DataItem.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            DataItem.Numerical = true;
                            DataItem.ZeroBased = false;
                            DataItem.PrefixNumerical = "D";
                            DataItem.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddEventData);
                            DataItem.CanAdded = true;
                            DataItem.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEventDataListPanel);
                            // Here the data pool is Device.MaxDataCount long instead of the 70
                            // used in the events region.
                            for (int i = 0; i < Device.MaxDataCount; i++)
                            {
                                item0 = DataItem.AddItem("need");
                                item0.Visible = false;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelEventData);
                            }
                        }
                        item0 = EventPropertiesPanel.AddItem("Расчёт: ");
                        item0.ValueLength = 120;
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                        item0 = EventPropertiesPanel.AddItem("Профили: ");
                        SceneCOMItems.Add(item0);
                        item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                        // This local is spelled EvntPrListPanel and is set up like
                        // EventPrListPanel in the events region.
                        MenuVALMETRA.SubMenuPanel EvntPrListPanel = item0.CreateNextPanel("Значения профилей");
                        if (EvntPrListPanel != null)
                        {
                            EvntPrListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                            EvntPrListPanel.Numerical = true;
                            EvntPrListPanel.ZeroBased = false;
                            EvntPrListPanel.PrefixNumerical = "";
                            EvntPrListPanel.CanAdded = false;
                            EvntPrListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawEvntPrListPanel);
                            for (int i = 0; i < Device.MaxProfileCount; i++)
                            {
                                item0 = EvntPrListPanel.AddItem("need");
                                item0.Visible = false;
                                item0.ValueLength = 120;
                                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteEvntPr);
                            }
                        }
                        item0 = EventPropertiesPanel.AddItem("Удалить событие ");
                        SceneUSBItems.Add(item0);
                        item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelEvnt);
                    }
                }
                #endregion
                #region Работа с конфигурациями из файла
                // The configuration file actions sit under a separator at the end of the settings
                // panel. Create, load and save are all immediate Exec items.
                item0 = item1Panel.AddItem("_____________________________");
                item0.Active = false;
                // Only create new configuration goes into SceneUSBItems; load and save go into
                // neither group.
                item0 = item1Panel.AddItem("Создать новую конфигурацию");
                SceneUSBItems.Add(item0);
                item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteNew);
                item0 = item1Panel.AddItem("Загрузить конфигурацию");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteLoad);
                item0 = item1Panel.AddItem("Сохранить конфигурацию как...");
                item0.Type = MenuVALMETRA.ItemTypeEnum.Exec;
                item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteSave);
                #endregion
            }
            #endregion
            #endregion
            #region Запись настроек
            // The root order is: link check, read, settings, write, profiles.
            MenuVALMETRA.MenuItemClass item12 = menu.BaseNode.AddItem("Запись настроек");
            // Write settings joins link check, read and profiles in SceneCOMItems.
            SceneCOMItems.Add(item12);
            item12.Type = MenuVALMETRA.ItemTypeEnum.Exec;
            item12.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteRecord);
            #endregion

            #region Библиотечные профили
            MenuVALMETRA.MenuItemClass item4 = menu.BaseNode.AddItem("Профили");
            SceneCOMItems.Add(item4);
            item4.Type = MenuVALMETRA.ItemTypeEnum.Next;
            // ProfileListPanel is the library profile list at root level. It grows through
            // AddProfile, and its placeholders run ExecuteProfile.
            ProfileListPanel = item4.CreateNextPanel("Пользовательские профили");
            if (ProfileListPanel != null)
            {
                ProfileListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                ProfileListPanel.Numerical = true;
                ProfileListPanel.ZeroBased = false;
                ProfileListPanel.PrefixNumerical = "";
                ProfileListPanel.CanAddedFunc = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.AddProfile);
                ProfileListPanel.CanAdded = true;
                ProfileListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawProfileListPanel);
                // The pool size here is MaxProfileCount with no +1. If MaxProfileCount is 0, no
                // item is added, and GetItem(0) below has no item to attach the properties panel
                // to.
                for (int i = 0; i < Device.MaxProfileCount; i++)
                {
                    item0 = ProfileListPanel.AddItem("need");
                    item0.Visible = false;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteProfile);
                }
                // The profile properties panel uses Paging, unlike the Intersect properties panels
                // of pens, events, reports and screens.
                ProfilePropertiesPanel = ProfileListPanel.GetItem(0).CreateNextPanel("Профиль: ");
                if (ProfilePropertiesPanel != null)
                {
                    ProfilePropertiesPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                    ProfilePropertiesPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawProfilePropertiesPanel);
                    item0 = ProfilePropertiesPanel.AddItem("Имя профиля: ");
                    item0.ValueLength = 120;
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(ExecuteDevicePar);
                    item0 = ProfilePropertiesPanel.AddItem("Уставки ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    // prUstListPanel, prTrdListPanel, prRelayListPanel and prEventListPanel are
                    // all fixed lists (CanAdded = false), each with a 120 value column on its
                    // placeholders.
                    prUstListPanel = item0.CreateNextPanel("Уставки");
                    if (prUstListPanel != null)
                    {
                        prUstListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        prUstListPanel.Numerical = true;
                        prUstListPanel.ZeroBased = false;
                        prUstListPanel.PrefixNumerical = "";
                        prUstListPanel.CanAdded = false;
                        prUstListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawprUstListPanel);
                        // Each profile sub-list is capped at 500 hidden placeholders, whatever the
                        // device limits are.
                        for (int i = 0; i < 500; i++)
                        {
                            item0 = prUstListPanel.AddItem("need");
                            item0.Visible = false;
                            item0.ValueLength = 120;
                            // Profile setpoint rows run ExecuteprUst. The trend, relay and event
                            // lists below use ExecuteprTrd, ExecuteprRel and ExecuteprEvnt.
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteprUst);
                        }
                    }
                    item0 = ProfilePropertiesPanel.AddItem("Тренды ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    prTrdListPanel = item0.CreateNextPanel("Тренды ");
                    if (prTrdListPanel != null)
                    {
                        prTrdListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        prTrdListPanel.Numerical = true;
                        prTrdListPanel.ZeroBased = false;
                        prTrdListPanel.PrefixNumerical = "";
                        prTrdListPanel.CanAdded = false;
                        prTrdListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawprTrdListPanel);
                        for (int i = 0; i < 500; i++)
                        {
                            item0 = prTrdListPanel.AddItem("need");
                            item0.Visible = false;
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteprTrd);
                        }
                    }
                    item0 = ProfilePropertiesPanel.AddItem("Реле ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    prRelayListPanel = item0.CreateNextPanel("Реле ");
                    if (prRelayListPanel != null)
                    {
                        prRelayListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        prRelayListPanel.Numerical = true;
                        prRelayListPanel.ZeroBased = false;
                        prRelayListPanel.PrefixNumerical = "";
                        prRelayListPanel.CanAdded = false;
                        prRelayListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawprRelayListPanel);
                        for (int i = 0; i < 500; i++)
                        {
                            item0 = prRelayListPanel.AddItem("need");
                            item0.Visible = false;
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteprRel);
                        }
                    }
                    item0 = ProfilePropertiesPanel.AddItem("События ");
                    item0.Type = MenuVALMETRA.ItemTypeEnum.Next;
                    prEventListPanel = item0.CreateNextPanel("События ");
                    if (prEventListPanel != null)
                    {
                        prEventListPanel.Position = MenuVALMETRA.SubMenuPositionEnum.Paging;
                        prEventListPanel.Numerical = true;
                        prEventListPanel.ZeroBased = false;
                        prEventListPanel.PrefixNumerical = "";
                        prEventListPanel.CanAdded = false;
                        prEventListPanel.BeforeRedraw = new MenuVALMETRA.Menu_BeforeRedraw_Handler(BeforeRedrawprEventListPanel);
                        for (int i = 0; i < 500; i++)
                        {
                            item0 = prEventListPanel.AddItem("need");
                            item0.Visible = false;
                            item0.ValueLength = 120;
                            item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteprEvnt);
                        }
                    }
                    // The last three rows load, show and delete the profile through
                    // ExecuteLoadProf, ExecuteShowProf and DelProfile. None of them is in a scene
                    // group.
                    item0 = ProfilePropertiesPanel.AddItem("Загрузить профиль ");
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteLoadProf);
                    item0 = ProfilePropertiesPanel.AddItem("Отобразить профиль ");
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.ExecuteShowProf);
                    item0 = ProfilePropertiesPanel.AddItem("Удалить профиль ");
                    item0.ExecuteItem = new MenuVALMETRA.Menu_ExecuteItem_Handler(this.DelProfile);
                }
            }
            #endregion

        }
    }

}

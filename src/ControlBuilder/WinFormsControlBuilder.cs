/*
 * Builds DevExpress WinForms user interfaces from plain objects and their attributes: forms, bar
 * managers, ribbons, scheduler controls, grids and property editor layouts. InstallEditors walks
 * the public properties of an object and picks one editor control per property from its type, its
 * name and its DataEditorAttribute. It places those editors into the target layout group or into
 * tabbed chapters and binds them back to the object, then turns list properties into grid or
 * checked-list tabs at the end. InstallGrid derives columns from DataCellAttribute and view
 * options from DataViewAttribute. Both resolve lookup lists through GetListData, which searches
 * ContextObjects, so context objects must be registered before building editors that reference
 * other types; ShowDialogForm hosts any built control in a modal OK/Cancel dialog.
 */
using DevExpress.Utils;
using DevExpress.Utils.CommonDialogs;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout;
using DevExpress.XtraScheduler;
using Belveza.Forms.Attributes;
using Belveza.Forms.Schema;
using Belveza.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Belveza.Forms.ControlBuilder
{
    /// <summary>
    /// Holds little state of its own: only the context objects searched for lookup lists, the
    /// generic list types used when an empty lookup list has to be created, and an optional lookup
    /// handler.
    /// </summary>
    public class WinFormsControlBuilder
    {
        /// <summary>
        /// When a handler is attached, GetListData hands the whole lookup to it and skips both the
        /// context-object search and the empty-list fallback, so a handler may return null.
        /// </summary>
        private event GetListDataEventHandler m_listDataEvent = null;

        /// <summary>
        /// Objects searched by GetListData in insertion order; the first one holding a non-null
        /// matching list property wins.
        /// </summary>
        private List<object> m_contextObjects = new List<object>();
        /// <summary>
        /// Open generic list types; GetListData only ever uses the first entry to create an empty
        /// list, so the order of registration matters.
        /// </summary>
        private List<Type> m_listObjects = new List<Type>();

        /// <summary>
        /// BindingList&lt;&gt; is registered first, so an unresolved lookup list becomes an empty
        /// BindingList&lt;T&gt;, which raises change notifications when items are added to it.
        /// </summary>
        public WinFormsControlBuilder()
        {
            Type bindingListType = typeof(BindingList<>);
            Type listType = typeof(List<>);
            Type observableType = typeof(System.Collections.ObjectModel.ObservableCollection<>);

            //generic types to construct lists
            m_listObjects.Add(bindingListType);
            m_listObjects.Add(listType);
            m_listObjects.Add(observableType);

        }

        /// <summary>
        /// These objects are used to resolve references to list objects (for ex when creating dropdown lists)
        /// </summary>
        public List<object> ContextObjects
        {
            get
            {
                // Returns the live list, so callers add or remove context objects on it directly;
                // changes only affect later GetListData calls, not editors that were already
                // built.
                return m_contextObjects;
            }
        }


        /// <summary>
        /// Creates an unsized, unparented label; placement is left to the caller.
        /// </summary>
        public LabelControl CreateLabel(string caption)
        {
            var lbl = new LabelControl();
            lbl.Text = caption;
            return lbl;
        }

        /// <summary>
        /// Adds every item of options as a combo item; width is applied only when given, otherwise
        /// the control keeps its default width.
        /// </summary>
        public ComboBoxEdit CreateComboBox(IList options, int? width = null)
        {
            var cbo = new ComboBoxEdit();
            cbo.Properties.Items.AddRange(options);

            if (width.HasValue)
            {
                cbo.Width = width.Value;
            }

            return cbo;
        }

        /// <summary>
        /// Creates a month-view scheduler whose storage holds one normal appointment per
        /// AppointmentInfo; with a parent it is docked to fill and added to that parent's controls.
        /// </summary>
        public SchedulerControl CreateSchedulerControl(IList<Belveza.Forms.Schema.AppointmentInfo> list = null, Control parentControl = null)
        {
            var s_c = new SchedulerControl();

            var storage = new SchedulerDataStorage();
            // BeginInit and EndInit bracket the view and storage setup so the control receives
            // them as one initialization.
            s_c.BeginInit();

            s_c.ActiveViewType = DevExpress.XtraScheduler.SchedulerViewType.Month;

            // Auto reload is switched off on all three storage collections before appointments are
            // added by hand below.
            storage.AppointmentDependencies.AutoReload = false;
            storage.Appointments.AutoReload = false;
            storage.Resources.AutoReload = false;


            if (list != null)
            {
                foreach (Belveza.Forms.Schema.AppointmentInfo ai in list)
                {
                    // Each appointment takes the info's date as start, its duration, and its
                    // caption as subject text.
                    Appointment app1 = storage.CreateAppointment(AppointmentType.Normal, ai.Date, ai.Duration, ai.Caption);
                    storage.Appointments.Add(app1);
                }
            }

            s_c.DataStorage = storage;

            // Docking is set inside the init block, while adding to the parent happens only after
            // EndInit.
            if (parentControl != null)
            {
                s_c.Dock = DockStyle.Fill;
            }

            s_c.EndInit();

            if (parentControl != null)
                parentControl.Controls.Add(s_c);

            return s_c;
        }


        /// <summary>
        /// Resolves the list used as lookup source for items of type t. With a handler it returns
        /// whatever the handler gives. Otherwise it scans ContextObjects in order and, within each
        /// object, its public instance properties whose list item type equals t, returning the
        /// first property value that is a non-null IList. If nothing matches, a new empty list is
        /// built from the first registered generic type, so this path never returns null.
        /// </summary>
        protected virtual IList GetListData(Type t)
        {
            IList referenceList;
            if (m_listDataEvent != null)
                referenceList = m_listDataEvent(this, new GetListDataEventArgs(t));
            else
            {
                referenceList = null;
                var listType = m_listObjects[0];

                if (m_contextObjects.Count > 0)
                {
                    //searching for list-properties which contain this type
                    foreach (var docCurrent in m_contextObjects)
                    {

                        // Only properties whose element type, as reported by
                        // GetGenericListItemType, equals t are considered.
                        foreach (var pi in docCurrent.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(i => t.Equals(i.PropertyType.GetGenericListItemType(true))))
                        {
                            // A property whose value is null or not an IList is passed over and
                            // the search continues with the next property.
                            referenceList = pi.GetValue(docCurrent, null) as IList;
                            if (referenceList != null)
                                break;
                        }
                        // Breaks the outer loop as well, so the first context object with a match
                        // wins even if later objects hold lists of the same type.
                        if (referenceList != null)
                            break;
                    }
                }

                if (referenceList == null)
                {
                    // Example: with t being string and BindingList<> first in m_listObjects, this
                    // creates a new empty BindingList<string>.
                    var bindingType = m_listObjects[0].MakeGenericType(t);
                    referenceList = (IList)Activator.CreateInstance(bindingType);
                }
            }

            return referenceList;
        }



        /// <summary>
        /// Returns null when the form is null or holds no BarManager's dock control among its
        /// controls.
        /// </summary>
        public BarManager GetBarManager(XtraForm form)
        {
            BarManager bm = null;

            if (form != null)
            {
                // Looks only at direct child controls of the form; the manager is read from the
                // first BarDockControl found, and because the query is lazy, enumeration stops
                // there.
                var bmgr = form.Controls.OfType<BarDockControl>().Select(i => i.Manager);
                bm = bmgr.FirstOrDefault();
            }

            return bm;
        }



        /// <summary>
        /// Creates a BarManager attached to the form with an optional main menu bar docked at the
        /// top and an optional status bar docked at the bottom, each filling its whole row; passing
        /// false for both yields a manager without bars.
        /// </summary>
        public BarManager InstallBarManager(XtraForm form, bool installStatusBar = true, bool installMenuBar = true)
        {
            var bm = new BarManager();

            bm.Form = form;
            try
            {
                // EndUpdate sits in finally, so the manager leaves update mode even if creating a
                // bar throws.
                bm.BeginUpdate();


                // Reused for both bars; afterwards each bar stays reachable through MainMenu or
                // StatusBar on the manager.
                Bar br = null;

                if (installMenuBar)
                {
                    br = new Bar(bm, "Main menu");

                    br.DockStyle = BarDockStyle.Top;
                    br.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
                    br.DockStyle = BarDockStyle.Top;

                    br.OptionsBar.UseWholeRow = true;
                    br.BarName = "mainBar";
                    br.OptionsBar.MultiLine = true;
                    // The menu bar allows quick customization by the user, unlike the status bar
                    // below.
                    br.OptionsBar.AllowQuickCustomization = true;

                    br.Tag = "main";

                    // Marks this bar as the manager's main menu.
                    bm.MainMenu = br;

                }

                if (installStatusBar)
                {
                    br = new Bar(bm, "Status bar");
                    br.BarName = "statusBar";
                    br.DockStyle = BarDockStyle.Bottom;
                    br.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
                    br.DockStyle = BarDockStyle.Bottom;
                    br.OptionsBar.UseWholeRow = true;
                    // The status bar allows no quick customization and hides its drag border.
                    br.OptionsBar.AllowQuickCustomization = false;
                    br.OptionsBar.DrawDragBorder = false;
                    br.Tag = "status";
                    bm.StatusBar = br;
                }
            }
            finally
            {
                bm.EndUpdate();
            }

            return bm;

        }

        /// <summary>
        /// Adds one ribbon button per DataActionAttribute found on t, grouped by the type stored
        /// with each attribute. Groups are found by Tag equal to that type and buttons across the
        /// whole ribbon by Tag equal to the attribute, so calling this again reuses existing groups
        /// and buttons instead of duplicating them. Returns each touched group once, in first-seen
        /// order, all made visible.
        /// </summary>
        public List<RibbonPageGroup> InstallActionButtons(DevExpress.XtraBars.Ribbon.RibbonPage page, Type t)
        {
            var resultList = new List<RibbonPageGroup>();

            // Each pair holds the attribute as key and, as value, the type used as group tag; a
            // null or empty result leaves the returned list empty.
            var actionPairs = t.GetCustomAttributesWithTypes<DataActionAttribute>();

            if (actionPairs != null && actionPairs.Count > 0)
            {




                foreach (var kv in actionPairs)
                {
                    var exposingType = kv.Value;

                    var baseGroup = page.Groups.Where(i => exposingType.Equals(i.Tag)).FirstOrDefault();

                    if (baseGroup == null)
                    {

                        baseGroup = new RibbonPageGroup() { Tag = exposingType };
                        // New groups are captioned with t's name rather than the tag type's name,
                        // so several tag types under one t produce groups with the same text.
                        baseGroup.Text = t.Name;
                        page.Groups.Add(baseGroup);

                    }


                    DataActionAttribute action = (DataActionAttribute)kv.Key;

                    // Search covers all ribbon items, not only this group, and compares with the
                    // attribute's Equals; a button found this way is left as it is and is not
                    // linked into baseGroup again.
                    var btn = page.Ribbon.Items.OfType<DevExpress.XtraBars.BarButtonItem>().Where(i => action.Equals(i.Tag)).FirstOrDefault();

                    if (btn == null)
                    {
                        btn = new DevExpress.XtraBars.BarButtonItem();
                        btn.Caption = action.Caption;


                        var link = baseGroup.ItemLinks.Add(btn);

                        if (!string.IsNullOrEmpty(action.Tooltip))
                        {
                            btn.SuperTip = new SuperToolTip();
                            btn.SuperTip.Items.Add(action.Tooltip);
                        }

                        btn.Tag = action;

                        // Each click creates a fresh instance of ActionType and calls Execute with
                        // null only if it implements IDataAction; without ActionType the button
                        // gets no click handler.
                        if (action.ActionType != null)
                            btn.ItemClick += (sender, e) =>
                            {
                                if (Activator.CreateInstance(action.ActionType) is IDataAction inst)
                                {
                                    inst.Execute(null);
                                }
                            };
                    }

                    // A reused group that had been hidden becomes visible again.
                    baseGroup.Visible = true;

                    if (!resultList.Contains(baseGroup))
                        resultList.Add(baseGroup);
                }
            }

            return resultList;
        }





        /// <summary>
        /// The status bar is linked to the ribbon and added to the form only when requested. Only
        /// the ribbon is returned to the caller.
        /// </summary>
        public RibbonControl InstallRibbon(XtraForm form, bool installStatusBar = true)
        {
            var ribbon = new RibbonControl();
            var ribStatus = new RibbonStatusBar() { Ribbon = ribbon };

            // The ribbon is added to the form's controls before the status bar.
            form.Controls.Add(ribbon);

            if (installStatusBar)
                form.Controls.Add(ribStatus);
            else
                ribStatus.Dispose();


            return ribbon;
        }


        /// <summary>
        /// Each argument is applied only when given; null or empty text keeps the form's default
        /// caption. The form is neither shown nor given an owner.
        /// </summary>
        public XtraForm InstallForm(string txt = null, int? width = null, int? height = null, FormStartPosition? startPosition = null)
        {


            var form = new XtraForm();

            if (!string.IsNullOrEmpty(txt))
                form.Text = txt;

            if (width.HasValue)
                form.Width = width.Value;

            if (height.HasValue)
                form.Height = height.Value;


            if (startPosition.HasValue)
                form.StartPosition = startPosition.Value;

            return form;
        }

        /// <summary>
        /// Builds a grid with a single GridView over objects. The item type comes from t or the
        /// list's generic element type; view options come from dvAttr, then t's DataViewAttribute,
        /// then defaults, with editable overriding Editable. Columns come from DataCellAttribute on
        /// t, and grouping is applied only after the data source is set and the grid initialized.
        /// </summary>
        public GridControl InstallGrid(IList objects, Type t = null, DataViewAttribute dvAttr = null, bool? editable = null)
        {
            GridControl gd = new GridControl();

            GridView gv = new GridView();
            if (t == null)
            {
                // When t is not given, objects must be non-null because its runtime type supplies
                // the element type.
                t = objects.GetType().GetGenericListItemType(true);
            }

            gv.Name = t.Name;

            if (dvAttr == null)
                dvAttr = t.GetCustomAttribute<DataViewAttribute>();

            if (dvAttr == null)
            {
                // A default attribute lets the option code below run without null checks.
                dvAttr = new DataViewAttribute();

            }

            // editable overrides whatever the attribute said and is written into dvAttr itself,
            // which may be an object the caller passed in.
            if (editable.HasValue)
                dvAttr.Editable = editable.Value;

            if (dvAttr != null)
            {
                gv.OptionsView.ColumnAutoWidth = dvAttr.ColumnAutoSize;
                gv.OptionsBehavior.Editable = dvAttr.Editable;

                // MultiSelect is only ever switched on here, never explicitly off.
                if (dvAttr.Multiselect)
                    gv.OptionsSelection.MultiSelect = dvAttr.Multiselect;

                if (!string.IsNullOrEmpty(dvAttr.Caption))
                {
                    gv.ViewCaption = dvAttr.Caption;
                    gv.OptionsView.ShowViewCaption = true;
                }

                // Editable views get a new-item row at the bottom for adding rows.
                if (dvAttr.Editable)
                    gv.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;

                // ShowGroupPanel may still be forced on further down when GroupBy is set.
                gv.OptionsView.ShowGroupPanel = dvAttr.ShowGroupPanel;

            }




            if (gv.OptionsBehavior.Editable)
            {
                // Runs only when the view ended up editable, after all view options have been
                // applied.
                gd.AttachEvents(true);
            }


            // GetAttributes with true is tried only when the call with false yields no attributes.
            var dataAttrs = DataCellAttribute.GetAttributes(t, false).ToList();

            if (dataAttrs.Count == 0)
                dataAttrs = DataCellAttribute.GetAttributes(t, true).ToList();

            foreach (var attr in dataAttrs)
            {
                // The column is added before the browsable check below, so skipping only leaves
                // its caption, width, visibility and lookup editor unset.
                var col = gv.Columns.AddField(attr.Name);

                if (attr.Property != null && !attr.Property.IsBrowsable())
                    continue;


                if (attr.ReferenceType != null)
                {
                    // Without a handler GetListData always returns a list, so every ReferenceType
                    // then gets a lookup editor.
                    var referenceList = GetListData(attr.ReferenceType);

                    if (referenceList != null)
                    {
                        // Lookup editor with the reference list as data source; display and value
                        // members are set only when given, otherwise the editor's defaults apply.
                        var rc = new RepositoryItemLookUpEdit();

                        if (!string.IsNullOrEmpty(attr.DisplayMember))
                            rc.DisplayMember = attr.DisplayMember;

                        if (!string.IsNullOrEmpty(attr.ValueMember))
                            rc.ValueMember = attr.ValueMember;


                        rc.DataSource = referenceList;
                        rc.Buttons.Add(new EditorButton() { Kind = ButtonPredefines.Combo });
                        col.ColumnEdit = rc;
                    }
                }

                if (!string.IsNullOrEmpty(attr.Caption))
                    col.Caption = attr.Caption;

                // A width of 0 or less keeps the grid's automatic column width.
                if (attr.Width > 0)
                    col.Width = attr.Width;

                col.Visible = attr.Visible;

            }

            int colCount = gv.Columns.Count;

            gd.ViewCollection.Add(gv);

            // The view is registered and made the main view before the data source is assigned, so
            // the data is shown through this view.
            gd.FocusedView = gv;
            gd.MainView = gv;

            gd.DataSource = objects;


            //must be set before grouping columns
            gd.ForceInitialize();


            if (dvAttr != null)
            {
                if (dvAttr.GroupBy != null)
                {
                    foreach (var gcol in dvAttr.GroupBy)
                    {
                        // Names that match no column are skipped without error.
                        var colG = gv.Columns[gcol];

                        if (colG != null)
                            colG.Group();
                    }

                    // Any non-null GroupBy, even an empty one, turns the group panel on.
                    gv.OptionsView.ShowGroupPanel = true;
                }
            }




            return gd;

        }

        /// <summary>
        /// Clears lcgTarget and fills it with one editor per browsable non-list property of obj,
        /// returning one EditorMapping per created editor. Chapters from DataFormAttribute drive
        /// the layout: chapter "*" puts editors directly into lcgTarget, any other chapter becomes
        /// a tab page in one shared tabbed group. List properties are collected on the way and
        /// turned into grid or checked-list tabs at the end. Editors are bound to obj when
        /// useBindings is true.
        /// </summary>
        public List<EditorMapping> InstallEditors(LayoutControlGroup lcgTarget, object obj, bool useBindings = true, EditorLabelLocation defaultLabelLocation = EditorLabelLocation.Default)
        {
            var result = new List<EditorMapping>();


            // Clearing first lets a second call rebuild the layout for another object.
            lcgTarget.Clear(true);

            List<PropertyInfo> arrControls = new List<PropertyInfo>();

            var docType = obj.GetType();


            // The property scan below repeats once per chapter name, so each property is tested
            // against every chapter and lands only in the one its Chapter matches,
            // case-insensitively.
            var chapterNames = DataFormAttribute.GetChapterNames(docType);
            var formAttr = DataFormAttribute.GetAttribute(docType);

            // Created lazily and shared by chapter tabs and list-property tabs, so all tabs end up
            // in one tabbed group.
            TabbedControlGroup tcg = null;

            //define label location at form level

            if (formAttr != null)
            {
                // The form-level location applies only when the caller passed Default, so an
                // explicit caller value wins over the form attribute.
                if (formAttr.LabelLocation != EditorLabelLocation.Default && defaultLabelLocation == EditorLabelLocation.Default)
                    defaultLabelLocation = formAttr.LabelLocation;
            }




            foreach (string chapterName in chapterNames)
            {
                LayoutControlGroup gParentItem = lcgTarget;


                //additional chapters
                if (chapterName != "*")
                {
                    if (tcg == null)
                        tcg = lcgTarget.AddTabbedGroup();


                    gParentItem = tcg.AddTabPage();
                    gParentItem.Text = chapterName;
                    // Example: chapter Address yields a tab page with text Address named
                    // chapAddress.
                    gParentItem.Name = "chap" + chapterName;

                }


                foreach (var pi in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    // Checked before anything else, so hidden properties produce neither editors
                    // nor list tabs.
                    if (!pi.IsBrowsable())
                        continue;


                    if (pi.PropertyType.IsSubclassOf(typeof(IList)) || pi.PropertyType.IsGenericList(true))
                    {
                        // List properties are only recorded here; Contains keeps each one once
                        // although this loop runs for every chapter.
                        if (!arrControls.Contains(pi))
                            arrControls.Add(pi);
                    }
                    else
                    {
                        //reset to default level
                        var labelLocation = defaultLabelLocation;

                        //set defaults
                        var dataEditorAttr = pi.GetCustomAttribute<DataEditorAttribute>();

                        // Properties without a Chapter belong to chapter "*", which places them
                        // directly in lcgTarget.
                        string controlStyle = "*";

                        bool isDataSourceEditor = false;

                        IList referenceList = null;

                        var editorType = EditorType.Default;

                        bool isInfoLabel = false;

                        if (dataEditorAttr != null)
                        {
                            if (!string.IsNullOrEmpty(dataEditorAttr.Chapter))
                                controlStyle = dataEditorAttr.Chapter;

                            if (dataEditorAttr.LabelLocation != EditorLabelLocation.Default)
                                labelLocation = dataEditorAttr.LabelLocation;
                            editorType = dataEditorAttr.EditorType;

                            if (dataEditorAttr.DataSource != null)
                                isDataSourceEditor = true;


                            // Info text or an example value makes plain text and password editors
                            // ButtonEdits, so the info or example button has a button collection
                            // to go into.
                            if (!string.IsNullOrEmpty(dataEditorAttr.InfoText) || !string.IsNullOrEmpty(dataEditorAttr.ExampleValue))
                                isInfoLabel = true;


                            // Invisible properties are skipped before any reference list is
                            // resolved.
                            if (!dataEditorAttr.Visible)
                                continue;


                            //resolve reference list
                            if (dataEditorAttr.ReferenceType != null)
                            {
                                // Unless a handler supplies null, GetListData returns a list, so a
                                // ReferenceType leads into the combo box branch below.
                                referenceList = GetListData(dataEditorAttr.ReferenceType);
                            }
                        }


                        //create new property editors only if current chapter is matching
                        if (string.Compare(controlStyle, chapterName, true) != 0)
                            continue;


                        var propertyName = pi.Name;
                        var propertyType = pi.PropertyType;


                        //control for property
                        BaseEdit ctrl = null;

                        if (referenceList != null)
                        {
                            if (!string.IsNullOrEmpty(dataEditorAttr.ReferenceIdPropertyName))
                            {
                            }
                            else
                            {

                                // Items are copied in one by one at build time, so items added to
                                // the reference list later do not appear in this combo.
                                var cbe = new ComboBoxEdit();

                                foreach (var item in referenceList)
                                {
                                    cbe.Properties.Items.Add(item);
                                }

                                cbe.Properties.Buttons.Add(new EditorButton() { Kind = ButtonPredefines.Combo });
                                // The handler sets EditValue to null on a button click without
                                // checking which button was clicked.
                                cbe.ButtonClick += (sender, e) =>
                                {
                                    cbe.EditValue = null;
                                };

                                // Typing is hidden unless the attribute explicitly enables it,
                                // leaving the list as the only input.
                                if (dataEditorAttr == null || !dataEditorAttr.EnableTextEdit)
                                    cbe.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
                                ctrl = cbe;
                            }


                        }
                        else
                        {
                            if (propertyType.IsEnum || isDataSourceEditor)
                            {




                                ComboBoxEdit cs = new ComboBoxEdit();

                                if (propertyType.IsEnum || isDataSourceEditor)
                                {
                                    if (dataEditorAttr == null || !dataEditorAttr.EnableTextEdit)
                                        cs.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
                                }



                                if (isDataSourceEditor)
                                {
                                    // The data source type needs a constructor taking the
                                    // attribute's DataSourceParameters and the document type; a
                                    // result that is not an EditorDataSource leaves the combo with
                                    // neither items nor plus button.
                                    var ds = Activator.CreateInstance(dataEditorAttr.DataSource, new object[] { dataEditorAttr.DataSourceParameters, docType }) as EditorDataSource;

                                    if (ds != null)
                                    {
                                        cs.Tag = ds;

                                        cs.Properties.Buttons.Add(new EditorButton() { Kind = ButtonPredefines.Plus });

                                        // Items load on the first popup and only while the list is
                                        // empty, so the data source is queried once unless the
                                        // items get cleared.
                                        cs.QueryPopUp += (sender, e) =>
                                        {
                                            ComboBoxEdit s = (ComboBoxEdit)sender;

                                            EditorDataSource ds_inner = ds;

                                            if (s.Properties.Items.Count == 0)
                                            {
                                                var lst = ds.GetDataObjects();
                                                if (lst != null)
                                                    s.Properties.Items.AddRange(lst.ToArray());
                                            }
                                        };
                                    }



                                }
                                else
                                {
                                    // Enum combos list every defined value of the property's enum
                                    // type.
                                    cs.Properties.Items.AddRange(Enum.GetValues(propertyType));
                                }


                                ctrl = cs;
                            }
                            else
                            {

                                // Editor choice below is first match in this order: date, MemoEx,
                                // password, image, color, file or directory, then check box, memo
                                // or text; name tests are case-sensitive. Example: a string
                                // property LogFilePath is a directory editor because of Path and
                                // opens a folder dialog, while a DateTime property named
                                // PasswordDate still gets a DateEdit because dates are tested
                                // first.
                                bool IsImageEditor = propertyType.Equals(typeof(System.Drawing.Image)) || propertyType.Equals(typeof(Bitmap)) || propertyType.Equals(typeof(DevExpress.Utils.Svg.SvgImage));
                                bool IsDirectoryEditor = propertyName.Contains("Directory") || propertyName.Contains("Path");
                                bool IsFileEditor = propertyName.Contains("File") || IsDirectoryEditor;
                                bool IsColorEditor = propertyName.Contains("Color") || propertyType.Equals(typeof(Color)) || editorType == EditorType.Color;

                                bool isPasswordEditor = propertyName.Contains("Password") || editorType == EditorType.Password;

                                bool isMemoEditor = editorType == EditorType.MemoEx;
                                bool isDateEditor = propertyType.Equals(typeof(DateTime)) || propertyType.Equals(typeof(DateTime?));

                                if (isDateEditor)
                                {
                                    DateEdit de = new DateEdit();
                                    ctrl = de;
                                }
                                else if (isMemoEditor)
                                {
                                    MemoExEdit me = new MemoExEdit();
                                    ctrl = me;
                                }
                                else if (isPasswordEditor)
                                {
                                    // Text is masked with the system password character; a
                                    // ButtonEdit is used when info or example buttons will be
                                    // attached.
                                    TextEdit te = isInfoLabel ? new ButtonEdit() : new TextEdit();
                                    te.Properties.UseSystemPasswordChar = true;
                                    ctrl = te;
                                }
                                else if (IsImageEditor)
                                {
                                    PictureEdit pe = new PictureEdit();
                                    // Images are zoomed to fit the editor.
                                    pe.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
                                    ctrl = pe;
                                }
                                else if (IsColorEditor)
                                {
                                    ColorPickEdit cpe = new ColorPickEdit();
                                    ctrl = cpe;
                                }
                                else if (IsFileEditor || IsDirectoryEditor)
                                {
                                    ButtonEdit be = new ButtonEdit();

                                    //button click
                                    bool useSaveDialog = true;

                                    // Any editor button opens the dialog, which starts from the
                                    // current value when it is a non-empty string; the value
                                    // changes only when the dialog returns OK.
                                    be.ButtonClick += (sender, e) =>
                                    {
                                        if (sender is ButtonEdit e1)
                                        {

                                            if (!IsDirectoryEditor)
                                            {
                                                // useSaveDialog is fixed to true above, so file
                                                // editors show a save dialog.
                                                using (DevExpress.Utils.CommonDialogs.IFileDialog fd = useSaveDialog ? (DevExpress.Utils.CommonDialogs.IFileDialog)new XtraSaveFileDialog() : (DevExpress.Utils.CommonDialogs.IFileDialog)new XtraOpenFileDialog())
                                                {


                                                    var fn = e1.EditValue as string;

                                                    if (!string.IsNullOrEmpty(fn))
                                                        fd.FileName = fn;

                                                    if (fd.ShowDialog() == DevExpress.Utils.CommonDialogs.Internal.DialogResult.OK)
                                                    {
                                                        e1.EditValue = fd.FileName;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Directory editors start at the current path and
                                                // store SelectedPath on OK.
                                                using (XtraFolderBrowserDialog fd = new XtraFolderBrowserDialog())
                                                {


                                                    var fn = e1.EditValue as string;

                                                    if (!string.IsNullOrEmpty(fn))
                                                        fd.SelectedPath = fn;

                                                    if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                                    {
                                                        e1.EditValue = fd.SelectedPath;
                                                    }
                                                }
                                            }
                                        }
                                    };
                                    ctrl = be;
                                }
                                else
                                {

                                    if (propertyType.Equals(typeof(bool)))
                                    {
                                        // bool properties get a check box captioned with the
                                        // property name, in addition to the layout item label.
                                        ctrl = new CheckEdit() { Text = pi.Name };
                                    }
                                    else
                                    {
                                        // AcceptsTab from the attribute decides whether Tab is
                                        // typed into the memo instead of moving focus.
                                        if (dataEditorAttr != null && dataEditorAttr.EditorType == EditorType.Memo)
                                        {
                                            MemoEdit me = new MemoEdit();
                                            me.Properties.AcceptsTab = dataEditorAttr.AcceptsTab;
                                            ctrl = me;
                                        }
                                        else
                                            ctrl = isInfoLabel ? new ButtonEdit() : new TextEdit();




                                    }


                                }



                            }
                        }




                        //common attributes for texteditors


                        //get the buttons Collection as its stored in diffrent places, depending on the EditType
                        EditorButtonCollection buttons = null;
                        // ButtonEdit is tested first, so any editor deriving from it takes that
                        // branch; editors outside these types get no example or info button.
                        if (ctrl is ButtonEdit)
                            buttons = ((ButtonEdit)ctrl).Properties.Buttons;
                        else if (ctrl is ComboBoxEdit)
                            buttons = ((ComboBoxEdit)ctrl).Properties.Buttons;
                        else if (ctrl is MemoExEdit)
                            buttons = ((MemoExEdit)ctrl).Properties.Buttons;



                        //"example" button
                        if (buttons != null && dataEditorAttr != null && !string.IsNullOrEmpty(dataEditorAttr.ExampleValue))
                        {


                            // An existing Delete-kind button is reused as the example button;
                            // clicking it writes ExampleValue into the editor.
                            var btnExample = buttons.SingleOrDefault(i => i.Kind == ButtonPredefines.Delete);

                            if (btnExample == null)
                            {
                                btnExample = new EditorButton();
                                btnExample.Kind = ButtonPredefines.Delete;
                                buttons.Add(btnExample);
                            }

                            btnExample.Click += (sender, e) =>
                            {
                                var holder = ctrl;

                                ctrl.EditValue = dataEditorAttr.ExampleValue;
                            };
                        }

                        //info button
                        if (dataEditorAttr != null && !string.IsNullOrEmpty(dataEditorAttr.InfoText))
                        {
                            // Glyph button that shows InfoText in an info box captioned INFO; the
                            // handler captures this property's attribute.
                            var btnInfo = new EditorButton();
                            btnInfo.Kind = ButtonPredefines.Glyph;
                            btnInfo.Click += (sender, e) =>
                            {
                                DialogTools.ShowInfoBox(dataEditorAttr.InfoText, "INFO", false);
                            };



                            if (ctrl is ButtonEdit)
                            {
                                ((ButtonEdit)ctrl).Properties.Buttons.Add(btnInfo);
                            }
                            else if (ctrl is ComboBoxEdit)
                            {
                                ((ComboBoxEdit)ctrl).Properties.Buttons.Add(btnInfo);
                            }
                            else if (ctrl is MemoExEdit)
                            {
                                ((MemoExEdit)ctrl).Properties.Buttons.Add(btnInfo);
                            }
                        }


                        //set font
                        if (dataEditorAttr != null && !string.IsNullOrEmpty(dataEditorAttr.FontName))
                            ctrl.Font = new Font(dataEditorAttr.FontName, ctrl.Font.Size);


                        //NULL- and default-values


                        var defaultVal = pi.GetDefaultValue();


                        // Attribute NullText becomes the prompt on editors deriving from TextEdit
                        // and the null text on others; without it, a non-null default value is
                        // shown instead. Example: a default of 42 shows [Default Value: 42] while
                        // the value is null.
                        if (dataEditorAttr != null && !string.IsNullOrEmpty(dataEditorAttr.NullText))
                        {

                            if (ctrl is TextEdit)
                            {
                                ((TextEdit)ctrl).Properties.NullValuePrompt = dataEditorAttr.NullText;
                            }
                            else
                            {
                                ctrl.Properties.NullText = dataEditorAttr.NullText;
                            }


                        }
                        else if (defaultVal != null)
                            ctrl.Properties.NullText = "[Default Value: " + defaultVal.ToString() + "]";


                        // The property name becomes the layout item text; the label placement is
                        // set next.
                        var lci = gParentItem.AddItem(propertyName, ctrl);


                        //position of label
                        if (labelLocation == EditorLabelLocation.Left || labelLocation == EditorLabelLocation.Default)
                            lci.TextLocation = DevExpress.Utils.Locations.Left;
                        else if (labelLocation == EditorLabelLocation.Right)
                            lci.TextLocation = DevExpress.Utils.Locations.Right;
                        else if (labelLocation == EditorLabelLocation.Top)
                            lci.TextLocation = DevExpress.Utils.Locations.Top;
                        else if (labelLocation == EditorLabelLocation.Bottom)
                            lci.TextLocation = DevExpress.Utils.Locations.Bottom;



                        // Example: property City yields layout item lci_City and editor be_City.
                        lci.Name = "lci_" + propertyName;
                        ctrl.Name = "be_" + propertyName;

                        // Tag holds the PropertyInfo, so code with only the editor can find the
                        // property it edits.
                        ctrl.Tag = pi;


                        if (useBindings)
                        {
                            // Binds EditValue to the property; OnPropertyChanged pushes each edit
                            // to obj at once rather than on validation, and NullValue null passes
                            // null through without a substitute value.
                            Binding bnd = new Binding("EditValue", obj, pi.Name);

                            ctrl.DataBindings.Add(bnd);

                            bnd.DataSourceUpdateMode = DataSourceUpdateMode.OnPropertyChanged;
                            bnd.FormattingEnabled = true;
                            bnd.NullValue = null;

                        }

                        // One mapping per editor with the chapter it landed in; list properties
                        // get no mapping.
                        result.Add(new EditorMapping() { DataSource = obj, Editor = ctrl, Property = pi, ChapterName = chapterName });

                        if (dataEditorAttr != null)
                        {
                            // ReadOnly is applied after binding and only when an attribute exists.
                            ctrl.ReadOnly = dataEditorAttr.ReadOnly;
                        }



                    }
                }
            }

            // Records the bound object on the target group.
            lcgTarget.Tag = obj;

            //instantiate and bind list-property-editors
            if (arrControls.Count > 0)
            {
                // List tabs come after all chapter tabs, in the order the properties were first
                // found.
                foreach (var pi in arrControls)
                {

                    Control ctrl = null;

                    //decide which type of editor it is
                    var elementAttr = pi.GetCustomAttribute<DataEditorAttribute>();

                    // Without a ReferenceType the list itself becomes an editable grid; a null
                    // property value yields no tab.
                    if (elementAttr == null || elementAttr.ReferenceType == null)
                    {

                        //assume an editable generic-list if no reference type is defined

                        if (pi.GetValue(obj) is IList valList)
                        {
                            ctrl = InstallGrid(valList, editable: true);

                        }


                    }
                    else
                    {
                        // Selected references are read as a list of string ids; a list with
                        // another element type gives null and no tab.
                        var refAttrList = pi.PropertyType.IsSubclassOf(typeof(IList)) ? pi.GetValue(obj) as System.Collections.Generic.IList<string> : pi.GetValue(obj) as System.Collections.Generic.IList<string>;
                        var refItemList = GetListData(elementAttr.ReferenceType);

                        string propName = elementAttr.ReferenceIdPropertyName;
                        if (string.IsNullOrEmpty(propName))
                            propName = "Id";

                        if (refAttrList != null && refItemList != null)
                        {
                            // The checked list shows all referenced items; the context keeps the
                            // id list, the source items and the id property name so the
                            // ItemChecking handler can map a row back to an id.
                            var lbe = new CheckedListBoxControl();
                            var context = new CheckedListBoxContext();



                            lbe.DataSource = refItemList;
                            context.ReferenceIdList = refAttrList;
                            context.SourceObjects = refItemList;
                            context.IdPropertyName = propName;



                            lbe.Tag = context;

                            // An item starts checked when its id string is non-empty and already
                            // in the id list. Example: with ids ["2"] and GetIdVal returning "2"
                            // only for the second item, only index 1 is checked.
                            for (int i = 0; i < refItemList.Count; i++)
                            {
                                var itm = refItemList[i];

                                var val = context.GetIdVal(itm, null);

                                if (!string.IsNullOrEmpty(val) && refAttrList.Contains(val))
                                {
                                    lbe.SetItemCheckState(i, CheckState.Checked);
                                }
                            }

                            // Checking passes the row's id to AddReferenceId and unchecking to
                            // RemoveReferenceId; an indeterminate state changes nothing.
                            lbe.ItemChecking += (sender, e) =>
                            {
                                if (sender is CheckedListBoxControl lbe1)
                                {
                                    CheckState state = e.NewValue;
                                    var idx = e.Index;
                                    var ctx = (CheckedListBoxContext)lbe1.Tag;

                                    // An index beyond the source list yields null and the event is
                                    // ignored.
                                    var source = ctx.SourceObjects.Count > idx ? ctx.SourceObjects[idx] : null;

                                    if (source != null)
                                    {

                                        var val = ctx.GetIdVal(source, null);

                                        if (!string.IsNullOrEmpty(val))
                                        {
                                            if (state == CheckState.Checked)
                                            {
                                                ctx.AddReferenceId(val);

                                            }
                                            else if (state == CheckState.Unchecked)
                                            {

                                                ctx.RemoveReferenceId(val);

                                            }


                                        }
                                    }
                                }
                            };

                            ctrl = lbe;

                        }


                    }



                    if (ctrl != null)
                    {
                        // Reuses the tab group from the chapters when one was created there.
                        if (tcg == null)
                            tcg = lcgTarget.AddTabbedGroup();

                        var lcgListControl = tcg.AddTabPage();
                        lcgListControl.Text = pi.Name;
                        lcgListControl.Name = pi.Name;

                        var lci = lcgListControl.AddItem("Values", ctrl);
                        // The label is hidden because the tab text already names the property.
                        lci.TextVisible = false; ;
                    }


                }


            }


            //activate first child
            if (tcg != null && tcg.TabPages.Count > 0)
            {
                // Selects the first tab, which is the first chapter, or the first list tab when
                // there were no other chapters.
                tcg.SelectedTabPage = tcg.TabPages[0];
            }



            return result;


        }

        /// <summary>
        /// Shows content in a modal dialog with OK and Cancel buttons and returns the chosen
        /// result. If either size is given, content is wrapped in a user control of that size, also
        /// used as its minimum size, and a missing dimension becomes 0. Example: width 400 alone
        /// gives a 400 by 0 wrapper with minimum size 400 by 0.
        /// </summary>
        public DialogResult ShowDialogForm(Control content, string caption = null, int? width = null, int? height = null, IWin32Window owner = null, bool resizable = false)
        {
            Control ctrl = content;

            var result = DialogResult.Cancel;

            if (width != null || height != null)
            {
                int w = width != null ? width.Value : 0;
                int h = height != null ? height.Value : 0;

                XtraUserControl wrapper = new XtraUserControl();

                wrapper.Width = w;
                wrapper.Height = h;
                wrapper.MinimumSize = new Size(w, h);
                // Adding content to the wrapper moves it out of any previous parent.
                wrapper.Controls.Add(content);

                ctrl = wrapper;

            }




            // The dialog is disposed once ShowMessageBoxDialog returns.
            using (XtraDialogForm xtraDialogForm = new XtraDialogForm())
            {
                // Resizable dialogs switch to a sizable border only once shown, and repaint all
                // child controls on every resize.
                if (resizable)
                {
                    //add resize-code
                    xtraDialogForm.Shown += (sender, e) =>
                    {
                        var f = sender as XtraDialogForm;

                        f.FormBorderStyle = FormBorderStyle.Sizable;

                    };


                    xtraDialogForm.Resize += (sender, e) =>
                    {
                        var f = sender as XtraDialogForm;
                        f.Invalidate(true);
                    };
                }

                result = xtraDialogForm.ShowMessageBoxDialog(new XtraDialogArgs(owner, ctrl, caption, new DialogResult[]
                {
            DialogResult.OK,
            DialogResult.Cancel
                }, 0));
            }

            return result;
        }
    }
}

/*
 * Extension methods that set up DevExpress grids: they add time and lookup columns, switch
 * selection, editing, master-detail and width options, delete selected rows from an IList data
 * source, save and restore column widths, and collect selected rows along with their group path.
 * Most GridControl overloads act on the control's focused view only when it is a GridView (NoEdit
 * also accepts a CardView) and do nothing otherwise. TraverseRows reads rows either flat or
 * through the innermost group rows, asks isRowSelected about each one, and returns GridRowInfo
 * records that carry a GridGroupInfo chain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using System.Collections;
using DevExpress.XtraGrid.Views.Card;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Xpo;


namespace Belveza.Forms
{
	public static class GridExtensions
	{
		/// <summary>
		/// Adds a visible column bound to colName that shows values as hours and minutes, so a
		/// value of 14:05:30 displays as 14:05.
		/// </summary>
		public static GridColumn AddTimeEdit(this GridColumnCollection coll, string colName)
		{
			GridColumn column = coll.AddVisible(colName);
			
			// important
			column.DisplayFormat.FormatType = FormatType.DateTime;
			column.DisplayFormat.FormatString = "HH:mm";
			// The display format only affects how the cell shows its value; the time editor is
			// what appears while the cell is being edited.
			column.ColumnEdit = new RepositoryItemTimeEdit();

			return column;
		}
		/// <summary>
		/// Add a <c>GridColumn</c> from a datasource collection (memberValue) and display a column (memberDisplay)
		/// </summary>
		/// <param name="t">The entity class</param>
		/// <param name="dataSource">Datasource object</param>
		/// <param name="colNames">Colnames to be displayed in the repository item</param>
		/// <param name="displayMember">Displayed member (auto-detect "DisplayName","Name", "Alias" or "AliasName")</param>
		/// <param name="valueMember">Value member (auto-detect "Id","Oid" or "Guid")</param>
		public static GridColumn AddLookupEdit(this GridColumnCollection coll, Type t, object dataSource= null, string[] colNames = null, string displayMember = null, string valueMember = null)
		{
			GridColumn column;
			RepositoryItemLookUpEdit lookup;

			// Candidate names are tried in order, and the first public instance property found
			// wins, so a type with both Id and Oid uses Id.
			if (String.IsNullOrEmpty(valueMember))
			{
				string[] cols = { "Id","Oid","Guid" };
				foreach(string i in cols)
				{
					PropertyInfo p = t.GetProperty(i, BindingFlags.Instance | BindingFlags.Public);
					if ( p != null )
					{
						valueMember = p.Name;
						break;
					}
				}
				// Without a value member the lookup cannot map cells to rows, so the method throws
				// and lists the names it tried.
				if (String.IsNullOrEmpty(valueMember))
					throw new ArgumentNullException("Cannot define valueMember: " + String.Join(", ",cols));
			}

			// Unlike the value member, a missing display member does not throw; it stays null or
			// empty, and the popup then gets no columns unless colNames is given.
			if (String.IsNullOrEmpty(displayMember))
			{
				string[] cols = { "DisplayName","Name","Alias","AliasName" };
				foreach (string i in cols)
				{
					PropertyInfo p = t.GetProperty(i, BindingFlags.Instance | BindingFlags.Public);
					if (p != null)
					{
						displayMember = p.Name;
						break;
					}
				}
			}

			

			// The column's field name is the type name plus "!Key" and its caption is the type
			// name, so a type named Customer gives field "Customer!Key" with caption "Customer".
			column = coll.AddVisible(t.Name + "!Key", t.Name);

			// NullText is empty, so a null value shows as a blank cell. Typed text filters the
			// popup by prefix.
			lookup = new RepositoryItemLookUpEdit()
			{
				DataSource = dataSource,
				DisplayMember = displayMember,
				ValueMember = valueMember,
				NullText = String.Empty,
				PopupFilterMode = PopupFilterMode.StartsWith,
				TextEditStyle = TextEditStyles.Standard			
			};

			// define a list of search fields
			if (colNames == null || colNames.Length == 0)
			{
				// With no colNames given, the popup shows only the display member column. If that
				// is also unresolved, the array is empty and the popup has no columns.
				List<string> add = new List<string>();
				if (!String.IsNullOrEmpty(displayMember))
					add.Add(displayMember);

				colNames = add.ToArray();
			}

			foreach (string name in colNames)
			{
				// Each name serves as both the field name and the caption of its popup column.
				lookup.Columns.Add(new LookUpColumnInfo(name, name));
			}

			column.ColumnEdit = lookup;
			return column;
		}
		/// <summary>
		/// Delegates to the GridView overload. The default of false turns column auto width off.
		/// </summary>
		public static void AutoWidth(this GridControl gc, bool autoWidth = false)
		{
			GridView gv = gc.FocusedView as GridView;
			if (gv != null)
			{
				AutoWidth(gv, autoWidth);
			}
		}

		public static GridView AutoWidth(this GridView fv, bool autoWidth = false)
		{
			fv.OptionsView.ColumnAutoWidth = autoWidth;
			return fv;
		}


		/// <summary>
		/// Each call adds another KeyUp handler, so calling it twice shows the delete prompt twice
		/// for one Delete key.
		/// </summary>
		public static void AttachEvents(this GridControl gc, bool deleteEvent = true)
		{
			if (deleteEvent)
			{
				gc.KeyUp += (sender, e) =>
				{
					if (e.KeyCode == Keys.Delete)
					{
						DeleteRows(gc);
						// Marks the key as handled after deleting, so the Delete key goes no
						// further.
						e.Handled = true;
					}
				};
			}
		}
		/// <summary>
		/// Nothing happens unless the focused view is a GridView with at least one selected row and
		/// the user answers Yes.
		/// </summary>
		public static void DeleteRows(this GridControl gc)
		{
			GridView gv = gc.FocusedView as GridView;

			if (gv == null || gv.GetSelectedRows().Length == 0)
				return; // no rows selected


			if (XtraMessageBox.Show("Do you want to delete the selected items?", "QUESTION", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				object[] toDelete = new object[gv.GetSelectedRows().Length];
				int[] da = gv.GetSelectedRows();

				// Row objects are collected before anything is removed, because removing from the
				// source shifts row handles and would make the remaining indexes point at other
				// rows.
				for (int i = 0; i < da.Length; i++)
				{
					toDelete[i] = gv.GetRow(da[i]);
				}

				// Data sources that do not implement IList are left unchanged, although the prompt
				// was still shown.
				if (gc.DataSource is IList)
				{
					IList src = (IList)gc.DataSource;
					foreach(var o in toDelete)
						src.Remove(o);
				}

			}
		}
		/// <summary>
		/// When enable is true, the focused cell is not painted differently, so the focused row
		/// looks evenly highlighted. When it is false, the focused-cell appearance comes back.
		/// </summary>
		public static GridControl FullRowSelect(this GridControl gc, bool enable = true)
		{
			GridView gv = gc.FocusedView as GridView;

			if (gv != null)
			{
				if (!enable)
					gv.OptionsSelection.EnableAppearanceFocusedCell = true;
				else
					gv.OptionsSelection.EnableAppearanceFocusedCell = false;
			}
			return gc;
		}

		/* https://supportcenter.devexpress.com/ticket/details/v20.1-q248667-is-there-a-way-to-figure-out-datarow-associated-with-selectedrow-for-gridview*/
		private static bool isRowSelected(GridView gridView, int rowHandle, string selectedFieldName, DataRow row, ViewRecord vr)
		{
			bool result = false;

			// When a field name is given, selection is read from that field of the row, and only
			// the value 1 counts as selected. A row that is neither a DataRow nor a ViewRecord is
			// read through the view. Without a field name, the view's own selection state is used.
			if (!string.IsNullOrEmpty(selectedFieldName))
			{
				int rowIsSelected;

				if (row != null)
					rowIsSelected = Convert.ToInt32(row[selectedFieldName]);
				else if (vr != null)
					rowIsSelected = Convert.ToInt32(vr[selectedFieldName]);
				else
					rowIsSelected = Convert.ToInt32(gridView.GetRowCellValue(rowHandle, selectedFieldName));

				// Only a converted value of exactly 1 counts as selected: a boolean true converts
				// to 1 and counts, a null object converts to 0, and a value of 2 does not count.
				if (rowIsSelected == 1)
				{
					result = true;
				}
			}
			else
			{
				result = gridView.IsRowSelected(rowHandle);
			}

			return result;
		}
		/// <summary>
		/// The order matters: CloseEditor first moves the active editor's pending value into the
		/// row, then UpdateCurrentRow posts the row. Reversing the two would post the row without
		/// the last edit.
		/// </summary>
		public static void CloseEditorAndUpdateRow(this GridView gridView)
		{
			gridView.CloseEditor();
			gridView.UpdateCurrentRow();
		}


		/// <summary>
		/// Detail view must be true to allow expand and collapse the rows 
		/// </summary>
		public static GridControl EnableMasterDetail(this GridControl gc, bool enable = true, bool allowExpandEmptyDetails = false,
			bool onlyPredefinedDetails = false)
		{
			GridView gv = gc.FocusedView as GridView;

			if (gv != null)
			{
				// detail
				gv.OptionsDetail.EnableMasterViewMode = enable;
				gv.OptionsDetail.AllowExpandEmptyDetails = allowExpandEmptyDetails;
				// This option is set on the control itself, not on the focused view like the two
				// options above.
				gc.ShowOnlyPredefinedDetails = onlyPredefinedDetails;
			}

			return gc;
		}


		/// <summary>
		/// Each key is the column's FieldName, or its Name when the column has no field name. An
		/// unbound column named colNote with no field name is stored under "colNote". A repeated
		/// key keeps the last width.
		/// </summary>
		public static Dictionary<string, int> GetColumnWidths(this GridControl gc)
		{
			GridView gv = gc.FocusedView as GridView;
			Dictionary<string, int> dic = new Dictionary<string, int>();

			if (gv != null)
			{
				foreach (GridColumn col in gv.Columns)
				{
					string key = col.Name;
					if (!string.IsNullOrEmpty(col.FieldName))
						key = col.FieldName;
					dic[key] = col.Width;
				}
			}
			return dic;
		}
		public static bool IsColumnAutoWidth(this GridView gv)
		{
			if (gv.OptionsView.ColumnAutoWidth == true)
				return true;
			return false;
		}


		/// <summary>
		/// Forwards to the GridView overload. The control is returned so calls can be chained.
		/// </summary>
		public static GridControl Multiselect(this GridControl gc, bool enable = true, bool cellSelect = true)
		{
			GridView gv = gc.FocusedView as GridView;

			if (gv != null)
				Multiselect(gv,enable,cellSelect);

			return gc;
		}
		public static GridView Multiselect(this GridView gv, bool enable = true, bool cellSelect = true)
		{
			gv.OptionsSelection.MultiSelect = enable;
			// The mode is set even when enable is false; with multi-select off it simply has no
			// effect until multi-select is turned on again.
			if (cellSelect)
				gv.OptionsSelection.MultiSelectMode = GridMultiSelectMode.CellSelect;
			else
				gv.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
			return gv;
		}


		public static GridView NewRow(this GridView gv)
		{
			// Turns on the new-item row and places it below the data rows.
			gv.OptionsBehavior.AllowAddRows = DefaultBoolean.True;
			gv.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
			return gv;
		}
		public static GridView NoEdit(this GridView gv)
		{
			gv.OptionsBehavior.Editable = false;
			return gv;
		}
		public static CardView NoEdit(this CardView cv)
		{
			cv.OptionsBehavior.Editable = false;
			return cv;
		}
		public static GridControl NoEdit(this GridControl gc)
		{
			// The focused view is cast to both types because it can be either one; a failed cast
			// gives null and that branch is skipped.
			GridView gv = gc.FocusedView as GridView;
			CardView ca = gc.FocusedView as CardView;

			if (gv != null)
				NoEdit(gv);

			if (ca != null)
				NoEdit(ca);

			return gc;
		}


		public static void SetColumnWidths(this GridControl gc, Dictionary<string, int> dic)
		{
			GridView gv = gc.FocusedView as GridView;

			// An empty dictionary or a focused view that is not a GridView leaves everything as it
			// is. BeginUpdate and EndUpdate make the grid redraw once after all widths are set.
			if (gv != null && dic.Count > 0)
			{
				gv.BeginUpdate();
				foreach (KeyValuePair<string, int> kvp in dic)
				{
					GridColumn col = gv.Columns[kvp.Key];

					// if not found by col name or col field, try by col name directly
					if (col == null)
					{
						// The fallback compares Name ignoring case, which matches keys that
						// GetColumnWidths stored for columns without a field name. Keys that match
						// no column are skipped.
						foreach(GridColumn gcol in gv.Columns)
						{
							if (String.Compare(gcol.Name, kvp.Key, true) == 0)
							{
								col = gcol;break;
							}
						}
					}
					if (col != null)
					{
						col.Width = kvp.Value;
					}
				}
				gv.EndUpdate();
			}
		}


		public static GridRowInfo[] TraverseRows(this GridView gridView, string selectedFieldName)
		{
			// https://supportcenter.devexpress.com/ticket/details/t590854/how-to-traverse-datarows-in-gridview-export-selected-rows
			List<GridRowInfo> infos = new List<GridRowInfo>();

			// Without grouping, data rows have handles 0 to RowCount-1, so they are read directly.
			// A DataRowView is unwrapped to its DataRow.
			if (gridView.GroupCount == 0)
			{
				for (int i = 0; i < gridView.RowCount; i++)
				{
					object obj = gridView.GetRow(i);
					var row = obj as DataRow;
					var vr = obj as ViewRecord;

					if (obj is DataRowView)
						row = ((DataRowView)obj).Row;

					if (isRowSelected(gridView, i, selectedFieldName, row, vr))
					{
						infos.Add(new GridRowInfo() { Row=row, ViewRecord = vr, RowObject = obj});
					}
				}
			}
			else
			{
				List<GridColumn> groupedColumns = new List<GridColumn>();

				foreach (var column in gridView.GroupedColumns)
					groupedColumns.Add(column);
					
				// go reverse from the last group row handle
				for (int rowHandle = -1; gridView.IsValidRowHandle(rowHandle); rowHandle--)
				{
					bool isGroupRow = gridView.IsGroupRow(rowHandle);
					
					// Only groups whose first child is a data row (handle 0 or above) are expanded
					// here. Outer groups have group-row children with negative handles, and their
					// rows are reached through the innermost groups.
					if (gridView.GetChildRowHandle(rowHandle, 0) > -1)
					{
						// stores all the parent and parent parent group names and handles
						// in ascending order.
						List<GridGroupInfo> grouping = new List<GridGroupInfo>();
						// Walks up from the innermost group towards the root. Each entry pairs a
						// group's display text with its own handle.
						int parentHandle = rowHandle;
						// The walk ends when the parent of a top-level group is no longer a valid
						// handle. With Country then City grouping, the list is built as [City,
						// Country] and then reversed.
						while (gridView.IsValidRowHandle(parentHandle))
						{
							string groupDisplayText = gridView.GetGroupRowDisplayText(parentHandle);
							grouping.Add(new GridGroupInfo() { DisplayText = groupDisplayText, RowHandle = parentHandle });
							parentHandle = gridView.GetParentRowHandle(parentHandle);
						}
						grouping.Reverse(); // now grouping items will be in ascending order
						
						for (int i = 0; i < gridView.GetChildRowCount(rowHandle); i++)
						{
							int handle = gridView.GetChildRowHandle(rowHandle, i);
							object outObj = gridView.GetRow(handle);
							DataRow row = outObj as DataRow;
							ViewRecord vr = outObj as ViewRecord;

							if (outObj is DataRowView)
								row = ((DataRowView)outObj).Row;

							if (isRowSelected(gridView, handle, selectedFieldName, row,vr))
							{
								// Every selected row in this group gets the same grouping list
								// instance, so changing it through one row changes it for all of
								// them.
								infos.Add(new GridRowInfo() { Row= row, GroupRows = grouping, ViewRecord = vr, RowObject = outObj});
							}
						}
					}
				}
			}
			return infos.ToArray();
		}

	}

	/// <summary>
	/// Describes one level of a row's group path. ToString returns the display text, so a list of
	/// these shows the group captions.
	/// </summary>
	public class GridGroupInfo
	{
		public string DisplayText { get; set; }
		
		public int RowHandle { get; set; }
		public override string ToString()
		{
			return DisplayText;
		}
	}

	/// <summary>
	/// Describes one selected row from TraverseRows. Row is set for a DataRow or DataRowView,
	/// ViewRecord for an XPO ViewRecord, and RowObject always holds the bound object. GroupRows is
	/// null when the view is not grouped.
	/// </summary>
	public class GridRowInfo
	{
		public DataRow Row { get; set; }
		public List<GridGroupInfo> GroupRows { get; set; }
		public ViewRecord ViewRecord { get; set; }
		public object RowObject { get; set; }

	}



}

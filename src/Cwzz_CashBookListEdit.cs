/*
 * Lets a user browse and edit cash journal rows for one cashier and accounting period, writing
 * each insert, update and delete to the web service in `StaticVariable.sZENLEREXWebService`. On
 * the first activation the query dialog opens. Its conditions are stored in fields, shown in
 * labels by RefreshObject, and sent by QueryOperation, which fills the grid and the opening and
 * closing balances. OperationStatus gates editing: 1 allows edit, insert and delete, while Load
 * and each accepted query set it to 2. Leaving an edited row calls SaveRow, which inserts or
 * updates that row. Each server call builds a request from an operation code plus a Name/Value
 * table named "QueryCondition", and on failure shows the first message in the reply's "Exception"
 * table.
 */
namespace ZENLEREX.Client.Cwzz
{
    using ZENLEREX.Win.Common;
    using ZENLEREX.Win.Frm;
    using ZENLEREX.Win.UserControl;
    using ZENLEREX.Win.UserControl.InputText;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Resources;
    using System.Windows.Forms;

    /// <summary>
    /// Derives from FrmBaseInput, which supplies CommonlyInputInitialize and the print, print setup
    /// and preview operations this form forwards to.
    /// </summary>
    public class Cwzz_CashBookListEdit : FrmBaseInput
    {
        /// <summary>
        /// Style code passed to CommonlyInputInitialize and to every print call, so all of them
        /// resolve the same layout.
        /// </summary>
        private string _InputControlsStylesCode = string.Empty;
        /// <summary>
        /// Name of the grid column that holds a row's server ID. A null in that cell marks a row
        /// not yet stored, and insert, delete and save all branch on it.
        /// </summary>
        private string _OperationColumnID = string.Empty;
        private string _ServerDelOperationObjectCode = string.Empty;
        private string _ServerGetBookOperationObjectCode = string.Empty;
        private string _ServerInsertOperationObjectCode = string.Empty;
        private string _ServerQueryBalanceOperationObjectCode = string.Empty;
        private string _ServerQueryOperationObjectCode = string.Empty;
        private string _ServerUpdateOperationObjectCode = string.Empty;
        private string _ServerValiOperationObjectCode = string.Empty;
        /// <summary>
        /// Editing state read by the toolbar handlers and the insert guard: 1 means editing is
        /// allowed, and 2 is the browse state set on load and after each query.
        /// </summary>
        private int _OperationStatus;
        private IContainer components = null;
        private ZENLEREX.Win.UserControl.GridInput gridInputAddRow;
        public ImageList imageListBase;
        /// <summary>
        /// Cleared on the first activation so the query dialog opens only once, not each time the
        /// form regains focus.
        /// </summary>
        private bool IsFirstLoad = true;
        private Panel panel1;
        /// <summary>
        /// Query conditions copied from the query dialog by QueryButtonOperation and resent on
        /// every QueryOperation, including balance refreshes and reloads after a failed update.
        /// </summary>
        private string sBillDateBegin;
        private string sBillDateEnd;
        private string sCashierCode;
        private string sCashierName;
        private string sDeptCode;
        private string sKjYearPeriod;
        /// <summary>
        /// Opening and closing balances taken from the first row of the reply's BalanceStart table;
        /// RefreshBalance displays them.
        /// </summary>
        private decimal dBalanceStart;
        private decimal dBalanceEnd;
        /// <summary>
        /// Year and period parsed from sKjYearPeriod. They are sent with every query and every date
        /// check.
        /// </summary>
        private int iKjYear;
        private int iPeriod;
        public ToolBar toolBarBase;
        private ToolBarButton PrintSetButton;
        private ToolBarButton PrintButton;
        private ToolBarButton PrintViewButton;
        private ToolBarButton toolBarButton;
        private ToolBarButton EditButton;
        private ToolBarButton InsertButton;
        private ToolBarButton DelButton;
        private ToolBarButton toolBarButton3;
        private ToolBarButton QueryButton;
        private ToolBarButton BalanceButton;
        private ToolBarButton toolBarButton1;
        private ToolBarButton SysHelpButton;
        private ToolBarButton ExitButton;

        public Cwzz_CashBookListEdit()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Activated fires whenever the form regains focus, so IsFirstLoad limits this to once.
        /// Refresh runs first so the form is painted before the modal query dialog blocks it.
        /// </summary>
        private void Cwzz_CashBookListEdit_Activated(object sender, EventArgs e)
        {
            if (this.IsFirstLoad)
            {
                this.Refresh();
                this.IsFirstLoad = false;
                this.QueryButtonOperation();
            }
        }

        /// <summary>
        /// Cancels the grid's own insert outside editing state 1, so rows cannot be added through
        /// the grid, not only through the toolbar button.
        /// </summary>
        private void Cwzz_CashBookListEdit_InputGridBeforeInsertRow(object sender, GridInput.RowChangeEventArgs e)
        {
            if (this.OperationStatus != 1)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Assigns the server operation codes and the column ID before anything uses them. Every
        /// later server call reads these properties.
        /// </summary>
        private void Cwzz_CashBookListEdit_Load(object sender, EventArgs e)
        {
            this.OperationColumnID = "CashBookID";
            this.ServerQueryOperationObjectCode = "Cwzz_CashBookListEdit_QueryAll";
            this.ServerUpdateOperationObjectCode = "Cwzz_CashBookListEdit_Update";
            this.ServerDelOperationObjectCode = "Cwzz_CashBookListEdit_Delete";
            this.ServerInsertOperationObjectCode = "Cwzz_CashBookListEdit_Insert";
            this.ServerValiOperationObjectCode = "Cwzz_CashBookListEdit_ValiDate";
            this.ServerQueryBalanceOperationObjectCode = "Cwzz_CashBookListEdit_QueryBalance";
            this.ServerGetBookOperationObjectCode = "Cwzz_CashBookListEdit_BankGetBook";
            this.InputControlsStylesCode = "Cwzz_CashBookListEdit";
            // Has to follow the InputControlsStylesCode assignment, because that value is passed
            // in here.
            base.CommonlyInputInitialize(this.InputControlsStylesCode, 0);
            // Because the status is set to 2 just before the test, the grid always starts
            // read-only. Only the Edit button turns editing on.
            this.OperationStatus = 2;
            if (this.OperationStatus == 1)
            {
                this.gridInputAddRow.AllowEditing = true;
            }
            else
            {
                this.gridInputAddRow.AllowEditing = false;
            }
        }

        /// <summary>
        /// Asks the server, through the ValiDate operation, whether BillDate is acceptable for the
        /// given year, period and cashier. Returns true on success; otherwise it shows the server's
        /// message and returns false. SaveRow calls it before any other check.
        /// </summary>
        private bool ValiDate(int KjYear, int Period, string BillDate, string CashierCode)
        {
            DataSet dstin = new AccessDataSet().CreatInDataSet(this.ServerValiOperationObjectCode);
            // The Name and Value columns get the default string type, so the integer year and
            // period are stored as their decimal text.
            DataTable dstQueryCondition = new DataTable("QueryCondition");
            dstQueryCondition.Columns.Add("Name");
            dstQueryCondition.Columns.Add("Value");
            DataRow row = dstQueryCondition.NewRow();
            row["Name"] = "KjYear";
            row["Value"] = KjYear;
            dstQueryCondition.Rows.Add(row);
            row = dstQueryCondition.NewRow();
            row["Name"] = "Period";
            row["Value"] = Period;
            dstQueryCondition.Rows.Add(row);
            row = dstQueryCondition.NewRow();
            row["Name"] = "BillDate";
            row["Value"] = BillDate;
            dstQueryCondition.Rows.Add(row);
            row = dstQueryCondition.NewRow();
            row["Name"] = "CashierCode";
            row["Value"] = CashierCode;
            dstQueryCondition.Rows.Add(row);
            dstin.Tables.Add(dstQueryCondition);
            DataSet dstout = new DataSet();
            if (StaticVariable.sZENLEREXWebService.Execute(dstin, ref dstout))
            {
                return true;
            }
            // Relies on a failed Execute filling dstout with an "Exception" table that has at
            // least one row.
            MessageWindow.Show(dstout.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            return false;
        }

        /// <summary>
        /// Deletes the grid's current row. A row never stored is removed locally. A stored row is
        /// removed on the server first, after the user confirms, and the grid row goes only if the
        /// server accepts.
        /// </summary>
        private void DeleteRowOperation()
        {
            if (this.OperationStatus != 1)
            {
                MessageWindow.Show("非编辑状态,不能执行删行！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else
            {
                // Does nothing when the grid holds only fixed rows or when the cursor is on the
                // last fixed row. For example, with Fixed = 1 and Count = 1 there is no data row,
                // and Row 0 is the header.
                if ((this.gridInputAddRow.Rows.Count != this.gridInputAddRow.Rows.Fixed) && (this.gridInputAddRow.Row != (this.gridInputAddRow.Rows.Fixed - 1)))
                {
                    // A row without an ID was never inserted on the server, so it is dropped at
                    // once with no prompt and no request.
                    if (this.gridInputAddRow[this.gridInputAddRow.Row, this.OperationColumnID] == null)
                    {
                        this.gridInputAddRow.DelRow(this.gridInputAddRow.Row);
                    }
                    else
                    {
                        // Any answer other than No goes ahead with the delete.
                        if (MessageWindow.Show("请确认是否删除当前记录！", StaticVariable.MessageBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.No)
                        {
                            if (this.gridInputAddRow[this.gridInputAddRow.Row, this.OperationColumnID] == null)
                            {
                                this.gridInputAddRow.DelRow(this.gridInputAddRow.Row);
                            }
                            else
                            {
                                // The delete request carries only the row's ID, under the name
                                // held in OperationColumnID.
                                DataSet dstin = new AccessDataSet().CreatInDataSet(this.ServerDelOperationObjectCode);
                                DataTable dstQueryCondition = new DataTable("QueryCondition");
                                dstQueryCondition.Columns.Add("Name");
                                dstQueryCondition.Columns.Add("Value");
                                DataRow row = dstQueryCondition.NewRow();
                                row["Name"] = this.OperationColumnID;
                                row["Value"] = this.gridInputAddRow[this.gridInputAddRow.Row, this.OperationColumnID];
                                dstQueryCondition.Rows.Add(row);
                                dstin.Tables.Add(dstQueryCondition);
                                DataSet dstout = new DataSet();
                                if (StaticVariable.sZENLEREXWebService.Execute(dstin, ref dstout))
                                {
                                    // The row leaves the grid only after the server confirms. On
                                    // failure it stays visible and the server's message is shown.
                                    this.gridInputAddRow.DelRow(this.gridInputAddRow.Row);
                                }
                                else
                                {
                                    MessageWindow.Show(dstout.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enters editing state 1 and unlocks the grid. Only a new query returns the form to browse
        /// state 2.
        /// </summary>
        private void EditButtonOperation()
        {
            this.OperationStatus = 1;
            this.gridInputAddRow.AllowEditing = true;
            this.Refresh();
        }

        /// <summary>
        /// Before a stored row is edited, sends its ID to the "Cwzz_CashBookListEdit_EditQuery"
        /// operation. If the server refuses, the edit is cancelled without a message. Rows without
        /// an ID skip the check.
        /// </summary>
        private void gridInputAddRow_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
        {
            if ((this.gridInputAddRow[e.Row, this.OperationColumnID] != null) && (this.gridInputAddRow[e.Row, this.OperationColumnID] != (object)""))
            {
                DataSet dstin = new AccessDataSet().CreatInDataSet("Cwzz_CashBookListEdit_EditQuery");
                DataTable dstQueryCondition = new DataTable("QueryCondition");
                dstQueryCondition.Columns.Add("Name");
                dstQueryCondition.Columns.Add("Value");
                DataRow row = dstQueryCondition.NewRow();
                row["Name"] = this.OperationColumnID;
                row["Value"] = this.gridInputAddRow[this.gridInputAddRow.Row, this.OperationColumnID];
                dstQueryCondition.Rows.Add(row);
                dstin.Tables.Add(dstQueryCondition);
                DataSet dstout = new DataSet();
                if (!StaticVariable.sZENLEREXWebService.Execute(dstin, ref dstout))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Keeps debit and credit exclusive on a row: a non-empty value in one clears the other.
        /// For example, a row holding FMoneyCR 50 where the user types 30 into FMoneyDR ends with
        /// FMoneyDR 30 and FMoneyCR null.
        /// </summary>
        private void gridInputAddRow_CellEditChange(object sender, GridInput.RowChangeEventArgs e)
        {
            if (((e.ColumnName == "FMoneyDR") && (this.gridInputAddRow[e.Row, "FMoneyDR"] != null)) && (this.gridInputAddRow[e.Row, "FMoneyDR"].ToString() != ""))
            {
                this.gridInputAddRow[e.Row, "FMoneyCR"] = null;
            }
            if (((e.ColumnName == "FMoneyCR") && (this.gridInputAddRow[e.Row, "FMoneyCR"] != null)) && (this.gridInputAddRow[e.Row, "FMoneyCR"].ToString() != ""))
            {
                this.gridInputAddRow[e.Row, "FMoneyDR"] = null;
            }
        }

        /// <summary>
        /// Raised when the cursor leaves an edited row. If SaveRow fails, the move is cancelled and
        /// the cursor stays on that row so the user can correct it. If it succeeds, the cursor goes
        /// to the next row, e.Row + 1.
        /// </summary>
        private void gridInputAddRow_RowEditChange(object sender, GridInput.RowChangeEventArgs e)
        {
            if (!this.SaveRow(e.Row))
            {
                e.Cancel = true;
                this.gridInputAddRow.Row = e.Row;
            }
            else
            {
                this.gridInputAddRow.Row = e.Row + 1;
            }
        }

        /// <summary>
        /// Designer layout. Each toolbar button's Tag is the string toolBarBase_ButtonClick
        /// switches on. The three separators get no Tag, so clicks on them are ignored. The grid's
        /// edit, row-change, cell-change and insert events are wired to this form's handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Cwzz_CashBookListEdit));
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolBarBase = new System.Windows.Forms.ToolBar();
            this.PrintSetButton = new System.Windows.Forms.ToolBarButton();
            this.PrintButton = new System.Windows.Forms.ToolBarButton();
            this.PrintViewButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton = new System.Windows.Forms.ToolBarButton();
            this.EditButton = new System.Windows.Forms.ToolBarButton();
            this.InsertButton = new System.Windows.Forms.ToolBarButton();
            this.DelButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton3 = new System.Windows.Forms.ToolBarButton();
            this.QueryButton = new System.Windows.Forms.ToolBarButton();
            this.BalanceButton = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.SysHelpButton = new System.Windows.Forms.ToolBarButton();
            this.ExitButton = new System.Windows.Forms.ToolBarButton();
            this.imageListBase = new System.Windows.Forms.ImageList(this.components);
            this.gridInputAddRow = new ZENLEREX.Win.UserControl.GridInput();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridInputAddRow)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel1.BackgroundImage")));
            this.panel1.Controls.Add(this.toolBarBase);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(656, 42);
            this.panel1.TabIndex = 13;
            // 
            // toolBarBase
            // 
            this.toolBarBase.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.toolBarBase.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBarBase.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.PrintSetButton,
            this.PrintButton,
            this.PrintViewButton,
            this.toolBarButton,
            this.EditButton,
            this.InsertButton,
            this.DelButton,
            this.toolBarButton3,
            this.QueryButton,
            this.BalanceButton,
            this.toolBarButton1,
            this.SysHelpButton,
            this.ExitButton});
            this.toolBarBase.ButtonSize = new System.Drawing.Size(37, 39);
            this.toolBarBase.Divider = false;
            this.toolBarBase.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBarBase.DropDownArrows = true;
            this.toolBarBase.ImageList = this.imageListBase;
            this.toolBarBase.Location = new System.Drawing.Point(0, 0);
            this.toolBarBase.Name = "toolBarBase";
            this.toolBarBase.ShowToolTips = true;
            this.toolBarBase.Size = new System.Drawing.Size(657, 43);
            this.toolBarBase.TabIndex = 13;
            this.toolBarBase.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarBase_ButtonClick);
            // 
            // PrintSetButton
            // 
            this.PrintSetButton.ImageIndex = 1;
            this.PrintSetButton.Tag = "PrintSetButton";
            this.PrintSetButton.Text = "设置";
            this.PrintSetButton.ToolTipText = "打印设置";
            // 
            // PrintButton
            // 
            this.PrintButton.ImageIndex = 0;
            this.PrintButton.Tag = "PrintButton";
            this.PrintButton.Text = "打印";
            this.PrintButton.ToolTipText = "打印当前表格内容(Ctrl+P)";
            // 
            // PrintViewButton
            // 
            this.PrintViewButton.ImageIndex = 2;
            this.PrintViewButton.Tag = "PrintViewButton";
            this.PrintViewButton.Text = "预览";
            this.PrintViewButton.ToolTipText = "打印预览";
            // 
            // toolBarButton
            // 
            this.toolBarButton.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // EditButton
            // 
            this.EditButton.ImageIndex = 4;
            this.EditButton.Tag = "EditButton";
            this.EditButton.Text = "编辑";
            this.EditButton.ToolTipText = "修改或新增记录";
            // 
            // InsertButton
            // 
            this.InsertButton.ImageIndex = 15;
            this.InsertButton.Tag = "InsertButton";
            this.InsertButton.Text = "插行";
            this.InsertButton.ToolTipText = "插行";
            // 
            // DelButton
            // 
            this.DelButton.ImageIndex = 14;
            this.DelButton.Tag = "DelButton";
            this.DelButton.Text = "删行";
            // 
            // toolBarButton3
            // 
            this.toolBarButton3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // QueryButton
            // 
            this.QueryButton.ImageIndex = 11;
            this.QueryButton.Tag = "QueryButton";
            this.QueryButton.Text = "查询";
            this.QueryButton.ToolTipText = "录入查询条件";
            // 
            // BalanceButton
            // 
            this.BalanceButton.ImageIndex = 12;
            this.BalanceButton.Tag = "BalanceButton";
            this.BalanceButton.Text = "余额";
            this.BalanceButton.ToolTipText = "刷新期末余额";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // SysHelpButton
            // 
            this.SysHelpButton.ImageIndex = 9;
            this.SysHelpButton.Tag = "SysHelpButton";
            this.SysHelpButton.Text = "帮助";
            this.SysHelpButton.ToolTipText = "系统帮助信息(F1)";
            // 
            // ExitButton
            // 
            this.ExitButton.ImageIndex = 10;
            this.ExitButton.Tag = "ExitButton";
            this.ExitButton.Text = "退出";
            // 
            // imageListBase
            // 
            this.imageListBase.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListBase.ImageSize = new System.Drawing.Size(20, 20);
            this.imageListBase.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListBase.ImageStream")));
            this.imageListBase.TransparentColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(221)))), ((int)(((byte)(231)))));
            // 
            // gridInputAddRow
            // 
            this.gridInputAddRow.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.Spill;
            this.gridInputAddRow.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.gridInputAddRow.BackColor = System.Drawing.SystemColors.Window;
            this.gridInputAddRow.CellButtonImage = ((System.Drawing.Image)(resources.GetObject("gridInputAddRow.CellButtonImage")));
            this.gridInputAddRow.Colmns = null;
            this.gridInputAddRow.ColumnInfo = "5,1,0,0,0,75,Columns:";
            this.gridInputAddRow.CopyOperation = false;
            this.gridInputAddRow.DataRows = 8;
            this.gridInputAddRow.DataTableName = "";
            this.gridInputAddRow.FixedRowHeigth = 21;
            this.gridInputAddRow.ForeColor = System.Drawing.SystemColors.WindowText;
            this.gridInputAddRow.GridDataSource = null;
            this.gridInputAddRow.GridStylesCode = "";
            this.gridInputAddRow.KeyActionEnter = C1.Win.C1FlexGrid.KeyActionEnum.None;
            this.gridInputAddRow.Location = new System.Drawing.Point(0, 88);
            this.gridInputAddRow.Name = "gridInputAddRow";
            this.gridInputAddRow.OperationState = 0;
            this.gridInputAddRow.Print = false;
            this.gridInputAddRow.ReferenceDataOperation = false;
            this.gridInputAddRow.Resume = true;
            this.gridInputAddRow.ReturnData = true;
            this.gridInputAddRow.RowHeigth = 21;
            this.gridInputAddRow.Rows.Count = 9;
            this.gridInputAddRow.SelectColumnName = "";
            this.gridInputAddRow.ShowDelete = false;
            this.gridInputAddRow.ShowErrMessage = false;
            this.gridInputAddRow.ShowFixedRowInput = false;
            this.gridInputAddRow.ShowInsert = false;
            this.gridInputAddRow.ShowSelectColumn = false;
            this.gridInputAddRow.ShowSumGrid = false;
            this.gridInputAddRow.Size = new System.Drawing.Size(656, 352);
            this.gridInputAddRow.Styles = new C1.Win.C1FlexGrid.CellStyleCollection("Fixed{BackColor:Control;ForeColor:ControlText;Border:Flat,1,ControlDark,Both;}\tHighlight{BackColor:Highlight;ForeColor:HighlightText;}\tSearch{BackColor:Highlight;ForeColor:HighlightText;}\tFrozen{BackColor:Beige;}\tEmptyArea{BackColor:AppWorkspace;Border:Flat,1,ControlDarkDark,Both;}\tGrandTotal{BackColor:Black;ForeColor:White;}\tSubtotal0{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal1{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal2{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal3{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal4{BackColor:ControlDarkDark;ForeColor:White;}\tSubtotal5{BackColor:ControlDarkDark;ForeColor:White;}\t");
            this.gridInputAddRow.StylesData = null;
            this.gridInputAddRow.StylesDataColmns = null;
            this.gridInputAddRow.StylesDatas = null;
            this.gridInputAddRow.SumGridBackColor = System.Drawing.Color.Empty;
            this.gridInputAddRow.SumLabel = "";
            this.gridInputAddRow.TabIndex = 16;
            this.gridInputAddRow.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.gridInputAddRow_BeforeEdit);
            this.gridInputAddRow.RowEditChange += new ZENLEREX.Win.UserControl.GridInput.RowChangeEventHandler(this.gridInputAddRow_RowEditChange);
            this.gridInputAddRow.CellEditChange += new ZENLEREX.Win.UserControl.GridInput.RowChangeEventHandler(this.gridInputAddRow_CellEditChange);
            this.gridInputAddRow.BeforeInsertRow += new ZENLEREX.Win.UserControl.GridInput.RowChangeEventHandler(this.Cwzz_CashBookListEdit_InputGridBeforeInsertRow);
            // 
            // Cwzz_CashBookListEdit
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(236)))), ((int)(((byte)(243)))));
            this.ClientSize = new System.Drawing.Size(656, 429);
            this.Controls.Add(this.gridInputAddRow);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Cwzz_CashBookListEdit";
            this.StateExplain = false;
            this.Text = "录入现金日记帐";
            this.Activated += new System.EventHandler(this.Cwzz_CashBookListEdit_Activated);
            this.Load += new System.EventHandler(this.Cwzz_CashBookListEdit_Load);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridInputAddRow)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Only in editing state 1, and only when the current row already has an ID. Inserting from
        /// an unsaved row does nothing, so a second blank row cannot be opened beside one still
        /// unsaved.
        /// </summary>
        private void InsertRowOperation()
        {
            if (this.OperationStatus != 1)
            {
                MessageWindow.Show("非编辑状态,不能执行插行！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            else if (this.gridInputAddRow[this.gridInputAddRow.Row, this.OperationColumnID] != null)
            {
                this.gridInputAddRow.InsertRow(this.gridInputAddRow.Row);
            }
        }

        /// <summary>
        /// Prints the grid, found by its control name, using the form's style code.
        /// </summary>
        private void PrintButtonOperation()
        {
            base.PrintOperation(this.InputControlsStylesCode, CommonFunction.FindControl(this, "gridInputAddRow"));
        }

        /// <summary>
        /// Opens print setup for the form's style code. No grid is passed.
        /// </summary>
        private void PrintSetButtonOperation()
        {
            base.PrintSetupOperation(this.InputControlsStylesCode);
        }

        /// <summary>
        /// Shows a print preview of the same grid and style code that PrintButtonOperation prints.
        /// </summary>
        private void PrintViewButtonOperation()
        {
            base.PrintViewOperation(this.InputControlsStylesCode, CommonFunction.FindControl(this, "gridInputAddRow"));
        }

        /// <summary>
        /// Opens the modal query dialog. If it returns conditions, the form goes back to browse
        /// state, stores the conditions, shows them, and reloads the grid and balances.
        /// </summary>
        private void QueryButtonOperation()
        {
            Cwzz_CashBookListEditQc QcForm = new Cwzz_CashBookListEditQc();
            QcForm.ShowDialog();
            QcForm.Dispose();
            // QueryCondition is read after Dispose. A null value means no conditions came back,
            // and the current grid and state stay as they are.
            if (QcForm.QueryCondition != null)
            {
                // Any accepted query leaves editing mode, even if the user was editing, so Edit
                // must be pressed again.
                this.OperationStatus = 2;
                DataTable dstQueryCondition = QcForm.QueryCondition.Tables["QueryCondition"];
                for (int i = 0; i < dstQueryCondition.Rows.Count; i++)
                {
                    // Column 1 holds the value and column 0 the name, both trimmed. Names not
                    // listed below are ignored, and a missing name leaves that field at its
                    // previous value.
                    string QueryConditionValue = dstQueryCondition.Rows[i][1].ToString().Trim();
                    string QueryConditionName = dstQueryCondition.Rows[i][0].ToString().Trim();
                    switch (QueryConditionName)
                    {
                        case "CashierCode":
                            this.sCashierCode = QueryConditionValue;
                            break;
                        case "CashierName":
                            this.sCashierName = QueryConditionValue;
                            break;
                        case "KjYearPeriod":
                            this.sKjYearPeriod = QueryConditionValue;
                            break;
                        case "BillDateBegin":
                            this.sBillDateBegin = QueryConditionValue;
                            break;
                        case "BillDateEnd":
                            this.sBillDateEnd = QueryConditionValue;
                            break;
                        case "DeptCode":
                            this.sDeptCode = QueryConditionValue;
                            break;
                    }
                }
                // KjYearPeriod is a four-digit year, one separator character, then a two-digit
                // period; characters 0-3 and 5-6 are parsed. The query dialog refuses other forms.
                this.iKjYear = int.Parse(this.sKjYearPeriod.Substring(0, 4));
                this.iPeriod = int.Parse(this.sKjYearPeriod.Substring(5, 2));
                // Labels are updated before the server call, so they show the new conditions even
                // when the query then fails.
                this.RefreshObject();
                this.QueryOperation();
                if (this.OperationStatus == 1)
                {
                    this.gridInputAddRow.AllowEditing = true;
                }
                else
                {
                    this.gridInputAddRow.AllowEditing = false;
                }
            }
        }

        /// <summary>
        /// Public, and also run by the Balance button and after a failed update in SaveRow. Sends
        /// six conditions and binds the returned rows to the grid, then loads the opening and
        /// closing balances.
        /// </summary>
        public void QueryOperation()
        {
            DataSet dstin = new AccessDataSet().CreatInDataSet(this.ServerQueryOperationObjectCode);
            DataTable QueryCondition = new DataTable("QueryCondition");
            QueryCondition.Columns.Add("Name");
            QueryCondition.Columns.Add("Value");
            DataRow row = QueryCondition.NewRow();
            row["Name"] = "CashierCode";
            row["Value"] = this.sCashierCode;
            QueryCondition.Rows.Add(row);
            row = QueryCondition.NewRow();
            row["Name"] = "KjYear";
            row["Value"] = this.iKjYear;
            QueryCondition.Rows.Add(row);
            row = QueryCondition.NewRow();
            row["Name"] = "Period";
            row["Value"] = this.iPeriod;
            QueryCondition.Rows.Add(row);
            row = QueryCondition.NewRow();
            row["Name"] = "BillDateBegin";
            row["Value"] = this.sBillDateBegin;
            QueryCondition.Rows.Add(row);
            row = QueryCondition.NewRow();
            row["Name"] = "BillDateEnd";
            row["Value"] = this.sBillDateEnd;
            QueryCondition.Rows.Add(row);
            row = QueryCondition.NewRow();
            row["Name"] = "DeptCode";
            row["Value"] = this.sDeptCode;
            QueryCondition.Rows.Add(row);
            dstin.Tables.Add(QueryCondition);
            DataSet dstout = new DataSet();
            if (StaticVariable.sZENLEREXWebService.Execute(dstin, ref dstout))
            {
                // The grid is bound before the balance check, so rows still show when the reply
                // has no BalanceStart table.
                gridInputAddRow.GridDataSource = dstout.Tables["BaseSetDataTable"];
                // Without a BalanceStart table the method stops after the message. dBalanceStart
                // and dBalanceEnd keep their earlier values and are not redisplayed.
                if (!dstout.Tables.Contains("BalanceStart"))
                {
                    MessageWindow.Show("该用户期初没有设置！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                DataTable dt = dstout.Tables["BalanceStart"];
                // Only the first row of BalanceStart is read. Both columns are parsed from their
                // text, so an empty or non-numeric value throws here.
                this.dBalanceStart = decimal.Parse(dt.Rows[0]["BalanceStart"].ToString());
                this.dBalanceEnd = decimal.Parse(dt.Rows[0]["BalanceEnd"].ToString());
                this.RefreshBalance();
            }
            else
            {
                MessageWindow.Show(dstout.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Writes both balances into controls named "BalanceStart" and "BalanceEnd" with two
        /// decimals and group separators. For example, 12345.6 shows as "12,345.60", 0 as "0.00",
        /// and -5 as "-5.00".
        /// </summary>
        private void RefreshBalance()
        {
            Control NewControl = CommonFunction.FindControl(this, "BalanceStart");
            NewControl.Text = this.dBalanceStart.ToString("##,##0.00");
            NewControl = CommonFunction.FindControl(this, "BalanceEnd");
            NewControl.Text = this.dBalanceEnd.ToString("##,##0.00");
        }

        /// <summary>
        /// Finds each control by name and casts it to the type it is expected to have, so a missing
        /// control or a different type throws here. MakerCode shows the logged-in user's code, not
        /// a query condition.
        /// </summary>
        private void RefreshObject()
        {
            ((MyInputText) CommonFunction.FindControl(this, "CashierCode")).TextBoxText = this.sCashierCode;
            ((HLabel) CommonFunction.FindControl(this, "CashierName")).Text = this.sCashierName;
            ((HLabel) CommonFunction.FindControl(this, "KjYear")).Text = this.iKjYear.ToString();
            ((HLabel) CommonFunction.FindControl(this, "Period")).Text = this.iPeriod.ToString();
            ((HLabel) CommonFunction.FindControl(this, "MakerCode")).Text = StaticVariable.OperationUserCode;
            ((HLabel) CommonFunction.FindControl(this, "lblCashierCodeName")).Text = this.sCashierCode + " " + this.sCashierName;
            ((HLabel) CommonFunction.FindControl(this, "KjYearPeriod")).Text = this.sKjYearPeriod;
        }

        /// <summary>
        /// Saves one grid row. First the server checks the date, then the row must carry a debit or
        /// a credit. A row without an ID is inserted and receives its new ID; any other row is
        /// updated. Returns false with a message at the first failure.
        /// </summary>
        private bool SaveRow(int CurrentRow)
        {
            // An empty BillDate cell gives an empty date, which the server's check refuses.
            string BillDate = Convert.ToString(this.gridInputAddRow[CurrentRow, "BillDate"]);
            // The date check runs first, so nothing is sent for insert or update while the date is
            // refused.
            if (!this.ValiDate(this.iKjYear, this.iPeriod, BillDate, this.sCashierCode))
            {
                return false;
            }
            // Rejects a row whose debit and credit are each either null or the text "0". For
            // example, FMoneyDR null with FMoneyCR "0" is rejected, while FMoneyDR "0" with
            // FMoneyCR "25" passes. The message shows CurrentRow, which is the grid row index and
            // counts fixed rows.
            if (this.gridInputAddRow[CurrentRow, "FMoneyDR"] == null)
            {
                if (this.gridInputAddRow[CurrentRow, "FMoneyCR"] == null)
                {
                    MessageWindow.Show("第(" + CurrentRow + ")行借贷方不能同时没有数据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                if (this.gridInputAddRow[CurrentRow, "FMoneyCR"].ToString().Trim() == "0")
                {
                    MessageWindow.Show("第(" + CurrentRow + ")行借贷方不能同时没有数据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            else if (this.gridInputAddRow[CurrentRow, "FMoneyDR"].ToString().Trim() == "0")
            {
                if (this.gridInputAddRow[CurrentRow, "FMoneyCR"] == null)
                {
                    MessageWindow.Show("第(" + CurrentRow + ")行借贷方不能同时没有数据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
                if (this.gridInputAddRow[CurrentRow, "FMoneyCR"].ToString().Trim() == "0")
                {
                    MessageWindow.Show("第(" + CurrentRow + ")行借贷方不能同时没有数据！", StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            // No ID means the row was never stored, so the insert operation is used. The whole row
            // is sent as the table returned by GetGridRowData.
            if (this.gridInputAddRow[CurrentRow, this.OperationColumnID] == null)
            {
                DataSet dstin = new AccessDataSet().CreatInDataSet(this.ServerInsertOperationObjectCode);
                dstin.Tables.Add(this.gridInputAddRow.GetGridRowData(CurrentRow));
                DataSet dstout = new DataSet();
                if (StaticVariable.sZENLEREXWebService.Execute(dstin, ref dstout))
                {
                    // Writes the server-issued ID into the row, taken from the first row of the
                    // reply's CurrentID table. The next save of this row then goes down the update
                    // path.
                    this.gridInputAddRow[CurrentRow, this.OperationColumnID] = dstout.Tables["CurrentID"].Rows[0]["Value"].ToString();
                    return true;
                }
                MessageWindow.Show(dstout.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // A row that has an ID is sent to the update operation in the same row-table form.
            DataSet dstin2 = new AccessDataSet().CreatInDataSet(this.ServerUpdateOperationObjectCode);
            dstin2.Tables.Add(this.gridInputAddRow.GetGridRowData(CurrentRow));
            DataSet dstout2 = new DataSet();
            if (!StaticVariable.sZENLEREXWebService.Execute(dstin2, ref dstout2))
            {
                // When an update fails, the grid is reloaded from the server before the message.
                // The user's unsaved changes are replaced by the stored data, and the cursor stays
                // put because RowEditChange cancels the move.
                this.QueryOperation();
                MessageWindow.Show(dstout2.Tables["Exception"].Rows[0]["Message"].ToString().Trim(), StaticVariable.MessageBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dispatches toolbar clicks by the button's Tag string. Buttons with no Tag (the
        /// separators) and tags not listed here do nothing.
        /// </summary>
        private void toolBarBase_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            if (e.Button.Tag == null)
            {
                return;
            }
            switch (e.Button.Tag.ToString())
            {
                case "PrintSetButton":
                    this.PrintSetButtonOperation();
                    return;
                case "PrintButton":
                    this.PrintButtonOperation();
                    return;
                case "PrintViewButton":
                    this.PrintViewButtonOperation();
                    return;
                case "QueryButton":
                    this.QueryButtonOperation();
                    return;
                case "EditButton":
                    this.EditButtonOperation();
                    return;
                case "InsertButton":
                    this.InsertRowOperation();
                    return;
                case "DelButton":
                    this.DeleteRowOperation();
                    return;
                // The Balance button reruns the whole query with the stored conditions, so the
                // grid rows reload along with the balances.
                case "BalanceButton":
                    this.QueryOperation();
                    return;
                case "SysHelpButton":
                    // Sends F1 as a keystroke, so help is reached through the form's normal F1
                    // handling.
                    SendKeys.Send("{F1}");
                    return;
                case "ExitButton":
                    this.gridInputAddRow.Row = 0;
                    base.Close();
                    return;
            }
        }

        /// <summary>
        /// Only two values are used in this form: 1 allows editing, inserting and deleting rows,
        /// and 2 is the read-only browse state.
        /// </summary>
        [Description("该单据可编辑状态"), Category("编辑")]
        public int OperationStatus
        {
            get
            {
                return this._OperationStatus;
            }
            set
            {
                this._OperationStatus = value;
            }
        }

        [Description("控件组外观编码"), Category("新增")]
        public string InputControlsStylesCode
        {
            get
            {
                return this._InputControlsStylesCode;
            }
            set
            {
                this._InputControlsStylesCode = value;
            }
        }

        [Description("操作表唯一ID标识,要求网格列ID与表中ID名称相同"), Category("新增")]
        public string OperationColumnID
        {
            get
            {
                return this._OperationColumnID;
            }
            set
            {
                this._OperationColumnID = value;
            }
        }

        [Description("Server端进行删除操作的对象代码"), Category("删行")]
        public string ServerDelOperationObjectCode
        {
            get
            {
                return this._ServerDelOperationObjectCode;
            }
            set
            {
                this._ServerDelOperationObjectCode = value;
            }
        }

        [Category("引入银行帐"), Description("Server端进行引入银行帐的对象代码")]
        public string ServerGetBookOperationObjectCode
        {
            get
            {
                return this._ServerGetBookOperationObjectCode;
            }
            set
            {
                this._ServerGetBookOperationObjectCode = value;
            }
        }

        [Category("新增"), Description("Server端进行插入操作的对象代码")]
        public string ServerInsertOperationObjectCode
        {
            get
            {
                return this._ServerInsertOperationObjectCode;
            }
            set
            {
                this._ServerInsertOperationObjectCode = value;
            }
        }

        [Category("查询最新余额"), Description("Server端进行余额查询的对象代码")]
        public string ServerQueryBalanceOperationObjectCode
        {
            get
            {
                return this._ServerQueryBalanceOperationObjectCode;
            }
            set
            {
                this._ServerQueryBalanceOperationObjectCode = value;
            }
        }

        [Category("查询"), Description("Server端进行查询操作的对象代码")]
        public string ServerQueryOperationObjectCode
        {
            get
            {
                return this._ServerQueryOperationObjectCode;
            }
            set
            {
                this._ServerQueryOperationObjectCode = value;
            }
        }

        [Category("更新1行"), Description("Server端进行修改操作的对象代码")]
        public string ServerUpdateOperationObjectCode
        {
            get
            {
                return this._ServerUpdateOperationObjectCode;
            }
            set
            {
                this._ServerUpdateOperationObjectCode = value;
            }
        }

        [Category("验证日期等参数有效性"), Description("Server端进行验证操作的对象代码")]
        public string ServerValiOperationObjectCode
        {
            get
            {
                return this._ServerValiOperationObjectCode;
            }
            set
            {
                this._ServerValiOperationObjectCode = value;
            }
        }
    }
}

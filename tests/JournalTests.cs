/*
 * Drives the cash journal form end to end under xUnit. Each test instance copies the bundled
 * CashBook.xml to a temp file, starts the form on it through Program.Start, and then acts as a
 * user would, with toolbar clicks, grid edits and keystrokes. A modal window blocks the caller, so
 * its answer is queued first with Answer: that method's timer ticks inside the modal loop, finds
 * the window and acts on it, and AnswerMessage also records each message's text for later asserts.
 * Pump runs the message loop until a condition holds, while a watchdog timer closes any modal
 * window left open. Parallel runs are off because all tests share Application.OpenForms and one UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZENLEREX.Client.Cwzz;
using ZENLEREX.Win.Common;
using ZENLEREX.Win.UserControl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs the journal form as Program starts it, on a copy of the server's data file.
/// Modal windows are answered from a timer, as a user would answer them.
/// </summary>
public class JournalTests : IDisposable
{
    /// <summary>
    /// GetTempFileName creates an empty file; the constructor overwrites it, so writes made by a
    /// test never reach the bundled data.
    /// </summary>
    private readonly string dataFile = Path.GetTempFileName();
    /// <summary>
    /// Label texts of the messages answered by AnswerMessage, in the order they were shown. Tests
    /// compare the whole list.
    /// </summary>
    private readonly List<string> messages = new List<string>();
    /// <summary>
    /// timers[0] is the watchdog and every later entry comes from Answer. All of them are disposed
    /// in Dispose, so none can fire into the next test.
    /// </summary>
    private readonly List<System.Windows.Forms.Timer> timers = new List<System.Windows.Forms.Timer>();
    /// <summary>
    /// Set by the watchdog and asserted last in Dispose, so cleanup still runs before the test
    /// fails.
    /// </summary>
    private bool stuck;
    /// <summary>
    /// Null until Open assigns it, which is why Dispose uses ?. on it.
    /// </summary>
    private Cwzz_CashBookListEdit form;

    /// <summary>A modal window still open after 20 seconds is closed, and fails the test.</summary>
    public JournalTests()
    {
        // Overwrite must be true because the temp file already exists.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CashBook.xml"), this.dataFile, true);
        // The interval is longer than Pump's 15-second limit, so the watchdog mainly catches a
        // dialog that no queued answer closed. It keeps ticking every 20 seconds.
        this.timers.Add(new System.Windows.Forms.Timer { Interval = 20000 });
        this.timers[0].Tick += (sender, e) =>
        {
            this.stuck = true;
            // ToArray takes a snapshot because closing a window changes OpenForms. Only modal
            // windows are closed; the main form is shown modeless.
            foreach (Form window in Application.OpenForms.Cast<Form>().Where(w => w.Modal).ToArray())
            {
                window.Close();
            }
        };
        this.timers[0].Start();
    }

    public void Dispose()
    {
        // Timers are disposed first, so no pending answer acts on forms that are being disposed.
        this.timers.ForEach(t => t.Dispose());
        // The test's form is appended so that it is disposed even if it is not listed among the
        // open forms.
        foreach (Form window in Application.OpenForms.Cast<Form>().Append(this.form).ToArray())
        {
            window?.Dispose();
        }
        File.Delete(this.dataFile);
        // The assert comes after the file is deleted, so a hung dialog fails the test without
        // leaking the copy.
        Assert.False(this.stuck, "a window stayed open");
    }

    /// <summary>
    /// Looked up by name on every use, so it always reads the form's current grid.
    /// </summary>
    private GridInput Grid => (GridInput)CommonFunction.FindControl(this.form, "gridInputAddRow");

    private string Text(Control parent, string name) => CommonFunction.FindControl(parent, name).Text;

    /// <summary>Runs the message loop until the condition holds.</summary>
    private static void Pump(Func<bool> condition)
    {
        // DoEvents runs queued messages, including the ticks from Answer and the watchdog. The 10
        // ms sleep stops the loop from spinning. The assert turns a condition that never holds
        // into a failure instead of a hang.
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < 15000, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>Once a window of type T shows, act answers it.</summary>
    private void Answer<T>(Action<T> act) where T : Form
    {
        // Answer must be called before the action that opens the window, because ShowDialog does
        // not return until the window closes. The timer still ticks inside that modal loop, every
        // 50 ms.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        this.timers.Add(timer);
        timer.Tick += (sender, e) =>
        {
            // The newest visible window of type T is chosen. The Visible check skips a window that
            // exists but is not yet shown.
            T window = Application.OpenForms.OfType<T>().LastOrDefault(w => w.Visible);
            if (window != null)
            {
                // The timer is disposed before act runs, so each call answers exactly one window,
                // even when act pumps messages or opens nested dialogs.
                timer.Dispose();
                act(window);
            }
        };
        timer.Start();
    }

    /// <summary>Answers the next message with that button, and keeps its text.</summary>
    private void AnswerMessage(DialogResult button = DialogResult.OK)
    {
        Answer<MessageWindow>(m =>
        {
            this.messages.Add(m.Controls.OfType<Label>().Single().Text);
            // Single throws unless there is exactly one label and exactly one button carrying the
            // requested result. Clicking a button that has a DialogResult closes the modal window
            // with that result.
            m.Controls.OfType<Button>().Single(b => b.DialogResult == button).PerformClick();
        });
    }

    /// <summary>Fills the query dialog's inputs ("Name=Value") and presses one of its buttons.</summary>
    private void AnswerQuery(string button, params string[] inputs)
    {
        Answer<Cwzz_CashBookListEditQc>(qc =>
        {
            foreach (string input in inputs)
            {
                // Each input splits at '=': "CashierCode=001" sets control CashierCode to "001".
                // Only the part before a second '=' is used as the value.
                CommonFunction.FindControl(qc, input.Split('=')[0]).Text = input.Split('=')[1];
            }
            ((Button)CommonFunction.FindControl(qc, button)).PerformClick();
        });
    }

    /// <summary>
    /// Holds when only the main form is open, meaning the awaited dialog has closed.
    /// </summary>
    private static bool NoDialog => Application.OpenForms.Count == 1;

    /// <summary>Starts the program's form; its first activation opens the query, answered for that cashier.</summary>
    private void Open(string cashier, string name)
    {
        // Queued before Start because, per the summary, the query dialog opens on the form's first
        // activation.
        AnswerQuery("OkButton", "CashierCode=" + cashier, "CashierName=" + name, "KjYearPeriod=2026-12");
        this.form = Program.Start(this.dataFile);
        this.form.Show();
        // Waits until the period box is filled and the dialog has closed, which shows the query's
        // answer has reached the form.
        Pump(() => (this.Text(this.form, "KjYearPeriod") != "") && NoDialog);
    }

    private void Click(string button)
    {
        // Single fails if no toolbar button, or more than one, has that caption.
        ToolBarButton toolBarButton = this.form.toolBarBase.Buttons.Cast<ToolBarButton>().Single(b => b.Text == button);
        // ToolBar.OnButtonClick is protected, so reflection calls it. This raises ButtonClick
        // synchronously, as a real click does, so any dialog the button opens must already be
        // answered.
        typeof(ToolBar).GetMethod("OnButtonClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this.form.toolBarBase, new object[] { new ToolBarButtonClickEventArgs(toolBarButton) });
    }

    /// <summary>Types text into a cell as a user does: the cursor goes to the cell, which is edited.</summary>
    private bool Type(int row, string column, string text)
    {
        // Tests count rows from 1, as the grid's own indexer does. The cast reaches the
        // DataGridView row collection, which counts from 0, so row 4 is Rows[3].
        this.Grid.CurrentCell = ((DataGridView)this.Grid).Rows[row - 1].Cells[column];
        // False means the grid refused to edit that cell. Tests expect this outside edit mode and
        // on a record deleted on the server.
        if (!this.Grid.BeginEdit(true))
        {
            return false;
        }
        this.Grid.EditingControl.Text = text;
        // Commits the edit through the grid's validation and returns false if the value is
        // refused.
        return this.Grid.EndEdit();
    }

    private void PressDown()
    {
        // Focus sends the key to the grid. SendWait waits for the key to be processed, and
        // DoEvents lets the resulting handlers run.
        this.Grid.Focus();
        SendKeys.SendWait("{DOWN}");
        Application.DoEvents();
    }

    /// <summary>Another user's call to the server.</summary>
    private void Execute(string objectCode, string name, string value)
    {
        // Builds a request for the shared service and sends it directly, changing server data
        // without the form knowing.
        DataSet dstin = new AccessDataSet().CreatInDataSet(objectCode);
        DataTable condition = dstin.Tables.Add("QueryCondition");
        condition.Columns.Add("Name");
        condition.Columns.Add("Value");
        condition.Rows.Add(name, value);
        DataSet dstout = null;
        // Only the success flag is asserted; the reply in dstout is ignored.
        Assert.True(StaticVariable.sZENLEREXWebService.Execute(dstin, ref dstout));
    }

    /// <summary>
    /// Depth-first, listing each parent before its children. Used to search dialogs by control
    /// text.
    /// </summary>
    private static IEnumerable<Control> Descendants(Control parent) => parent.Controls.Cast<Control>().SelectMany(Descendants).Prepend(parent);

    /// <summary>
    /// An empty cell reads as null, so a blank row equals new string[4].
    /// </summary>
    private string[] Row(int row) => new[] { "BillDate", "Summary", "FMoneyDR", "FMoneyCR" }.Select(c => (string)this.Grid[row, c]).ToArray();

    [Fact]
    public void StartOpensQueryThatFillsHeaderRowsAndBalances()
    {
        this.Open("001", "张三");
        // CashBook.xml: cashier 001 opens 2026 with 5000; period 11 adds 2000 - 350.50, period 12 adds 1200 - 800 - 60.
        Assert.False(this.Grid.AllowEditing);
        Assert.Equal(new[] { "2026-12-02", "收到零售货款", "1200.00", null }, this.Row(1));
        Assert.Equal(new[] { "2026-12-08", "报销差旅费", null, "800.00" }, this.Row(2));
        Assert.Equal(new[] { "2026-12-10", "支付快递费", null, "60.00" }, this.Row(3));
        // Row 4 is the blank row after the three stored lines.
        Assert.Equal(new string[4], this.Row(4));
        // The opening balance is 5000 + 2000 - 350.50 = 6,649.50. The closing balance is 6,649.50
        // + 1200 - 800 - 60 = 6,989.50.
        Assert.Equal(new[] { "001", "张三", "2026", "12", "2026-12", Environment.UserName, "001 张三", "6,649.50", "6,989.50" }, new[] { "CashierCode", "CashierName", "KjYear", "Period", "KjYearPeriod", "MakerCode", "lblCashierCodeName", "BalanceStart", "BalanceEnd" }.Select(n => this.Text(this.form, n)));
    }

    [Fact]
    public void QueryDialogRefusesEmptyRequiredInputResumesDefaultsAndCancelKeepsTheForm()
    {
        this.Open("001", "张三");
        bool checkedDialog = false;
        // The whole handler runs while the query dialog is modal. Each AnswerMessage is queued
        // before the click that raises its message, and Pump waits for that text to arrive.
        Answer<Cwzz_CashBookListEditQc>(qc =>
        {
            this.AnswerMessage();
            CommonFunction.FindControl(qc, "CashierCode").Text = "002";
            CommonFunction.FindControl(qc, "KjYearPeriod").Text = "";
            ((Button)CommonFunction.FindControl(qc, "OkButton")).PerformClick();
            Pump(() => this.messages.Count == 1);
            this.AnswerMessage();
            CommonFunction.FindControl(qc, "KjYearPeriod").Text = "2026-1";
            ((Button)CommonFunction.FindControl(qc, "OkButton")).PerformClick();
            Pump(() => this.messages.Count == 2);
            Assert.True(qc.Visible);
            ((Button)CommonFunction.FindControl(qc, "DefaultButton")).PerformClick();
            // The default button clears the cashier and restores the default period.
            Assert.Equal(new[] { "", "2026-12" }, new[] { this.Text(qc, "CashierCode"), this.Text(qc, "KjYearPeriod") });
            checkedDialog = true;
            ((Button)CommonFunction.FindControl(qc, "CancelOperationButton")).PerformClick();
        });
        // Click returns only after the handler cancels the dialog.
        this.Click("查询");
        Assert.True(checkedDialog);
        Assert.Equal(new[] { "会计期间不能为空！", "会计期间格式不正确，应如2026-12！" }, this.messages);
        // Closing the dialog keeps the form as it was, too.
        Answer<Cwzz_CashBookListEditQc>(qc => qc.Close());
        this.Click("查询");
        Assert.Equal("001 张三", this.Text(this.form, "lblCashierCodeName"));
        Assert.Equal("2026-12-02", this.Grid[1, "BillDate"]);
    }

    [Fact]
    public void EditButtonMakesTheGridEditable()
    {
        this.Open("001", "张三");
        // From row 8, Down stays inside the 9 rows while the form is only viewing. In edit mode
        // the same key appends a row, giving 10.
        this.Grid.Row = 8;
        this.PressDown();
        Assert.False(this.Type(4, "Summary", "x"));
        Assert.Equal(9, this.Grid.Rows.Count);
        this.Click("编辑");
        this.Grid.Row = 8;
        this.PressDown();
        Assert.True(this.Type(4, "Summary", "x"));
        Assert.Equal(10, this.Grid.Rows.Count);
    }

    [Fact]
    public void NewLinesAreSavedWhenLeftAndComeBackOnTheNextQuery()
    {
        this.Open("001", "张三");
        this.Click("编辑");
        this.Type(4, "BillDate", "2026-12-15");
        this.Type(4, "Summary", "收到还款");
        this.Type(4, "FMoneyDR", "100");
        this.Type(4, "FMoneyCR", "30");
        // Entering a credit after a debit clears the debit, so a line keeps one side only.
        Assert.Null(this.Grid[4, "FMoneyDR"]);
        this.Type(5, "BillDate", "2026-12-16");
        // Moving to row 5 left row 4, which stored it with id 7.
        Assert.Equal("7", this.Grid[4, "CashBookID"]);
        this.Type(5, "FMoneyDR", "20");
        Assert.Null(this.Grid[5, "FMoneyCR"]);
        // Leaving row 5 stores it too, so the new query shows both lines.
        this.Grid.Row = 6;
        AnswerQuery("OkButton", "CashierCode=001", "KjYearPeriod=2026-12");
        this.Click("查询");
        Assert.Equal(new[] { "2026-12-15", "收到还款", null, "30.00" }, this.Row(4));
        Assert.Equal(new[] { "2026-12-16", null, "20.00", null }, this.Row(5));
        Assert.Contains("收到还款", File.ReadAllText(this.dataFile));
    }

    [Fact]
    public void NewLineOutsideThePeriodOrWithoutAmountsStays()
    {
        this.Open("001", "张三");
        this.Click("编辑");
        this.Type(4, "FMoneyDR", "100");
        // Each answer is queued before the move that raises its message. Setting Row to 5 tries to
        // leave row 4; validation refuses, so row 4 stays current and unstored.
        this.AnswerMessage();
        this.Grid.Row = 5;
        this.Type(4, "BillDate", "2026-11-30");
        this.AnswerMessage();
        this.Grid.Row = 5;
        this.Type(4, "BillDate", "2026-12-15");
        this.Type(4, "FMoneyDR", "");
        this.AnswerMessage();
        this.Grid.Row = 5;
        this.Type(4, "FMoneyDR", "0");
        this.AnswerMessage();
        this.Grid.Row = 5;
        // The first message names no date because BillDate was still empty.
        Assert.Equal(new[] { "日期不在2026年12期内！", "日期2026-11-30不在2026年12期内！", "第(4)行借贷方不能同时没有数据！", "第(4)行借贷方不能同时没有数据！" }, this.messages);
        Assert.Equal(4, this.Grid.Row);
        Assert.Null(this.Grid[4, "CashBookID"]);
    }

    [Fact]
    public void StoredLineIsAskedBeforeTheEditAndUpdatedWhenLeft()
    {
        this.Open("001", "张三");
        this.Click("编辑");
        this.Type(1, "Summary", "收到批发货款");
        this.Grid.Row = 2;
        // Leaving row 1 has already written the update to the file.
        Assert.Contains("收到批发货款", File.ReadAllText(this.dataFile));
        // A failed update reloads the grid, then shows the server's message.
        this.Type(2, "FMoneyCR", "abc");
        this.AnswerMessage();
        this.Grid.Row = 3;
        Assert.Equal(new[] { "金额abc不是数字！" }, this.messages);
        Assert.Equal("800.00", this.Grid[2, "FMoneyCR"]);
        // A record gone from the server can't be edited.
        this.Execute("Cwzz_CashBookListEdit_Delete", "CashBookID", "5");
        // Record 5 is row 3, so editing it is refused.
        Assert.False(this.Type(3, "Summary", "x"));
    }

    [Fact]
    public void ExitSavesTheRowBeingEditedAndCloses()
    {
        this.Open("001", "张三");
        this.Click("编辑");
        this.Type(3, "FMoneyCR", "65");
        this.Click("退出");
        Assert.False(this.form.Visible);
        // Amounts are stored as attributes in the data file.
        Assert.Contains("FMoneyCR=\"65\"", File.ReadAllText(this.dataFile));
    }

    [Fact]
    public void InsertPutsABlankRowAboveAStoredRowOnlyInEditMode()
    {
        this.Open("001", "张三");
        this.AnswerMessage();
        // Outside edit mode the insert is refused with a message.
        this.Click("插行");
        this.Click("编辑");
        this.Grid.Row = 2;
        this.Click("插行");
        Assert.Equal(new string[4], this.Row(2));
        Assert.Equal("报销差旅费", this.Grid[3, "Summary"]);
        this.Type(2, "BillDate", "2026-12-05");
        this.Type(2, "FMoneyDR", "10");
        this.Grid.Row = 1;
        // The inserted row is stored with id 7 when left upward.
        Assert.Equal("7", this.Grid[2, "CashBookID"]);
        this.Grid.Row = 6;
        this.Click("插行");
        // Row 6 is blank, so no row is added there: 9 rows plus the one inserted gives 10.
        Assert.Equal(10, this.Grid.Rows.Count);
        Assert.Equal(new[] { "非编辑状态,不能执行插行！" }, this.messages);
    }

    [Fact]
    public void DeleteAsksThenDeletesTheRecordAndAnUnsavedRowAtOnce()
    {
        this.Open("001", "张三");
        this.AnswerMessage();
        this.Click("删行");
        this.Click("编辑");
        this.Grid.Row = 3;
        // Answering No keeps the row.
        this.AnswerMessage(DialogResult.No);
        this.Click("删行");
        Assert.Equal("支付快递费", this.Grid[3, "Summary"]);
        this.AnswerMessage(DialogResult.Yes);
        this.Click("删行");
        Assert.Equal(8, this.Grid.Rows.Count);
        Assert.DoesNotContain("支付快递费", File.ReadAllText(this.dataFile));
        // The server refuses a record that is gone: the row stays.
        this.Grid.Row = 2;
        // Record 4, row 2, is deleted behind the form. Two answers follow: the confirmation, then
        // the server's refusal.
        this.Execute("Cwzz_CashBookListEdit_Delete", "CashBookID", "4");
        this.AnswerMessage(DialogResult.Yes);
        this.AnswerMessage();
        this.Click("删行");
        Assert.Equal("报销差旅费", this.Grid[2, "Summary"]);
        this.Type(3, "Summary", "未保存");
        // The unsaved row goes without a question, since no answer is queued; the count drops from
        // 8 to 7.
        this.Click("删行");
        Assert.Equal(7, this.Grid.Rows.Count);
        Assert.Equal(new[] { "非编辑状态,不能执行删行！", "请确认是否删除当前记录！", "请确认是否删除当前记录！", "请确认是否删除当前记录！", "记录4已不存在！" }, this.messages);
    }

    [Fact]
    public void BalanceReloadsRowsAndBalances()
    {
        this.Open("001", "张三");
        this.Click("编辑");
        this.Type(4, "BillDate", "2026-12-15");
        this.Type(4, "FMoneyDR", "10");
        this.Grid.Row = 5;
        this.Click("余额");
        // The new debit of 10 added to 6,989.50 gives 6,999.50.
        Assert.Equal("6,999.50", this.Text(this.form, "BalanceEnd"));
        Assert.Equal("2026-12-15", this.Grid[4, "BillDate"]);
    }

    [Fact]
    public void PrintLeavesThePagesAsPdfOnTheDefaultPrinter()
    {
        // Expects the default printer to write PDF files into this folder. Start is set back one
        // second to allow for coarse file times.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
        DateTime start = DateTime.Now.AddSeconds(-1);
        this.Open("001", "张三");
        this.Click("打印");
        string text = "";
        Pump(() =>
        {
            string pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").FirstOrDefault(f => File.GetLastWriteTime(f) >= start) : null;
            if (pdf != null)
            {
                // With "-", pdftotext writes to standard output. Pump retries until some text is
                // read.
                text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }).StandardOutput.ReadToEnd();
            }
            return text != "";
        });
        Assert.Contains("录入现金日记帐", text);
        Assert.Contains("期末余额：6,989.50", text);
        Assert.Contains("支付快递费", text);
    }

    [Fact]
    public void PrintSetupIsUsedByThePreviewOfAllPages()
    {
        this.Open("001", "张三");
        // Matches any visible form, and the newest one is the setup dialog the button opens. The
        // captions searched for are that dialog's own.
        Answer<Form>(setup =>
        {
            Control[] all = Descendants(setup).ToArray();
            ((RadioButton)all.Single(c => c.Text == "L&andscape")).Checked = true;
            ((Button)all.Single(c => c.Text == "OK")).PerformClick();
        });
        this.Click("设置");
        // Sixty rows push the output past one page.
        this.Grid.Rows.Count = 60;
        PreviewPageInfo[] pages = null;
        bool landscape = false;
        Answer<PrintPreviewDialog>(preview =>
        {
            landscape = preview.Document.DefaultPageSettings.Landscape;
            // PreviewPrintController renders pages in memory, and GetPreviewPageInfo returns them.
            PreviewPrintController controller = new PreviewPrintController();
            preview.Document.PrintController = controller;
            preview.Document.Print();
            pages = controller.GetPreviewPageInfo();
            preview.Close();
        });
        this.Click("预览");
        Assert.True(pages.Length > 1);
        Assert.True(landscape);
    }

    [Fact]
    public void F1ShowsTheFormsHelp()
    {
        this.Open("001", "张三");
        this.AnswerMessage();
        this.Grid.Focus();
        // Sends an F1 keypress from outside the process to the focused window. WaitForExit waits
        // only for the tool, so Pump waits for the message.
        Process.Start("xdotool", "key F1").WaitForExit();
        Pump(() => this.messages.Count == 1);
        Assert.Contains("编辑：修改或新增记录", this.messages[0]);
    }

    [Fact]
    public void CashierWithoutOpeningBalanceGetsRowsAndMessage()
    {
        // Queued before Open, so the message raised while the query loads is answered.
        this.AnswerMessage();
        this.Open("002", "李四");
        Pump(() => this.messages.Count == 1);
        Assert.Equal(new[] { "该用户期初没有设置！" }, this.messages);
        Assert.Equal(new[] { "2026-12-03", "收到押金", "300.00", null }, this.Row(1));
    }
}

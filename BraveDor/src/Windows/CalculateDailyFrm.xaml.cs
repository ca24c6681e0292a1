/*
 * Computes attendance for the chosen personnel over a Persian-calendar date range. It works from
 * stored entry/exit punch pairs, work calendars, shift types, calendar holidays and permissions,
 * then shows, stores and exports the result. BtnCalculate_Click joins each day and person with
 * that weekday's shift and punch pairs into IOShift rows. It walks them in per-person, per-day
 * groups and hands each pair to CheckIO or CheckForgetIO, which book minutes of presence, delay,
 * hurry, unauthorized exit and overtime onto one DailyWork_Tbl and record the Absence and
 * NAOvertime spans. CheckAbsence and CheckNotAllowOvertime then offset those spans with matching
 * permissions, and monthly mode sums the daily rows per person into MonthlyWork_Tbl rows. The
 * personnel list loaded at construction is shared with both model classes, and the Selected flags
 * that the selection dialog sets on it define SelectedPersonnel.
 */
using BraveDor.Model;
using BelroroUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static BelroroUtils.DateTimeUtils;
using static BelroroUtils.ExportToExcel2;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for CalculateDailyFrm.xaml
    /// </summary>
    public partial class CalculateDailyFrm : Sources.BelroroWindow
    {
        /// <summary>
        /// Sets the mode for the whole form: true computes and stores DailyWork_Tbl rows, false
        /// sums them into MonthlyWork_Tbl rows. It is the inverse of the constructor's monthly
        /// argument and also picks the grid columns, the display query and the export type.
        /// </summary>
        bool Daily;
        /// <summary>
        /// Optional start and end date strings from the constructor; BelroroWindow_Loaded copies
        /// each into its picker only when it is not empty.
        /// </summary>
        string bdate, edate;
        /// <summary>
        /// Personnel whose WorkingConditions flag is set, loaded once in the background after
        /// construction. The selection dialog edits the Selected flags of these same objects, and
        /// the list stays null until that background load has run.
        /// </summary>
        List<Personnel_Tbl> PersonnelList;
        /// <summary>
        /// Subset of PersonnelList with Selected set, rebuilt each time the selection dialog
        /// closes. Null means no selection was made yet, which the calculate, display and export
        /// handlers test for; an empty list passes that test.
        /// </summary>
        List<Personnel_Tbl> SelectedPersonnel;

        /// <summary>
        /// Builds the form in daily mode by default; passing monthly true switches to per-person
        /// sums, and bd and ed prefill the pickers once the window has loaded.
        /// </summary>
        public CalculateDailyFrm(bool monthly = false, string bd = "", string ed = "")
        {
            bdate = bd;
            edate = ed;
            Daily = !monthly;
            InitializeComponent();

            // The personnel query is queued at Background priority so the window can appear first,
            // and a failure goes to ErrorHandler instead of escaping the constructor.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    PersonnelList = Personnel_Tbl.SelectAll();
                    // Only personnel with WorkingConditions true are offered for selection and
                    // calculation.
                    PersonnelList = PersonnelList.Where(r => r.WorkingConditions).ToList();
                    // The same filtered list object is handed to both model classes, so they hold
                    // exactly the people this form offers.
                    DailyWork_Tbl.PersonnelList = PersonnelList;
                    MonthlyWork_Tbl.PersonnelList = PersonnelList;
                }
                catch (Exception ex)
                {
                    ErrorHandler.ErrorHandle(ex, true);
                }
            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the form.
            if (e.Key == Key.Escape)
                Close();
        }

        private void BtnSelectPersonnel_Click(object sender, RoutedEventArgs e)
        {
            // PersonnelSelect receives the shared list and is shown modally. The choice is read
            // back only after it closes, from each person's Selected flag rather than from a
            // dialog result, so closing the dialog in any way still re-reads the flags.
            PersonnelSelect personnelSelect = new PersonnelSelect(PersonnelList);
            personnelSelect.ShowDialog();
            SelectedPersonnel = PersonnelList.Where(r => r.Selected).ToList();
            // Shows how many people are selected. With nobody selected, SelectedPersonnel is an
            // empty list rather than null, so calculation proceeds and simply produces no rows.
            tbkPersonCnt.Text = "تعداد نفرات انتخاب شده : " + SelectedPersonnel.Count + " نفر";
        }

        /// <summary>
        /// Validates the input, then loads punches and permissions for the range and builds one
        /// IOShift per person, day and punch pair. It scores each person-day into a DailyWork_Tbl
        /// and, in monthly mode, sums those rows per person. It binds the result to the grid and
        /// then queues the database insert.
        /// </summary>
        private void BtnCalculate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool noshift = false;
                bool nocaledar = false;

                // All three inputs are required; SelectedPersonnel stays null until the selection
                // dialog has been closed once.
                if (String.IsNullOrEmpty(pdpBDate.DateString) || String.IsNullOrEmpty(pdpEDate.DateString) || SelectedPersonnel == null)
                {
                    new PersianMessageBox().Show("لطفا افراد و تاریخ های مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                // App.ExpairCheck examines the end picker and returns true when the calculation
                // must stop here.
                if (App.ExpairCheck(pdpEDate))
                    return;

                // A reversed range would produce an empty day list and no rows, so it is rejected
                // with a message.
                if (pdpEDate.Date < pdpBDate.Date)
                {
                    new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                    return;
                }

                // The wait cursor and status text are set, and Utils.UpdateUI is called, before
                // the queries that block the UI thread.
                Cursor = Cursors.Wait;
                tbkStatus.Text = "وضعیت : در حال محاسبه ...";
                Utils.UpdateUI();

                // Punch pairs of all personnel in the range, each with BTime and ETime; they are
                // narrowed to the selected people by the join below, not here.
                List<IOInfo_Tbl> ios = IOInfo_Tbl.SelectByDateRange(pdpBDate.DateString, pdpEDate.DateString);
                // Permissions for the range; they are split by Type into an absence list and an
                // overtime list further down.
                List<Permission_Tbl> perperiod= Permission_Tbl.SelectByDateRange(pdpBDate.DateString, pdpEDate.DateString);

                // With no punches at all in the range, nothing is computed and nothing is deleted,
                // so previously stored results stay as they were.
                if (ios.Count == 0)
                {
                    Cursor = Cursors.Arrow;
                    tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد";
                    new PersianMessageBox().Show("در بازه انتخاب شده هیچ ورود و خروجی برای افراد منتخب ثبت نشده است.\nلطفا با دستگاه ارتباط برقرار کرده سپس اطلاعات تردد در این بازه را توسط فرم دریافت داده های تردد فراخوانی کنید.", "خطا", PMBButtons.OK, PMBIcons.Error);
                    return;
                }

                // Old daily rows for this range and these personnel are removed first, so
                // recalculating does not leave duplicates.
                // Only the daily mode writes them again, once the range has punches, so only then are they deleted.
                if (Daily)
                    DailyWork_Tbl.DeleteByDateRangeAndPersonnel(pdpBDate.DateString, pdpEDate.DateString, SelectedPersonnel);

                // Calendars and their weekday details are loaded whole. The two loops below only
                // set warning flags; the people they flag are dropped by the inner joins of the
                // query, not skipped here.
                List<WorkCalendar_Tbl> wcls = WorkCalendar_Tbl.SelectAll();
                List<WorkCalendarDetail_Tbl> wcdtls = WorkCalendarDetail_Tbl.SelectAll();

                foreach (Personnel_Tbl user in SelectedPersonnel)
                {
                    // Stops at the first person whose WorkCalendarID matches no calendar;
                    // nocaledar only triggers a warning after saving.
                    if (wcls.Where(r=>r.ID == user.WorkCalendarID).FirstOrDefault() == null)
                    {
                        nocaledar = true;
                        break;
                    }
                }

                foreach (Personnel_Tbl user in SelectedPersonnel)
                {
                    // A complete calendar has exactly seven detail rows, one per weekday. Any
                    // other count sets noshift, and such a person can get missing or doubled rows
                    // from the join below.
                    if (wcdtls.Where(r => r.WorkCalendarID == user.WorkCalendarID).ToList().Count != 7)
                    {
                        noshift = true;
                        break;
                    }
                }

                // Type 0 and 1 permissions offset shortfall (0 feeds PLT, 1 feeds PMT in
                // CheckAbsence); Type 2 permissions turn not-allowed overtime into allowed
                // overtime in CheckNotAllowOvertime.
                List<Permission_Tbl> absList = perperiod.Where(r => r.Type == 0 || r.Type == 1).ToList();
                List<Permission_Tbl> overList = perperiod.Where(r => r.Type == 2).ToList();

                // Every day of the range with both ends included; a one-day range yields one
                // entry.
                List<DateTime> dates = new List<DateTime>();
                for (DateTime date = pdpBDate.Date; date <= pdpEDate.Date; date = date.AddDays(1))
                    dates.Add(date);

                // Cross-joins days with selected people and left-joins punches on person and date,
                // so a day without punches still yields a row with BTime and ETime at
                // default(DateTime), year 1. Inner joins to calendar details and shift types drop
                // people without a calendar or shift, and the where keeps the detail whose DayNo
                // matches the weekday. A Calendar_Tbl row for the date marks a holiday. Because
                // days are the outer loop and people the inner, all pairs of one person and day
                // come out adjacent, which the grouping loop relies on.
                List<IOShift> ioshifts = (from da in dates
                                          from user in SelectedPersonnel
                                          join io in ios on new { ID = user.ID, Date = da.Date } equals new { ID = io.PersonnelID, Date = io.Date } into temp
                                          from t in temp.DefaultIfEmpty()
                                          select new
                                          {
                                              // Intermediate row per person, day and punch pair.
                                              // DayNO converts .NET DayOfWeek through
                                              // PersianDate.GetDayNo so it can be compared with
                                              // the calendar detail's DayNo.
                                              PersonnelID = user.ID,
                                              user.WorkCalendarID,
                                              Date = da.Date,
                                              BTime = t == null ? default(DateTime) : t.BTime,
                                              ETime = t == null ? default(DateTime) : t.ETime,
                                              DayNO = PersianDate.GetDayNo((int)da.DayOfWeek)
                                          } into iop
                                          join wc in wcdtls on iop.WorkCalendarID equals wc.WorkCalendarID into wct
                                          from wc in wct
                                          join st in ShiftType_Tbl.SelectAll() on wc.ShiftTypeID equals st.ID into stt
                                          from st in stt
                                          join ca in Calendar_Tbl.SelectAll() on iop.Date equals ca.Date into cat
                                          from ca in cat.DefaultIfEmpty()
                                          where iop.DayNO == wc.DayNo
                                          select new IOShift
                                          {
                                              // Punch times and the shift type's times are copied
                                              // side by side so CheckIO can compare them directly.
                                              // IsHoliday is true when either the shift type is a
                                              // holiday or Calendar_Tbl lists the date.
                                              PersonnelID = iop.PersonnelID,
                                              WorkCalendarID = iop.WorkCalendarID,
                                              Date = iop.Date,
                                              BTime = iop.BTime,
                                              ETime = iop.ETime,
                                              FEnter = st.FEnter,
                                              FExit = st.FExit,
                                              SEnter = st.SEnter,
                                              SExit = st.SExit,
                                              BeforeTime = st.BeforeTime,
                                              AfterTime = st.AfterTime,
                                              RestTime = st.RestTime,
                                              IsRestTime = st.IsRestTime,
                                              IsHoliday = st.IsHoliday || ca != null,
                                              TotalAbsence = st.TotalAbsence
                                          }).ToList();

                // dwlst collects one DailyWork_Tbl per person-day; mwlst is filled only in monthly
                // mode.
                List<DailyWork_Tbl> dwlst = new List<DailyWork_Tbl>();
                List<MonthlyWork_Tbl> mwlst = new List<MonthlyWork_Tbl>();

                // Walks ioshifts in groups of adjacent rows with the same person and date. i
                // points at the first pair of a group and j counts the pairs after it; i += j at
                // the end, plus the loop's i++, lands on the next group.
                for (int i = 0; i < ioshifts.Count; i++)
                {
                    // Ends up as the number of extra pairs this person has on this day; zero means
                    // a single pair or no punch at all.
                    int j = 0;

                    IOShift shift = ioshifts[i];
                    DailyWork_Tbl dw = new DailyWork_Tbl();
                    // Spans booked as shortfall or as not-allowed overtime while this day is
                    // scored, kept so CheckAbsence and CheckNotAllowOvertime can match them
                    // against permissions afterwards.
                    List<Absence> absences = new List<Absence>();
                    List<NAOvertime> naovers = new List<NAOvertime>();

                    dw.WorkDate = shift.Date.ToString("yyyy/MM/dd");
                    // A missing entry is default(DateTime) and formats as "00:00", which is why
                    // the no-punch branches below blank FirstEnter again.
                    dw.FirstEnter = shift.BTime.ToString("HH:mm");
                    dw.PersonnelID = shift.PersonnelID;
                    // Added before it is filled; the list holds this same object, so every later
                    // change shows in dwlst.
                    dwlst.Add(dw);
                    // Counts the following rows with the same person and date; for a person with
                    // three pairs that day, j becomes 2.
                    for (int ii = i + 1; ii < ioshifts.Count; ii++)
                        if (ioshifts[ii].PersonnelID == shift.PersonnelID && ioshifts[ii].Date == shift.Date)
                            j++;
                        else
                            break;

                    // A single pair, or a day with no punch.
                    if (j == 0)
                    {
                        if (shift.IsHoliday == false)
                        {
                            // Year 1 is the default(DateTime) the left join filled in for a
                            // missing punch, so this tests whether an exit was recorded.
                            if (shift.ETime.Year != 1)
                            {
                                // A complete pair on a working day. CheckIO gets no neighbours, so
                                // both ends of the shift are judged from this one pair.
                                CheckIO(dw, shift, null, null, absences, naovers);
                                dw.LastExit = shift.ETime.ToString("HH:mm");
                                dw.IOText += dw.FirstEnter + " " + dw.LastExit;
                            }
                            else
                            {
                                // An entry without an exit marks the day Incomplete.
                                // CheckForgetIO, given no previous pair, books the first block (or
                                // the whole span of a rest-time shift) as unauthorized exit.
                                if (shift.BTime.Year != 1)
                                {
                                    dw.StatusEnum = DailyWorkStatus.Incomplete;
                                    CheckForgetIO(dw, shift, null, absences);
                                    dw.IOText += dw.FirstEnter;
                                }
                                else
                                {
                                    // No punch on a working day: the status is Absence and the
                                    // whole shift is booked as Absent, as one span for a rest-time
                                    // shift or as the two blocks separately otherwise.
                                    // CheckAbsence later sees Absent first and can cancel it with
                                    // a leave or mission permission.
                                    dw.IOText = "";
                                    dw.FirstEnter = "";
                                    dw.StatusEnum = DailyWorkStatus.Absence;
                                    if (shift.IsRestTime)
                                        CalculateAbsence(shift.FEnter, shift.SExit, dw, absences, AbsenceType.Absent);
                                    else
                                    {
                                        CalculateAbsence(shift.FEnter, shift.FExit, dw, absences, AbsenceType.Absent);
                                        CalculateAbsence(shift.SEnter, shift.SExit, dw, absences, AbsenceType.Absent);
                                    }
                                }
                                dw.LastExit = "";
                            }
                        }
                        else
                        {
                            // On a holiday nothing counts as shortfall; time spent in is only
                            // credited as OvertimeHoliday.
                            dw.StatusEnum = DailyWorkStatus.Holiday;
                            if (shift.ETime.Year != 1)
                            {
                                // Example: a pair from 09:00 to 13:30 gives 270 minutes of
                                // OvertimeHoliday.
                                dw.OvertimeHoliday = (int)shift.ETime.Subtract(shift.BTime).TotalMinutes;
                                dw.LastExit = shift.ETime.ToString("HH:mm");
                                dw.IOText += dw.FirstEnter + " " + dw.LastExit;
                            }
                            else
                            {
                                // No punch on a holiday leaves the row empty apart from its
                                // status; an entry alone is shown but earns no minutes.
                                if (shift.BTime.Year == 1)
                                {
                                    dw.FirstEnter = "";
                                }
                                else
                                {
                                    dw.IOText = dw.FirstEnter;
                                }
                                dw.LastExit = "";
                            }
                        }
                    }
                    else
                    {
                        // Several pairs on one day. preshift tracks the previous pair, so CheckIO
                        // can tell the day's first entry, where delay applies, from a return after
                        // leaving.
                        IOShift preshift = shift;
                        if (shift.IsHoliday == false)
                        {
                            int ind = i + 1; // index + 1

                            // First pair: there is no previous pair but the next is known, so a
                            // gap before the next entry becomes unauthorized exit rather than
                            // hurry.
                            CheckIO(dw, shift, null, ioshifts[ind], absences, naovers);
                            dw.IOText += dw.FirstEnter + " " + shift.ETime.ToString("HH:mm");

                            // Middle pairs get both neighbours. With j = 2 the loop runs once, for
                            // the pair at i+1; with j = 1 it does not run and ind moves straight
                            // to the last pair.
                            int k = 0;
                            for (; k < j - 1; k++)
                            {
                                ind = i + k + 1;
                                CheckIO(dw, ioshifts[ind], preshift, ioshifts[ind + 1], absences, naovers);
                                preshift = ioshifts[ind];
                                dw.IOText += " ," + ioshifts[ind].BTime.ToString("HH:mm") + " " + ioshifts[ind].ETime.ToString("HH:mm");
                            }
                            // After the loop k equals j - 1, so ind = i + j, the last pair of the
                            // group.
                            ind = i + k + 1;

                            // The last pair is scored as a full pair only when both it and the
                            // group's first pair have an exit. Otherwise the day is Incomplete and
                            // the last pair goes to CheckForgetIO with the previous pair as
                            // context.
                            if (ioshifts[ind].ETime.Year != 1 && ioshifts[i].ETime.Year != 1)
                            {
                                CheckIO(dw, ioshifts[ind], preshift, null, absences, naovers);
                                dw.LastExit = ioshifts[ind].ETime.ToString("HH:mm");
                                dw.IOText += " ," + ioshifts[ind].BTime.ToString("HH:mm") + " " + dw.LastExit;
                            }
                            else
                            {
                                dw.StatusEnum = DailyWorkStatus.Incomplete;
                                CheckForgetIO(dw, ioshifts[ind], preshift, absences);
                                dw.LastExit = "";
                                dw.IOText += " ," + ioshifts[ind].BTime.ToString("HH:mm");
                            }
                        }
                        else
                        {
                            // Holiday with several pairs: the minutes of each pair are summed into
                            // OvertimeHoliday, the last one only when it has an exit.
                            int ind = i + 1; // index + 1
                            dw.StatusEnum = DailyWorkStatus.Holiday;
                            dw.OvertimeHoliday += (int)shift.ETime.Subtract(shift.BTime).TotalMinutes;

                            int k = 0;
                            for (; k < j - 1; k++)
                            {
                                ind = i + k + 1;
                                dw.OvertimeHoliday += (int)ioshifts[ind].ETime.Subtract(ioshifts[ind].BTime).TotalMinutes;
                            }
                            ind = i + k + 1;

                            // Same exit test as in the single-pair holiday case.
                            if (ioshifts[ind].ETime.Year != 1)
                            {
                                dw.OvertimeHoliday += (int)ioshifts[ind].ETime.Subtract(ioshifts[ind].BTime).TotalMinutes;
                                dw.LastExit = ioshifts[ind].ETime.ToString("HH:mm");
                                dw.IOText += " " + dw.LastExit;
                            }
                            else
                            {
                                dw.LastExit = "";
                            }
                        }
                    }
                    // Permissions are applied only after every pair of the day is scored, so they
                    // can offset any span collected in absences and naovers.
                    CheckAbsence(shift.Date, absences, dw, absList, shift.TotalAbsence);
                    CheckNotAllowOvertime(shift.Date, naovers, dw, overList);

                    // RestTime, in minutes, is taken off presence once per day when presence
                    // exceeds it. On a working day with less presence it is taken off unauthorized
                    // exit instead, when that is larger. Example: Presence 480 and RestTime 30
                    // leave 450, and AllPresence drops by 30 as well.
                    if (dw.Presence > shift.RestTime)
                    {
                        dw.Presence -= shift.RestTime;
                        dw.AllPresence -= shift.RestTime;
                    }
                    else
                    {
                        if (!shift.IsHoliday && dw.NotAllowExit > shift.RestTime)
                            dw.NotAllowExit -= shift.RestTime;
                    }

                    // AllPresence also counts holiday work; the working-day branches never add to
                    // OvertimeHoliday.
                    dw.AllPresence += dw.OvertimeHoliday;

                    // Skips the pairs already folded into this row.
                    i += j;
                }

                if (Daily)
                {
                    // Sorts by person, then by date string; the zero-padded "yyyy/MM/dd" format
                    // keeps string order equal to date order.
                    dwlst = dwlst.OrderBy(r => r.PersonnelID).ThenBy(r => r.WorkDate).ToList();
                    CreateDailyColumns();
                    dgrCalculateDaily.ItemsSource = null;
                    dgrCalculateDaily.ItemsSource = dwlst;
                }
                else
                {
                    // Monthly mode replaces earlier monthly totals for this range and these
                    // people; the daily rows computed here are only summed, never stored.
                    MonthlyWork_Tbl.DeleteByDateRangeAndPersonnel(pdpBDate.DateString, pdpEDate.DateString, SelectedPersonnel);
                    // OrderBy is stable, so each person's rows stay in date order and sit together
                    // for the summing loop.
                    dwlst = dwlst.OrderBy(r => r.PersonnelID).ToList();
                    // Uses the same grouping walk as the daily loop: j counts the following rows
                    // of the same person, every field is summed into one MonthlyWork_Tbl, and i +=
                    // j skips them. Three daily rows for one person give j = 2 and a single
                    // monthly row.
                    for (int i = 0; i < dwlst.Count; i++)
                    {
                        int j = 0;

                        DailyWork_Tbl dw = dwlst[i];
                        MonthlyWork_Tbl mw = new MonthlyWork_Tbl();
                        mwlst.Add(mw);

                        mw.PersonnelID = dw.PersonnelID;
                        // Each monthly row carries the whole picked range as its bounds, the same
                        // strings used by the delete above.
                        mw.FirstDate = pdpBDate.DateString;
                        mw.LastDate = pdpEDate.DateString;
                        mw.Presence = dw.Presence;
                        mw.AllPresence = dw.AllPresence;
                        mw.Delay = dw.Delay;
                        mw.Hurry = dw.Hurry;
                        mw.OvertimeAllow = dw.OvertimeAllow;
                        mw.OvertimeNotAllow = dw.OvertimeNotAllow;
                        mw.OvertimeHoliday = dw.OvertimeHoliday;
                        mw.NotAllowExit = dw.NotAllowExit;
                        mw.Mission = dw.Mission;
                        mw.Leave = dw.Leave;
                        mw.PLT = dw.PLT;
                        mw.PMT = dw.PMT;
                        mw.POT = dw.POT;

                        for (int ii = i + 1; ii < dwlst.Count; ii++)
                            if (dwlst[ii].PersonnelID == dw.PersonnelID)
                            {
                                j++;
                                mw.Presence += dwlst[ii].Presence;
                                mw.AllPresence += dwlst[ii].AllPresence;
                                mw.Delay += dwlst[ii].Delay;
                                mw.Hurry += dwlst[ii].Hurry;
                                mw.OvertimeAllow += dwlst[ii].OvertimeAllow;
                                mw.OvertimeNotAllow += dwlst[ii].OvertimeNotAllow;
                                mw.OvertimeHoliday += dwlst[ii].OvertimeHoliday;
                                mw.NotAllowExit += dwlst[ii].NotAllowExit;
                                mw.Mission += dwlst[ii].Mission;
                                mw.Leave += dwlst[ii].Leave;
                                mw.PLT += dwlst[ii].PLT;
                                mw.PMT += dwlst[ii].PMT;
                                mw.POT += dwlst[ii].POT;
                            }
                            else
                                break;

                        i += j;
                    }
                    CreateMonthlyColumns();
                    dgrCalculateDaily.ItemsSource = null;
                    dgrCalculateDaily.ItemsSource = mwlst;
                }
                // The grid is already bound at this point. The save is queued at Background
                // priority and runs later on the UI thread, after this handler has returned.
                tbkStatus.Text = "وضعیت : در حال ثبت اطلاعات ...";
                Utils.UpdateUI();

                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    try
                    {
                        if (Daily)
                        {
                            // First tries a single insert of the whole list converted to a
                            // DataTable; if that reports false, the rows are inserted one at a
                            // time.
                            if (!DailyWork_Tbl.Insert(dwlst.ToDataTable()))
                            {
                                foreach (DailyWork_Tbl item in dwlst)
                                    DailyWork_Tbl.Insert(item);
                            }
                        }
                        else
                        {
                            if (!MonthlyWork_Tbl.Insert(mwlst.ToDataTable()))
                            {
                                foreach (MonthlyWork_Tbl item in mwlst)
                                    MonthlyWork_Tbl.Insert(item);
                            }
                        }

                        // The success message comes before the warnings, so the user learns that
                        // data was stored and then that some people may be missing or scored
                        // wrongly.
                        Cursor = Cursors.Arrow;
                        tbkStatus.Text = "وضعیت : اطلاعات ثبت شد";
                        new PersianMessageBox().Show("اطلاعات با موفقیت ثبت شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        if (nocaledar)
                            new PersianMessageBox().Show("برخی افراد به علت نداشتن تقویم کاری از لیست محاسبه حذف شدند لطفا تمام افراد را بررسی و به آنها تقویم کاری اختصاص دهید.", "اخطار", PMBButtons.OK, PMBIcons.Information);
                        if (noshift)
                            new PersianMessageBox().Show("برخی افراد به علت نداشتن یا ناقص بودن شیفت های روزهای هفته در تقویم کاری، از لیست محاسبه حذف شدند یا محاسبات آنها نادرست است لطفا برای اطمینان تمام تقویم های کاری ثبت شده را بررسی نمایید و به آنها شیفت اختصاص دهید.", "اخطار", PMBButtons.OK, PMBIcons.Error);


                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Arrow;
                        tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد";
                        ErrorHandler.ErrorHandleCustomMessage(ex, "اطلاعات با موفقیت ثبت نشد!");
                    }
                }));

            }
            catch (Exception ex)
            {
                // Catches anything thrown while computing, before the save is queued; errors from
                // the queued save go to the inner catch instead.
                Cursor = Cursors.Arrow;
                tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد";
                ErrorHandler.ErrorHandleCustomMessage(ex, "اطلاعات با موفقیت ثبت نشد!");
            }
        }

        /// <summary>
        /// Shows results already stored for the range and the selected people, without recomputing.
        /// Daily mode reads DailyWork_Tbl and monthly mode reads MonthlyWork_Tbl; both run the same
        /// input checks as the calculate handler, in a slightly different order.
        /// </summary>
        private void BtnDisplay_Click(object sender, RoutedEventArgs e)
        {
            if (Daily)
            {
                if (!String.IsNullOrEmpty(pdpBDate.DateString) && !String.IsNullOrEmpty(pdpEDate.DateString) && SelectedPersonnel != null)
                {
                    if (pdpEDate.Date < pdpBDate.Date)
                    {
                        new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    if (App.ExpairCheck(pdpEDate))
                        return;

                    // An empty result means nothing has been calculated yet for this range and
                    // these people.
                    List<DailyWork_Tbl> dwlst = DailyWork_Tbl.SelectByDateRangeAndPersonnel(pdpBDate.DateString, pdpEDate.DateString, SelectedPersonnel);
                    if (dwlst.Count == 0)
                    {
                        new PersianMessageBox().Show("در بازه انتخاب شده هیچ محاسباتی انجام نشده است.\nلطفا ابتدا محاسبه را انتخاب نمایید تا اطلاعات ثبت و سپس نمایش داده شود.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    CreateDailyColumns();
                    dgrCalculateDaily.ItemsSource = null;
                    dgrCalculateDaily.ItemsSource = dwlst;
                }
                else
                    new PersianMessageBox().Show("لطفا افراد و تاریخ های مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
            else
            {
                if (!String.IsNullOrEmpty(pdpBDate.DateString) && !String.IsNullOrEmpty(pdpEDate.DateString) && SelectedPersonnel != null)
                {
                    if (pdpEDate.Date < pdpBDate.Date)
                    {
                        new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    if (App.ExpairCheck(pdpEDate))
                        return;

                    List<MonthlyWork_Tbl> mwlst = MonthlyWork_Tbl.SelectByDateAndPersonnel(pdpBDate.DateString, pdpEDate.DateString, SelectedPersonnel);
                    if (mwlst.Count == 0)
                    {
                        new PersianMessageBox().Show("در بازه انتخاب شده هیچ محاسباتی انجام نشده است.\nلطفا ابتدا محاسبه را انتخاب نمایید تا اطلاعات ثبت و سپس نمایش داده شود.", "پیام", PMBButtons.OK, PMBIcons.Information);
                        return;
                    }
                    CreateMonthlyColumns();
                    dgrCalculateDaily.ItemsSource = null;
                    dgrCalculateDaily.ItemsSource = mwlst;
                }
                else
                    new PersianMessageBox().Show("لطفا افراد و تاریخ های مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);
            }
        }

        private void BtnExportToExcel_Click(object sender, RoutedEventArgs e)
        {
            // Only forwards the click to the export routine.
            ExportToExcel();
        }

        /// <summary>
        /// Exports the rows currently bound to the grid, using the grid's columns as the sheet
        /// layout. The reversed-range and App.ExpairCheck tests return early.
        /// </summary>
        private void ExportToExcel()
        {
            if (!String.IsNullOrEmpty(pdpBDate.DateString) && !String.IsNullOrEmpty(pdpEDate.DateString) && SelectedPersonnel != null)
            {
                if (pdpEDate.Date < pdpBDate.Date)
                {
                    new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                    return;
                }
                if (App.ExpairCheck(pdpEDate))
                    return;

            }
            else
                new PersianMessageBox().Show("لطفا افراد و تاریخ های مورد نظر را انتخاب نمایید.", "پیام", PMBButtons.OK, PMBIcons.Information);


            // Items.Count counts the rows the view shows, so a filter that hides every row also
            // ends in the no-list message.
            if (dgrCalculateDaily.ItemsSource != null && dgrCalculateDaily.Items.Count != 0)
            {
                if (Daily)
                {
                    // In daily mode the grid is bound to a List<DailyWork_Tbl> by both the
                    // calculate and the display handler, so the as-cast matches.
                    List<DailyWork_Tbl> lst = dgrCalculateDaily.ItemsSource as List<DailyWork_Tbl>;

                    // With the presence-only box checked, ItemsSource is swapped for a copy
                    // holding only rows with AllPresence above 0, so the exporter sees just those;
                    // the full list is put back after the export.
                    if (chxOnlyPresence.IsChecked == true)
                    {
                        dgrCalculateDaily.ItemsSource = lst.Where(r => r.AllPresence > 0).ToList();
                    }

                    // The exporter gets the grid's current columns, so the sheet uses the same
                    // headers and fields as the screen. An exception from GenerateReport is logged
                    // without stopping the fallback below.
                    ExportToExcel<DailyWork_Tbl, List<DailyWork_Tbl>> epExcel = new ExportToExcel<DailyWork_Tbl, List<DailyWork_Tbl>>(dgrCalculateDaily.ItemsSource as List<DailyWork_Tbl>, dgrCalculateDaily.Columns);
                    try
                    {
                        epExcel.GenerateReport();
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorHandle(ex, false);
                    }
                    // When the first exporter reports no result, ExportToExcel2.ExportToExcl is
                    // tried on the grid itself, and its return value decides which message
                    // appears.
                    if(!epExcel.Result)
                        if (ExportToExcel2.ExportToExcl<DailyWork_Tbl>(dgrCalculateDaily) == RertunValues.SuccessOpration)
                        {
                            new PersianMessageBox().Show("عملیات با موفقیت انجام شد", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        }
                        else
                        {
                            new PersianMessageBox().Show("عملیات با موفقیت انجام نشد", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }

                    if (chxOnlyPresence.IsChecked == true)
                        dgrCalculateDaily.ItemsSource = lst;
                }
                else
                {
                    // Monthly export has no presence-only swap; the grid's monthly list is passed
                    // as it is, with the same fallback.
                    ExportToExcel<MonthlyWork_Tbl, List<MonthlyWork_Tbl>> epExcel = new ExportToExcel<MonthlyWork_Tbl, List<MonthlyWork_Tbl>>(dgrCalculateDaily.ItemsSource as List<MonthlyWork_Tbl>, dgrCalculateDaily.Columns);
                    try
                    {
                        epExcel.GenerateReport();
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.ErrorHandle(ex,false);
                    }
                    if (!epExcel.Result)
                        if (ExportToExcel2.ExportToExcl<MonthlyWork_Tbl>(dgrCalculateDaily) == RertunValues.SuccessOpration)
                        {
                            new PersianMessageBox().Show("عملیات با موفقیت انجام شد", "پیام", PMBButtons.OK, PMBIcons.Notification);
                        }
                        else
                        {
                            new PersianMessageBox().Show("عملیات با موفقیت انجام نشد", "خطا", PMBButtons.OK, PMBIcons.Error);
                        }
                }
            }
            else
                new PersianMessageBox().Show("لیستی برای نمایش وجود ندارد.", "پیام", PMBButtons.OK, PMBIcons.Information);
        }

        /// <summary>
        /// Rebuilds the daily grid columns from scratch. With presence-only checked there are seven
        /// columns ending with AllPresenceHour; otherwise the full set of durations, permission
        /// times and status is shown. Binding paths must match DailyWork_Tbl property names, and
        /// the export reuses these columns.
        /// </summary>
        public void CreateDailyColumns()
        {
            if (chxOnlyPresence.IsChecked == true)
            {
                dgrCalculateDaily.Columns.Clear();
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "نام و نام خانوادگی", Binding = new System.Windows.Data.Binding("PersonnelName"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "تاریخ", Binding = new System.Windows.Data.Binding("WorkDate"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "روز", Binding = new System.Windows.Data.Binding("DayName"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اولین ورود", Binding = new System.Windows.Data.Binding("FirstEnter"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "آخرین خروج", Binding = new System.Windows.Data.Binding("LastExit"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "ورود خروج ها", Binding = new System.Windows.Data.Binding("IOText"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "میزان حضور", Binding = new System.Windows.Data.Binding("AllPresenceHour"), IsReadOnly = true });
            }
            else
            {
                dgrCalculateDaily.Columns.Clear();
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "نام و نام خانوادگی", Binding = new System.Windows.Data.Binding("PersonnelName"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "تاریخ", Binding = new System.Windows.Data.Binding("WorkDate"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "روز", Binding = new System.Windows.Data.Binding("DayName"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اولین ورود", Binding = new System.Windows.Data.Binding("FirstEnter"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "آخرین خروج", Binding = new System.Windows.Data.Binding("LastExit"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "ورود خروج ها", Binding = new System.Windows.Data.Binding("IOText"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "حضور موظفی", Binding = new System.Windows.Data.Binding("PresenceHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "حضور مطلق", Binding = new System.Windows.Data.Binding("AllPresenceHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "تاخیر", Binding = new System.Windows.Data.Binding("DelayHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "تعجیل", Binding = new System.Windows.Data.Binding("HurryHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اضافه کاری مجاز", Binding = new System.Windows.Data.Binding("OvertimeAllowHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اضافه کاری غیرمجاز", Binding = new System.Windows.Data.Binding("OvertimeNotAllowHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "خروج غیرمجاز", Binding = new System.Windows.Data.Binding("NotAllowExitHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "کسر کار", Binding = new System.Windows.Data.Binding("LowtimeHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اضافه کاری روز تعطیل", Binding = new System.Windows.Data.Binding("OvertimeHolidayHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "مجوز مرخصی", Binding = new System.Windows.Data.Binding("PerLeaveTime"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "مجوز ماموریت", Binding = new System.Windows.Data.Binding("PerMissionTime"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "مجوز اضافه کاری", Binding = new System.Windows.Data.Binding("PerOverTime"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "وضعیت", Binding = new System.Windows.Data.Binding("StatusName"), IsReadOnly = true });
            }
        }
        /// <summary>
        /// Does the same for monthly rows, which have no date, day or punch columns; presence-only
        /// leaves just the name and AllPresenceHour.
        /// </summary>
        public void CreateMonthlyColumns()
        {
            if (chxOnlyPresence.IsChecked == true)
            {
                dgrCalculateDaily.Columns.Clear();
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "نام و نام خانوادگی", Binding = new System.Windows.Data.Binding("PersonnelName"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "میزان حضور", Binding = new System.Windows.Data.Binding("AllPresenceHour"), IsReadOnly = true });
            }
            else
            {
                dgrCalculateDaily.Columns.Clear();
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "نام و نام خانوادگی", Binding = new System.Windows.Data.Binding("PersonnelName"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "حضور موظفی", Binding = new System.Windows.Data.Binding("PresenceHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "حضور مطلق", Binding = new System.Windows.Data.Binding("AllPresenceHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "تاخیر", Binding = new System.Windows.Data.Binding("DelayHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "تعجیل", Binding = new System.Windows.Data.Binding("HurryHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اضافه کاری مجاز", Binding = new System.Windows.Data.Binding("OvertimeAllowHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اضافه کاری غیرمجاز", Binding = new System.Windows.Data.Binding("OvertimeNotAllowHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "خروج غیرمجاز", Binding = new System.Windows.Data.Binding("NotAllowExitHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "کسر کار", Binding = new System.Windows.Data.Binding("LowtimeHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "اضافه کاری روز تعطیل", Binding = new System.Windows.Data.Binding("OvertimeHolidayHour"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "مجوز مرخصی", Binding = new System.Windows.Data.Binding("PerLeaveTime"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "مجوز ماموریت", Binding = new System.Windows.Data.Binding("PerMissionTime"), IsReadOnly = true });
                dgrCalculateDaily.Columns.Add(new System.Windows.Controls.DataGridTextColumn { Header = "مجوز اضافه کاری", Binding = new System.Windows.Data.Binding("PerOverTime"), IsReadOnly = true });
            }
        }

        /// <summary>
        /// Scores one punch pair against its shift and books minutes on res. The first chain places
        /// BTime in a band: before BeforeTime, before FEnter, at or after AfterTime, or between
        /// SExit and AfterTime. Time outside the shift is allowed overtime as far as BeforeTime or
        /// AfterTime and not allowed beyond them. enter is set when the pair began before FEnter
        /// and lasted past it. The second part books presence and shortfall inside the shift, with
        /// preitem and nexitem deciding whether a gap is delay, hurry or unauthorized exit.
        /// </summary>
        void CheckIO(DailyWork_Tbl res, IOShift item, IOShift preitem, IOShift nexitem, List<Absence> absences, List<NAOvertime> naovers)
        {
            bool enter = false;

            // Example: with BeforeTime 07:30, FEnter 08:00 and a pair from 07:00 to 16:00, 30
            // minutes are allowed, 07:00 to 07:30 is 30 minutes not allowed, and enter becomes
            // true.
            if (item.BTime < item.BeforeTime)
            {
                if (item.ETime > item.FEnter)
                {
                    res.OvertimeAllow += (int)item.FEnter.Subtract(item.BeforeTime).TotalMinutes;
                    CalculateNotAllowOvertime(item.BTime, item.BeforeTime, res, naovers);
                    enter = true;
                }
                else
                {
                    // The pair ended before the shift started. Only the part after BeforeTime is
                    // allowed; if the whole pair ended by BeforeTime, all of it is not allowed.
                    if (item.ETime > item.BeforeTime)
                    {
                        res.OvertimeAllow += (int)item.ETime.Subtract(item.BeforeTime).TotalMinutes;
                        CalculateNotAllowOvertime(item.BTime, item.BeforeTime, res, naovers);
                    }
                    else
                    {
                        CalculateNotAllowOvertime(item.BTime, item.ETime, res, naovers);
                    }
                }
                // A pair that ended before FEnter with no later pair means the person was never in
                // during the shift, so the whole shift is booked as unauthorized exit.
                if (nexitem == null && !enter)
                {
                    if (item.IsRestTime)
                        CalculateAbsence(item.FEnter, item.SExit, res, absences, AbsenceType.NotAllowExit, item.RestTime);
                    else
                    {
                        CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                        CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                    }
                }
            }
            else if (item.BTime < item.FEnter)
            {
                // Entered between BeforeTime and FEnter: every minute up to FEnter, or up to ETime
                // if the pair ended first, is allowed overtime.
                if (item.ETime > item.FEnter)
                {
                    res.OvertimeAllow += (int)item.FEnter.Subtract(item.BTime).TotalMinutes;
                    enter = true;
                }

                else
                {
                    res.OvertimeAllow += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
                }

                if (nexitem == null && !enter)
                {
                    if (item.IsRestTime)
                        CalculateAbsence(item.FEnter, item.SExit, res, absences, AbsenceType.NotAllowExit, item.RestTime);
                    else
                    {
                        CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                        CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                    }
                }
            }
            else if (item.BTime >= item.AfterTime)
            {
                // Entered at or after AfterTime: the whole pair is not-allowed overtime. If it is
                // the day's first pair, the shift itself was missed and is booked as unauthorized
                // exit.
                CalculateNotAllowOvertime(item.BTime, item.ETime, res, naovers);
                if (preitem == null)
                {
                    if (item.IsRestTime)
                        CalculateAbsence(item.FEnter, item.SExit, res, absences, AbsenceType.NotAllowExit, item.RestTime);
                    else
                    {
                        CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                        CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                    }
                }
            }
            else if (item.BTime >= item.SExit)
            {
                // Entered between SExit and AfterTime: allowed up to AfterTime, not allowed past
                // it. Example: with SExit 16:00 and AfterTime 18:00, a pair from 17:00 to 19:00
                // gives 60 allowed and 60 not-allowed minutes.
                if (item.ETime <= item.AfterTime)
                {
                    res.OvertimeAllow += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
                }
                else
                {
                    res.OvertimeAllow += (int)item.AfterTime.Subtract(item.BTime).TotalMinutes;
                    CalculateNotAllowOvertime(item.AfterTime, item.ETime, res, naovers);
                }
                if (preitem == null)
                {
                    if (item.IsRestTime)
                        CalculateAbsence(item.FEnter, item.SExit, res, absences, AbsenceType.NotAllowExit, item.RestTime);
                    else
                    {
                        CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                        CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                    }
                }
            }

            // In-shift booking. It is reached when the entry falls inside the shift span, or when
            // the pair straddled FEnter, in which case presence is measured from FEnter.
            if ((item.BTime >= item.FEnter && item.BTime < item.SExit) || enter)
            {
                // A rest-time shift is treated as one span from FEnter to SExit, with no gap
                // between FExit and SEnter.
                if (item.IsRestTime)
                {
                    // Delay is booked only for the day's first entry, or when the previous pair
                    // ended by FEnter. It is never booked when enter is set, because the person
                    // was already in at FEnter.
                    if (preitem == null || preitem.ETime <= item.FEnter)
                        if (!enter)
                            CalculateAbsence(item.FEnter, item.BTime, res, absences, AbsenceType.Delay);

                    // Example: a single pair on a shift from 08:00 to 16:00, entering at 08:20 and
                    // leaving at 15:30, gives Delay 20, Presence 430 and Hurry 30. Had a later
                    // pair started at 15:45, those 15 minutes would be unauthorized exit instead
                    // of hurry.
                    if (item.ETime <= item.SExit)
                    {
                        if (enter)
                            res.Presence += (int)item.ETime.Subtract(item.FEnter).TotalMinutes;
                        else
                            res.Presence += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
                        if (nexitem == null || nexitem.BTime >= item.SExit)
                            CalculateAbsence(item.ETime, item.SExit, res, absences, AbsenceType.Hurry);
                        else
                            CalculateAbsence(item.ETime, nexitem.BTime, res, absences, AbsenceType.NotAllowExit);
                    }
                    else
                    {
                        // Stayed past SExit: presence stops at SExit, and the time after it is
                        // split at AfterTime into allowed and not-allowed overtime.
                        if (enter)
                            res.Presence += (int)item.SExit.Subtract(item.FEnter).TotalMinutes;
                        else
                            res.Presence += (int)item.SExit.Subtract(item.BTime).TotalMinutes;
                        if (item.ETime <= item.AfterTime)
                        {
                            res.OvertimeAllow += (int)item.ETime.Subtract(item.SExit).TotalMinutes;
                        }
                        else
                        {
                            res.OvertimeAllow += (int)item.AfterTime.Subtract(item.SExit).TotalMinutes;
                            CalculateNotAllowOvertime(item.AfterTime, item.ETime, res, naovers);
                        }
                    }
                }
                else
                {
                    // Split shift, with the entry in the first block.
                    if (item.BTime < item.FExit)
                    {
                        if (preitem == null || preitem.ETime <= item.FEnter)
                            if (!enter)
                                CalculateAbsence(item.FEnter, item.BTime, res, absences, AbsenceType.Delay);
                        // Left within the first block. With no later pair, the rest of the block
                        // is hurry and the whole second block is unauthorized exit; a later pair
                        // that starts inside the block turns the gap into unauthorized exit.
                        if (item.ETime <= item.FExit)
                        {
                            if (nexitem == null)
                            {
                                CalculateAbsence(item.ETime, item.FExit, res, absences, AbsenceType.Hurry);
                                CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                            }
                            else
                            {
                                if (nexitem.BTime >= item.FExit)
                                    CalculateAbsence(item.ETime, item.FExit, res, absences, AbsenceType.Hurry);
                                else
                                    CalculateAbsence(item.ETime, nexitem.BTime, res, absences, AbsenceType.NotAllowExit);
                            }
                            if (enter)
                                res.Presence += (int)item.ETime.Subtract(item.FEnter).TotalMinutes;
                            else
                                res.Presence += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
                        }
                        else
                        {
                            // Left during the break between FExit and SEnter: the break minutes
                            // are allowed overtime, presence stops at FExit, and a day with no
                            // later pair loses the second block as unauthorized exit.
                            if (item.ETime <= item.SEnter)
                            {
                                res.OvertimeAllow += (int)item.ETime.Subtract(item.FExit).TotalMinutes;
                                if (enter) res.Presence += (int)item.FExit.Subtract(item.FEnter).TotalMinutes; else res.Presence += (int)item.FExit.Subtract(item.BTime).TotalMinutes;
                                if (nexitem == null)
                                    CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                            }
                            else
                            {
                                // Worked through the break into the second block: the break itself
                                // is booked as not-allowed overtime, and presence covers both
                                // worked parts up to ETime.
                                if (item.ETime <= item.SExit)
                                {
                                    CalculateNotAllowOvertime(item.FExit, item.SEnter, res, naovers);
                                    if (enter) res.Presence += (int)(item.FExit.Subtract(item.FEnter).TotalMinutes + item.ETime.Subtract(item.SEnter).TotalMinutes); else res.Presence += (int)(item.FExit.Subtract(item.BTime).TotalMinutes + item.ETime.Subtract(item.SEnter).TotalMinutes);
                                    if (nexitem == null || nexitem.BTime >= item.SExit)
                                        CalculateAbsence(item.ETime, item.SExit, res, absences, AbsenceType.Hurry);
                                    else
                                        CalculateAbsence(item.ETime, nexitem.BTime, res, absences, AbsenceType.NotAllowExit);
                                }
                                else
                                {
                                    // Stayed past SExit: both blocks count fully as presence, and
                                    // the overtime after SExit is allowed up to AfterTime and not
                                    // allowed beyond it.
                                    if (item.ETime <= item.AfterTime)
                                    {
                                        CalculateNotAllowOvertime(item.FExit, item.SEnter, res, naovers);
                                        if (enter) res.Presence += (int)(item.FExit.Subtract(item.FEnter).TotalMinutes + item.SExit.Subtract(item.SEnter).TotalMinutes); else res.Presence += (int)(item.FExit.Subtract(item.BTime).TotalMinutes + item.SExit.Subtract(item.SEnter).TotalMinutes);
                                        res.OvertimeAllow += (int)item.ETime.Subtract(item.SExit).TotalMinutes;
                                    }
                                    else
                                    {
                                        CalculateNotAllowOvertime(item.FExit, item.SEnter, res, naovers);
                                        CalculateNotAllowOvertime(item.AfterTime, item.ETime, res, naovers);
                                        if (enter) res.Presence += (int)(item.FExit.Subtract(item.FEnter).TotalMinutes + item.SExit.Subtract(item.SEnter).TotalMinutes); else res.Presence += (int)(item.FExit.Subtract(item.BTime).TotalMinutes + item.SExit.Subtract(item.SEnter).TotalMinutes);
                                        res.OvertimeAllow += (int)item.AfterTime.Subtract(item.SExit).TotalMinutes;

                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Entered during the break. With no previous pair, the first block was
                        // missed entirely; minutes before SEnter are allowed overtime, and
                        // presence starts at SEnter.
                        if (item.BTime < item.SEnter)
                        {
                            if (preitem == null)
                                CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                            if (item.ETime <= item.SEnter)
                            {
                                res.OvertimeAllow += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
                                if (nexitem == null)
                                    CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                            }
                            else
                            {
                                if (item.ETime <= item.SExit)
                                {
                                    res.OvertimeAllow += (int)item.SEnter.Subtract(item.BTime).TotalMinutes;
                                    if (nexitem == null || nexitem.BTime >= item.SExit)
                                        CalculateAbsence(item.ETime, item.SExit, res, absences, AbsenceType.Hurry);
                                    else
                                        CalculateAbsence(item.ETime, nexitem.BTime, res, absences, AbsenceType.NotAllowExit);
                                    res.Presence += (int)item.ETime.Subtract(item.SEnter).TotalMinutes;
                                }
                                else
                                {
                                    if (item.ETime <= item.AfterTime)
                                    {
                                        res.OvertimeAllow += (int)(item.SEnter.Subtract(item.BTime).TotalMinutes + item.ETime.Subtract(item.SExit).TotalMinutes);
                                        res.Presence += (int)item.SExit.Subtract(item.SEnter).TotalMinutes;
                                    }
                                    else
                                    {
                                        res.OvertimeAllow += (int)item.SEnter.Subtract(item.BTime).TotalMinutes;
                                        CalculateNotAllowOvertime(item.AfterTime, item.ETime, res, naovers);
                                        res.Presence += (int)item.SExit.Subtract(item.SEnter).TotalMinutes;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Entered within the second block. Delay counts from SEnter; with no
                            // previous pair the first block is also unauthorized exit, and with
                            // one, delay counts only when the previous pair ended by SEnter.
                            if (item.BTime < item.SExit)
                            {
                                if (preitem == null)
                                {
                                    CalculateAbsence(item.SEnter, item.BTime, res, absences, AbsenceType.Delay);
                                    CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                                }
                                else
                                {
                                    if (preitem.ETime <= item.SEnter)
                                        CalculateAbsence(item.SEnter, item.BTime, res, absences, AbsenceType.Delay);
                                }
                                if (item.ETime <= item.SExit)
                                {
                                    if (nexitem == null || nexitem.BTime >= item.SExit)
                                        CalculateAbsence(item.ETime, item.SExit, res, absences, AbsenceType.Hurry);
                                    else
                                        CalculateAbsence(item.ETime, nexitem.BTime, res, absences, AbsenceType.NotAllowExit);
                                    res.Presence += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
                                }
                                else
                                {
                                    if (item.ETime <= item.AfterTime)
                                    {
                                        res.Presence += (int)item.SExit.Subtract(item.BTime).TotalMinutes;
                                        res.OvertimeAllow += (int)item.ETime.Subtract(item.SExit).TotalMinutes;
                                    }
                                    else
                                    {
                                        res.Presence += (int)item.SExit.Subtract(item.BTime).TotalMinutes;
                                        res.OvertimeAllow += (int)item.AfterTime.Subtract(item.SExit).TotalMinutes;
                                        CalculateNotAllowOvertime(item.AfterTime, item.ETime, res, naovers);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // AllPresence gains the full length of the pair however it was classified, so it can
            // differ from Presence.
            res.AllPresence += (int)item.ETime.Subtract(item.BTime).TotalMinutes;
        }
        /// <summary>
        /// Books shift time for a pair with no exit. With no previous pair, or an entry before
        /// FEnter, the first block (or the whole span of a rest-time shift) is unauthorized exit.
        /// Otherwise the time from the entry to the end of its block is unauthorized exit, plus a
        /// delay from that block's start when the previous pair ended before its own FEnter. An
        /// entry at or after SExit books nothing.
        /// </summary>
        void CheckForgetIO(DailyWork_Tbl res, IOShift item, IOShift preitem, List<Absence> absences)
        {
            if (item.IsRestTime)
            {
                if (preitem == null || item.BTime < item.FEnter)
                {
                    CalculateAbsence(item.FEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                }
                else
                {
                    if (item.BTime < item.SExit)
                    {
                        if (preitem.ETime < preitem.FEnter)
                            CalculateAbsence(item.FEnter, item.BTime, res, absences, AbsenceType.Delay);
                        CalculateAbsence(item.BTime, item.SExit, res, absences, AbsenceType.NotAllowExit);
                    }
                }
            }
            else
            {
                if (preitem == null || item.BTime < item.FEnter)
                {
                    CalculateAbsence(item.FEnter, item.FExit, res, absences, AbsenceType.NotAllowExit);
                }
                else
                {
                    if (item.BTime < item.FExit)
                    {
                        if (preitem.ETime < preitem.FEnter)
                            CalculateAbsence(item.FEnter, item.BTime, res, absences, AbsenceType.Delay);
                        CalculateAbsence(item.BTime, item.FExit, res, absences, AbsenceType.NotAllowExit);
                    }
                    else
                    {
                        if (item.BTime < item.SEnter)
                            CalculateAbsence(item.SEnter, item.SExit, res, absences, AbsenceType.NotAllowExit);
                        else
                        {
                            if (item.BTime < item.SExit)
                            {
                                if (preitem.ETime < preitem.FEnter)
                                    CalculateAbsence(item.SEnter, item.BTime, res, absences, AbsenceType.Delay);
                                CalculateAbsence(item.BTime, item.SExit, res, absences, AbsenceType.NotAllowExit);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Kinds of shortfall. CalculateAbsence adds Delay and Hurry to their own totals and both
        /// NotAllowExit and Absent to NotAllowExit; only the no-punch branch books Absent.
        /// </summary>
        public enum AbsenceType { Delay = 0, Hurry = 1, NotAllowExit = 2, Absent = 3 }
        /// <summary>
        /// One punch pair joined with the shift of its day. BTime and ETime are the punches, at
        /// year 1 when missing; FEnter to SExit are the shift's blocks; BeforeTime and AfterTime
        /// bound allowed overtime; RestTime is in minutes. TotalAbsence is what CheckAbsence
        /// credits as PLT or PMT for a permission with LMType 2.
        /// </summary>
        public class IOShift
        {
            public int PersonnelID { get; set; }
            public int WorkCalendarID { get; set; }
            public DateTime Date { get; set; }
            public DateTime BTime { get; set; }
            public DateTime ETime { get; set; }
            public DateTime FEnter { get; set; }
            public DateTime FExit { get; set; }
            public DateTime SEnter { get; set; }
            public DateTime SExit { get; set; }
            public DateTime BeforeTime { get; set; }
            public DateTime AfterTime { get; set; }
            public int RestTime { get; set; }
            public bool IsRestTime { get; set; }
            public bool IsHoliday { get; set; }
            public int TotalAbsence { get; set; }
        }
        /// <summary>
        /// A booked shortfall span with its length in minutes, kept so that overlapping permissions
        /// can cancel it later.
        /// </summary>
        public class Absence
        {
            public int Duration;
            public DateTime BTime;
            public DateTime ETime;
            public AbsenceType Type;

            public Absence(int d, DateTime bt, DateTime et, AbsenceType t)
            {
                Type = t;
                BTime = bt;
                ETime = et;
                Duration = d;
            }
        }
        /// <summary>
        /// A booked span of not-allowed overtime, kept for matching against overtime permissions.
        /// </summary>
        public class NAOvertime
        {
            public int Duration;
            public DateTime BTime;
            public DateTime ETime;

            public NAOvertime(int d, DateTime bt, DateTime et)
            {
                BTime = bt;
                ETime = et;
                Duration = d;
            }
        }
        /// <summary>
        /// Adds the whole minutes from bt to et to the total for type and records the span; zero or
        /// negative lengths book nothing. Absent goes into NotAllowExit less rt. Example: 15:30 to
        /// 16:00 booked as Hurry adds 30 to Hurry and one Absence of 30.
        /// </summary>
        public void CalculateAbsence(DateTime bt, DateTime et, DailyWork_Tbl res, List<Absence> absences, AbsenceType type, int rt = 0)
        {
            // The cast truncates, so seconds are dropped.
            int dur = (int)et.Subtract(bt).TotalMinutes;
            if (dur > 0)
            {
                switch (type)
                {
                    case AbsenceType.Delay:
                        res.Delay += dur;
                        break;
                    case AbsenceType.Hurry:
                        res.Hurry += dur;
                        break;
                    case AbsenceType.NotAllowExit:
                        res.NotAllowExit += dur;
                        break;
                    case AbsenceType.Absent:
                        res.NotAllowExit += (dur - rt);
                        break;
                }

                absences.Add(new Absence(dur, bt, et, type));
            }
        }
        /// <summary>
        /// Books not-allowed overtime the same way. Example: 18:00 to 19:15 adds 75 to
        /// OvertimeNotAllow and records one span of 75.
        /// </summary>
        public void CalculateNotAllowOvertime(DateTime bt, DateTime et, DailyWork_Tbl res, List<NAOvertime> naovers)
        {
            int dur = (int)et.Subtract(bt).TotalMinutes;
            if (dur > 0)
            {
                res.OvertimeNotAllow += dur;
                naovers.Add(new NAOvertime(dur, bt, et));
            }
        }
        /// <summary>
        /// Cancels booked shortfall with the person's leave or mission permissions whose date range
        /// covers the day. A permission with LMType 2 overrides the day: PLT or PMT becomes
        /// TotalAbsence and the status changes. Otherwise, each permission whose times overlap a
        /// span reduces that span's total by the smaller of the span's length and the permission's
        /// TimeDuration. The permission's full length is then added to PLT or PMT.
        /// </summary>
        public void CheckAbsence(DateTime date, List<Absence> absences, DailyWork_Tbl dw, List<Permission_Tbl> lmList, int TotalAbsence)
        {
            if (absences.Count == 0)
                return;
            // Between, from DateTimeUtils, decides whether the day falls in the permission's date
            // range; other people's permissions are dropped here.
            List<Permission_Tbl> lps = lmList.Where(r => r.PersonnelID == dw.PersonnelID && Between(date, r.BDate, r.EDate)).ToList();
            if (lps.Count == 0)
                return;

            Permission_Tbl ap = lps.Where(r => r.LMType == 2).FirstOrDefault();

            if (ap != null)
            {
                // The first span is Absent only on a day without punches, since only that branch
                // books Absent, so only such a day has NotAllowExit cleared.
                if (absences[0].Type == AbsenceType.Absent)
                    dw.NotAllowExit = 0;
                if (ap.Type == 0)
                {
                    dw.PLT = TotalAbsence;
                    dw.StatusEnum = DailyWorkStatus.Leave;
                    return;
                }
                if (ap.Type == 1)
                {
                    dw.PMT = TotalAbsence;
                    dw.StatusEnum = DailyWorkStatus.Mission;
                    return;
                }
            }
            else
            {
                // On a no-punch day, each matching permission also sets the status to Leave or
                // Mission.
                if (absences[0].Type == AbsenceType.Absent)
                {
                    if (lps.Count > 0)
                    {
                        foreach (Absence abs in absences)
                        {
                            foreach (Permission_Tbl per in lps)
                            {
                                if (TimeOverlap(abs.BTime, abs.ETime, per.BTime, per.ETime) >= 0)
                                {
                                    int tempdur = per.TimeDuration;
                                    // Example: a 20-minute delay with an overlapping permission
                                    // whose TimeDuration is 60 takes 20 off Delay, while PLT gains
                                    // the permission's full length from BTime to ETime.
                                    int dur = abs.Duration <= tempdur ? abs.Duration : tempdur;
                                    if (per.Type == 0)
                                    {
                                        dw.PLT += (int)per.ETime.Subtract(per.BTime).TotalMinutes;
                                        dw.StatusEnum = DailyWorkStatus.Leave;
                                    }
                                    else if (per.Type == 1)
                                    {
                                        dw.PMT += (int)per.ETime.Subtract(per.BTime).TotalMinutes;
                                        dw.StatusEnum = DailyWorkStatus.Mission;
                                    }

                                    dw.NotAllowExit -= dur;
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (Absence abs in absences)
                    {
                        foreach (Permission_Tbl per in lps)
                        {
                            if (TimeOverlap(abs.BTime, abs.ETime, per.BTime, per.ETime) >= 0)
                            {
                                int tempdur = per.TimeDuration;
                                int dur = abs.Duration <= tempdur ? abs.Duration : tempdur;
                                if (per.Type == 0)
                                {
                                    dw.PLT += (int)per.ETime.Subtract(per.BTime).TotalMinutes;
                                }
                                else if (per.Type == 1)
                                {
                                    dw.PMT += (int)per.ETime.Subtract(per.BTime).TotalMinutes;
                                }

                                // Absent spans never reach this branch, so no case handles them.
                                switch (abs.Type)
                                {
                                    case AbsenceType.Delay:
                                        dw.Delay -= dur;
                                        break;
                                    case AbsenceType.Hurry:
                                        dw.Hurry -= dur;
                                        break;
                                    case AbsenceType.NotAllowExit:
                                        dw.NotAllowExit -= dur;
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Does the same for overtime. A Type 2 permission that covers the day and overlaps a
        /// not-allowed span moves the smaller of the span's length and its TimeDuration from
        /// OvertimeNotAllow to OvertimeAllow, and adds its full length to POT. Example: 75
        /// not-allowed minutes against a TimeDuration of 60 move 60 minutes.
        /// </summary>
        public void CheckNotAllowOvertime(DateTime date, List<NAOvertime> naovers, DailyWork_Tbl dw, List<Permission_Tbl> overList)
        {
            if (naovers.Count == 0)
                return;
            List<Permission_Tbl> lps = overList.Where(r => r.PersonnelID == dw.PersonnelID && Between(date, r.BDate, r.EDate)).ToList();
            if (lps.Count == 0)
                return;

            foreach (NAOvertime naov in naovers)
            {
                foreach (Permission_Tbl per in lps)
                {
                    if (TimeOverlap(naov.BTime, naov.ETime, per.BTime, per.ETime) >= 0)
                    {
                        dw.POT += (int)per.ETime.Subtract(per.BTime).TotalMinutes;
                        int tempdur = per.TimeDuration;
                        int dur = naov.Duration <= tempdur ? naov.Duration : tempdur;
                        dw.OvertimeNotAllow -= dur;
                        dw.OvertimeAllow += dur;
                    }
                }
            }
        }

        /// <summary>
        /// Fills an empty end date with the last day of the start date's Persian month, with month
        /// and day padded to two digits; an end date already chosen is left alone.
        /// </summary>
        private void PdpBDate_SelectedDateChange(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(pdpEDate.DateString))
            {
                int year = PersianDate.GetYear(pdpBDate.Date);
                int month = PersianDate.GetMonth(pdpBDate.Date);
                int lastday = PersianDate.GetLastDayOfMonth(year, month);
                pdpEDate.DateString = year.ToString() + "/" + month.ToString().PadLeft(2, '0') + "/" + lastday.ToString().PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Applies the constructor dates once the pickers exist; in monthly mode only the title
        /// changes here, and everything else follows from Daily.
        /// </summary>
        private void BelroroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!String.IsNullOrEmpty(bdate))
                pdpBDate.DateString = bdate;
            if (!String.IsNullOrEmpty(edate))
                pdpEDate.DateString = edate;
            if (!Daily)
                Title = "گزارش و محاسبات ماهانه";
        }

        /// <summary>
        /// Rebuilds the columns for the checkbox state. In daily mode it also filters the view to
        /// rows with AllPresence above 0, or removes that filter; monthly rows are only narrowed to
        /// name and presence.
        /// </summary>
        private void ChxOnlyPresence_Click(object sender, RoutedEventArgs e)
        {
            if (Daily)
            {
                CreateDailyColumns();
                if (chxOnlyPresence.IsChecked == true)
                {
                    dgrCalculateDaily.Items.Filter += r => (r as DailyWork_Tbl).AllPresence > 0;
                }
                else
                {
                    dgrCalculateDaily.Items.Filter = null;
                }
            }
            else
                CreateMonthlyColumns();
        }
    }
}

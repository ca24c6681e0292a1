/*
 * A window that imports attendance punches from a device export file for a Shamsi date range and
 * stores them as paired in/out records. The file-type combo sets DeviceType, and the load button
 * then converts the picker dates to FDate and EDate and rebuilds dtCol through SetColumns.
 * SetColumns must run before SetData, which turns each line into a row by that type's format;
 * CheckedDate then filters each row by range, drops near-repeat punches through preRec and
 * collects the rest in IODataLst. RegisterAttendanceToIOInfoTbl pairs each person's punches by
 * day, and the load replaces the stored records for the range with the new pairs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BelroroUtils;
using BraveDor.Model;
using BraveDor.Sources;

namespace BraveDor.Windows
{
    /// <summary>
    /// Interaction logic for OpenFileFrm.xaml
    /// </summary>
    public partial class OpenFileFrm : BelroroWindow
    {
        /// <summary>
        /// Gregorian bounds of the chosen range, set by BtnLoad_Click from the pickers before any
        /// line is read and compared against in CheckedDate.
        /// </summary>
        DateTime FDate;
        DateTime EDate;
        /// <summary>
        /// Last accepted punch, which CheckedDate compares each new one with; it starts as card 0
        /// on 1300/01/01 and carries over between loads.
        /// </summary>
        Attendance_Tbl preRec = new Attendance_Tbl() { ADate = "1300/01/01", ATime = "12:00", CardNo = 0 };
        /// <summary>
        /// Punches kept by CheckedDate in file order; RegisterAttendanceToIOInfoTbl pairs them.
        /// </summary>
        List<Attendance_Tbl> IODataLst = new List<Attendance_Tbl>();
        /// <summary>
        /// Constructor arguments, applied to the pickers and the path box when the window loads.
        /// </summary>
        string bd, ed, filePath;
        string[] strcard;

        /// <summary>
        /// Filled by the constructor's queued work and shared with IOInfo_Tbl.PersonnelList; each
        /// person's PersonnelCode is matched against a punch's CardNo.
        /// </summary>
        List<Personnel_Tbl> PersonnelList;
        /// <summary>
        /// Row template for SetData, rebuilt by SetColumns on every load.
        /// </summary>
        DataTable dtCol = null;

        /// <summary>
        /// Tag of the selected file-type item; -1 until a selection is made.
        /// </summary>
        int DeviceType = -1;

        public class IODisplay
        {
            public string SearchName { get; set; }
            public string IODate { get; set; }
            public string BeginTime { get; set; }
            public string EndTime { get; set; }
        }

        public OpenFileFrm(string bDate = "", string eDate = "", string path = "")
        {
            bd = bDate;
            ed = eDate;
            filePath = path;
            InitializeComponent();

            // Queued at Background priority, so this runs after the constructor returns;
            // PersonnelList stays unset until it does.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    PersonnelList = Personnel_Tbl.SelectAll();
                    IOInfo_Tbl.PersonnelList = PersonnelList;

                    // Each file-type item whose menu name is not in the active MenuList is
                    // disabled, so it cannot be chosen.
                    if (!App.ActiveResult.headerSerialResult.MenuList.Contains("FK_Device"))
                        cbiFK.IsEnabled = false;

                    if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_Timax_Device"))
                        cbiZenlazaTimax.IsEnabled = false;

                    if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FP_Device"))
                        cbiZenlazaFP.IsEnabled = false;


                    if (!App.ActiveResult.headerSerialResult.MenuList.Contains("Zenlaza_FD_Device"))
                        cbiZenlazaFD.IsEnabled = false;

                }
                catch (Exception ex)
                {
                    // A failure here is reported and leaves any later menu checks undone.
                    ErrorHandler.ErrorHandle(ex, true);
                }

            }));
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void BtnCan_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Configure open file dialog box
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
                // The dialog warns if the typed path does not exist and puts the current directory
                // back after closing.
                dlg.CheckPathExists = true;
                dlg.RestoreDirectory = true;

                // Show open file dialog box
                Nullable<System.Windows.Forms.DialogResult> result = dlg.ShowDialog();
                // Process open file dialog box results
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Open document
                    btnLoad.IsEnabled = true;
                    // The load button is enabled only after OK, together with the chosen path.
                    this.tbxAddress.Text = dlg.FileName;        // Get filename
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandleCustomMessage(ex,"انتخاب فایل با موفقیت انجام نشد.");
            }
         
        }

        /// <summary>
        /// Returns false only when the non-9 path throws, after it has reported the error itself;
        /// BtnLoad_Click then stops. Every other row returns true, whether it was kept or skipped.
        /// </summary>
        bool CheckedDate(DataRow inf,string[] strcard)
        {

            if (DeviceType != 9)
            {

                try
                {
                    bool flag = false;
                    string tmp = inf["ADate"].ToString();
                    // Only the date part is read: a date written into the row as a DateTime comes
                    // back as culture text with its time after a space.
                    tmp = tmp.Split(' ')[0];
                    // Rows with no ADate, such as header lines that SetData leaves empty, get this
                    // date. It parses as Gregorian 1900/01/01, so such a row is skipped unless the
                    // range reaches back that far.
                    if (tmp.Split('/').Length != 3) tmp = "1900/01/01";
                    DateTime dt;
                    // A year starting 13, 14 or 15 is read as Shamsi; anything else is parsed as
                    // an en-US Gregorian date and then stored in ADate as Shamsi, so every kept
                    // record has a Shamsi ADate.
                    // Both are written back zero-padded (yyyy/MM/dd), the form the range queries compare.
                    if (tmp[0] == '1' && (tmp[1] == '3' || tmp[1] == '4' || tmp[1] == '5'))
                    {
                        flag = true;
                        dt = PersianDate.ShamsiToMilady(tmp, '/');
                        inf["ADate"] = PersianDate.MiladyToShamsi(dt);
                    }
                    else
                    {
                        dt = DateTime.Parse(tmp, new CultureInfo("en-US"));
                    }
                    // A date before the range returns at once and one after it falls through to
                    // the final return, so neither is kept.
                    if (dt < FDate) return true;

                    if (dt >= FDate && dt <= EDate)
                    {

                        if (!flag) inf["ADate"] = PersianDate.MiladyToShamsi(dt);
                        Attendance_Tbl adb = new Attendance_Tbl
                        {
                            CardNo = int.Parse(inf["CardNo"].ToString()),
                            ADate = inf["ADate"].ToString(),
                            // An "HH : mm" time is read without its spaces, as the HH:mm readers of
                            // Attendance_Tbl and IOInfo_Tbl expect.
                            ATime = inf["ATime"].ToString().Replace(" ", "")
                        };

                        try
                        {
                            // A punch on the same card and date up to one minute after the last
                            // accepted one is dropped. preRec still moves to it, so a chain
                            // collapses to its first punch: 08:00, 08:01 and 08:02 keep only
                            // 08:00, since each gap is one minute.
                            TimeSpan TS = adb.Time.Subtract(preRec.Time);
                            if (adb.CardNo == preRec.CardNo && adb.Date == preRec.Date && TS.TotalMinutes <= 1 && TS.TotalMinutes >= 0)
                            {
                                preRec = adb;
                                return true;
                            }
                            preRec = adb;

                        }
                        catch (Exception ex)
                        {
                            // When the comparison throws, preRec keeps its old value and the punch
                            // is still added below.
                            ErrorHandler.ErrorHandle(ex, true);
                        }
                        // Only punches inside the range, with Shamsi ADate and spaceless ATime,
                        // reach the list.
                        IODataLst.Add(adb);
                    }
                }
                catch (Exception ex)
                {
                    // Resetting the cursor and status here matters because BtnLoad_Click returns
                    // without doing so when this method gives false.
                    this.Cursor = Cursors.Arrow;
                    tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد!";
                    ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات با موفقیت انجام نشد!");
                    return false;
                }
            }
            else
            {
                if(DateTime.Parse(inf["EnterDate"].ToString()) >= FDate && DateTime.Parse(inf["EnterDate"].ToString()) <= EDate)
                {

                }
            }
            return true;
        }

        /// <summary>
        /// Builds an empty table whose column names are the keys SetData writes and CheckedDate
        /// reads; type 9 uses a separate layout.
        /// </summary>
        private void SetColumns()
        {
            if (DeviceType != 9)
            {
                dtCol = new DataTable();
                // Columns added by name alone hold strings, so the ints and DateTimes SetData
                // assigns are stored as their text.
                dtCol.Columns.Add("CardNo");
                dtCol.Columns.Add("ATime");
                dtCol.Columns.Add("ADate");
                dtCol.Columns.Add("cardkhanno");
                dtCol.Columns.Add("Type");
            }
            else
            {
                dtCol = new DataTable();
                dtCol.Columns.Add("Aversion");
                dtCol.Columns.Add("PersonnelID");
                dtCol.Columns.Add("CardNo");
                dtCol.Columns.Add("EnterDate");
                dtCol.Columns.Add("EnterTime");
                dtCol.Columns.Add("ExitDate");
                dtCol.Columns.Add("ExitTime");
                dtCol.Columns.Add("UserID");
            }
        }

        /// <summary>
        /// Validates the inputs, parses and filters every line, pairs the kept punches and replaces
        /// the stored records for the range; any stage that fails resets the cursor and stops.
        /// </summary>
        private void BtnLoad_Click(object sender, RoutedEventArgs e)
        {
            #region Validation

            if (PersonnelList.Count == 0)
            {
                new PersianMessageBox().Show("هیچ پرسنلی ثبت نشده است. برای شروع حداقل یک پرسنل باید ثبت شده باشد.", "اخطار", PMBButtons.OK, PMBIcons.Error);
                return;
            }

            // Index 0 of the file-type list counts as no selection.
            if (cbxFileType.SelectedIndex == -1 || cbxFileType.SelectedIndex == 0)
            {
                new PersianMessageBox().Show("لطفا نوع فایل مورد نظر را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            if (string.IsNullOrEmpty(tbxAddress.Text))
            {
                new PersianMessageBox().Show("لطفا فایل مورد نظر را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            if (string.IsNullOrEmpty(dpkBDate.DateString) || string.IsNullOrEmpty(dpkEDate.DateString))
            {
                new PersianMessageBox().Show("لطفا بازه زمانی مورد نظر را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            if (dpkEDate.Date < dpkBDate.Date)
            {
                new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            // A true result from App.ExpairCheck on the end date stops the load before anything is
            // read.
            if (App.ExpairCheck(dpkEDate))
                return;

            #endregion

            this.Cursor = Cursors.Wait;

            GC.Collect();
            GC.WaitForPendingFinalizers();
            tbkStatus.Text = "وضعیت : در حال بازیابی ...";
            Utils.UpdateUI();
            // Both pickers hold Shamsi text; CheckedDate compares against these Gregorian values.
            FDate = PersianDate.ShamsiToMilady(dpkBDate.DateString, '/');
            EDate = PersianDate.ShamsiToMilady(dpkEDate.DateString, '/');
            SetColumns();
            // A second load in the same window pairs only the punches of the file it reads.
            IODataLst.Clear();

            DataTable dt = new DataTable();
            string[] Lines;
            try
            {
                Lines = File.ReadAllLines(tbxAddress.Text);
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Arrow;
                tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد!";
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات با موفقیت انجام نشد!");
                return;
            }
            prgLoad.Maximum = Lines.Length;

            int curLine = 0;
            // If the first line cannot be parsed it is taken as a header and skipped. If it
            // parses, it is parsed again in the loop as ordinary data. An empty file also throws
            // here, since Lines[0] does not exist, so the loop does nothing and pairing runs on an
            // empty list.
            try
            {
                SetData(Lines[0]);
            }
            catch (Exception)
            {
                curLine = 1;
            }

            try
            {
                for (int i = curLine; i < Lines.Length; i++)
                {
                    // i + 1 so the bar reaches Maximum on the last line.
                    prgLoad.Dispatcher.Invoke(() => prgLoad.Value = i + 1, DispatcherPriority.Background);
                    // Lines starting with N are skipped for every device type. An empty line makes
                    // Substring throw, and the catch below then reports the whole file as the
                    // wrong type.
                    if (Lines[i].Substring(0, 1) == "N") continue;
                    DataRow r = SetData(Lines[i]);
                    if (r == null) return;
                    // Rows already in IODataLst are not paired or stored when the load stops here.
                    if (CheckedDate(r, strcard) == false)
                    {
                        return;
                    }
                }

            }
            catch (Exception _ex)
            {
                this.Cursor = Cursors.Arrow;
                tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد!";
                ErrorHandler.ErrorHandleCustomMessage(_ex, "نوع فایل انتخابی نادرست است.\n لطفا نوع فایل انتخاب شده را بررسی نمایید.");
                return;
            }

            tbkStatus.Text = "وضعیت : در حال مقایسه ...";
            Utils.UpdateUI();

            prgRegi.Maximum = 4;
            // Stored records for the range are deleted once the new ones are built, so an import
            // that yields nothing still leaves the range empty; a failed pairing keeps them.
            List<IOInfo_Tbl> ioInfos = RegisterAttendanceToIOInfoTbl(IODataLst, dpkBDate.DateString, dpkEDate.DateString);
            // A null result means pairing threw and was already reported.
            if (ioInfos != null)
                IOInfo_Tbl.DeleteByDateRange(dpkBDate.DateString, dpkEDate.DateString);
            if (ioInfos != null && ioInfos.Count > 0)
            {
                tbkStatus.Text = "وضعیت : در حال ثبت اطلاعات ...";
                prgRegi.Value = 1;
                Utils.UpdateUI();
                // A bulk insert that returns false is retried one record at a time.
                if (!IOInfo_Tbl.Insert(Utils.ToDataTable<IOInfo_Tbl>(ioInfos)))
                {
                    foreach (var ioOne in ioInfos)
                    {
                        IOInfo_Tbl.Insert(ioOne);
                    }
                }
                prgRegi.Value = 3;
                Utils.UpdateUI();
                // Runs after both insert paths, so repeated rows are removed from the table
                // whichever path was used.
                IOInfo_Tbl.DeleteRepeatedRows();
                prgRegi.Value = 4;
                tbkStatus.Text = "وضعیت : اطلاعات ثبت شد";
                Utils.UpdateUI();

                new PersianMessageBox().Show("عملیات با موفقیت انجام شد.", "پیام", PMBButtons.OK, PMBIcons.Notification);
                dgrIOInfo.ItemsSource = null;
                dgrIOInfo.ItemsSource = ioInfos;
            }
            else if (ioInfos != null)
            {
                tbkStatus.Text = "وضعیت : هیچ ورود و خروجی در این بازه یافت نشد!";
                new PersianMessageBox().Show("هیچ ورود و خروجی در این بازه یافت نشد!", "خطا", PMBButtons.OK, PMBIcons.Error);
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Fills a new row from one line by the layout of DeviceType, using fixed field indexes and
        /// character offsets. A malformed line throws, and the caller catches it. Cases that break
        /// early, and unlisted types, return the row with no ADate, so CheckedDate treats it as out
        /// of range.
        /// </summary>
        private DataRow SetData(string line)
        {
            DataRow newrow = dtCol.NewRow();
            switch (DeviceType)
            {
                case 1:
                    // Fields are card, yyMMdd date and time. For example 125,990315,0830 gives
                    // card 125, date 1399/03/15 and time 08:30. A time already written as "HH :
                    // mm" is kept as it is.
                    string[] dd = line.Split(',');
                    newrow["CardNo"] = dd[0];
                    newrow["ATime"] = (dd[2].Contains(" : ") ? dd[2] : String.Format("{0}:{1}", dd[2].Substring(0, 2), dd[2].Substring(2, 2)));
                    newrow["ADate"] = String.Format("13{0}/{1}/{2}", dd[1].Substring(0, 2),
                        (dd[1].Substring(2, 2).ToString().Length == 1) ? "0" + dd[1].Substring(2, 2).ToString() : dd[1].Substring(2, 2),
                        (dd[1].Substring(4, 2).ToString().Length == 1) ? "0" + dd[1].Substring(4, 2).ToString() : dd[1].Substring(4, 2));
                    newrow["Type"] = "0";
                    break;
                case 2:
                    string[] baram = line.Split(',');
                    newrow["CardNo"] = baram[0];
                    newrow["ATime"] = baram[2];
                    newrow["ADate"] = baram[1];
                    newrow["Type"] = baram[4];
                    newrow["cardkhanno"] = baram[5];
                    break;
                case 3:
                    // The whole line is read from field 0 by position: yyMMdd at 0, an 8-digit
                    // card at 7 and HHmm at 16. For example 990315 00000125 0830 gives card 125,
                    // 1399/03/15 and 08:30.
                    string[] FaraSan = line.Split(',');
                    newrow["CardNo"] = Convert.ToInt32(FaraSan[0].Substring(7, 8)).ToString();
                    newrow["ATime"] = String.Format("{0}:{1}", FaraSan[0].Substring(16, 2), FaraSan[0].Substring(18, 2));
                    newrow["ADate"] = String.Format("13{0}/{1}/{2}", FaraSan[0].Substring(0, 2), FaraSan[0].Substring(2, 2), FaraSan[0].Substring(4, 2));
                    newrow["Type"] = "0";
                    break;
                case 4:
                    // Tab Seperator
                    string[] vismantimax = line.Trim().Split('\t');
                    newrow["CardNo"] = Convert.ToInt32(vismantimax[0]).ToString();
                    newrow["ATime"] = (vismantimax[1].Length >= 16 ? vismantimax[1].Substring(11, 5) : vismantimax[2]);
                    newrow["Type"] = vismantimax[3];
                    newrow["ADate"] = vismantimax[1].Substring(0, 10).Replace("-", "/");
                    break;
                case 5:
                    // After the split on X, the card follows the first six characters of part 0.
                    // Part 1 holds HHmm, then month, then day, then a two-digit year at 9. For
                    // example 08300315099 gives 08:30 and 1399/03/15.
                    string[] WoldPart = line.Split('X');
                    newrow["CardNo"] = Convert.ToInt32(WoldPart[0].Substring(6)).ToString();
                    newrow["ATime"] = String.Format("{0}:{1}", WoldPart[1].Substring(0, 2), WoldPart[1].Substring(2, 2));
                    newrow["ADate"] = String.Format("13{0}/{1}/{2}", WoldPart[1].Substring(9, 2), WoldPart[1].Substring(4, 2), WoldPart[1].Substring(6, 2));
                    newrow["Type"] = "0";
                    break;
                case 6:
                    // Quotes are removed before the split; the date in field 2 is taken as
                    // written.
                    string[] Pod = line.Replace("\"", string.Empty).Split(',');
                    newrow["CardNo"] = Convert.ToInt32(Pod[0].Substring(6)).ToString();
                    newrow["ATime"] = Pod[1].Substring(0, 5);
                    newrow["ADate"] = Pod[2];
                    newrow["Type"] = "0";
                    break;
                case 7:
                    if (line.Substring(0, 1) == "N") break;
                    string[] Allidc = line.Split(',');
                    newrow["CardNo"] = int.Parse(Allidc[0].Replace("\"", ""));
                    // An 8-digit date is read as yyyyMMdd and a shorter one as yyMMdd with 13
                    // prefixed; the field's quotes count toward this length.
                    if (Allidc[2].Length >= 8)
                        newrow["ADate"] = String.Format("{0}/{1}/{2}", Allidc[2].Replace("\"", "").Substring(0, 4), Allidc[2].Replace("\"", "").Substring(4, 2), Allidc[2].Replace("\"", "").Substring(6, 2));
                    else
                        newrow["ADate"] = String.Format("13{0}/{1}/{2}", Allidc[2].Replace("\"", "").Substring(0, 2), Allidc[2].Replace("\"", "").Substring(2, 2), Allidc[2].Replace("\"", "").Substring(4, 2));
                    newrow["ATime"] = (Allidc[1].Replace("\"", "").Substring(0, 2) + " : " + Allidc[1].Replace("\"", "").Substring(2, 2));
                    newrow["Type"] = "0";
                    break;
                case 8:
                    if (line.Substring(0, 1) == "N") break;
                    // All whitespace is removed and the rest is read by position: the card at 7,
                    // then date, type and time counted from the end of the line. The DateTime put
                    // in ADate is stored as culture text, which CheckedDate splits back to its
                    // date.
                    string Allidc2 = (System.Text.RegularExpressions.Regex.Replace(line, "[ \n\r\t]", ""));
                    newrow["CardNo"] = Convert.ToInt64(Allidc2.Substring(7, 9)).ToString();
                    newrow["ADate"] = DateTime.Parse(Allidc2.Substring(Allidc2.Length - 18, 10));
                    newrow["ATime"] = Allidc2.Substring(Allidc2.Length - 8, 5);
                    newrow["Type"] = Convert.ToInt32(Allidc2.Substring(Allidc2.Length - 21, 3));
                    break;
                case 10:
                    string[] vismanfd = line.Trim().Split('\t');
                    // A header line whose first field is Personel leaves the row empty.
                    if (vismanfd[0] == "Personel") break;
                    newrow["CardNo"] = Convert.ToInt32(vismanfd[0]).ToString();
                    newrow["ATime"] = vismanfd[3].Substring(0, 5);
                    newrow["Type"] = vismanfd[1];
                    newrow["ADate"] = (vismanfd[2]).ToString();
                    break;
                case 11:
                    string[] vismanfp = line.Trim().Split('\t');

                    newrow["CardNo"] = Convert.ToInt32(vismanfp[2]).ToString();
                    newrow["ATime"] = (vismanfp[8].Length >= 16) ? vismanfp[8].Trim().Substring(11, 6).Trim() : vismanfp[8];
                    // A year over 2000 is parsed as a Gregorian DateTime; otherwise the dashed
                    // date is kept with slashes, to be read as Shamsi.
                    if (int.Parse(vismanfp[8].Substring(0, 4).ToString()) > 2000)
                        newrow["ADate"] = DateTime.Parse(vismanfp[8].Substring(0, 10));
                    else
                        newrow["ADate"] = (vismanfp[8].Substring(0, 10).Replace("-", "/")).ToString();
                    break;
                case 12:
                    // Separator = ;
                    string[] vismanfdSolvelia = line.Trim().Split(';');
                    // A header line mentioning Personel ID leaves the row empty.
                    if (vismanfdSolvelia[0].Contains("Personel ID")) break;
                    newrow["CardNo"] = Convert.ToInt32(vismanfdSolvelia[0]).ToString();
                    newrow["ATime"] = vismanfdSolvelia[3].Replace("\"", "").Substring(0, 5);
                    newrow["Type"] = vismanfdSolvelia[1];
                    newrow["ADate"] = (vismanfdSolvelia[2]).Replace("\"", "").ToString();
                    break;
                case 13:
                    // Separator = \t

                    string[] vismanfpSolvelia = line.Trim().Split('\t');
                    if (vismanfpSolvelia[0].Contains("Personel ID")) break;
                    newrow["CardNo"] = Convert.ToInt32(vismanfpSolvelia[2]).ToString();
                    newrow["ATime"] = vismanfpSolvelia[9].Trim().Replace("\"", "").Substring(11, 5);
                    // Two specific labels in field 6 map to types 3 and 2; any other value gives
                    // 0.
                    newrow["Type"] = ((vismanfpSolvelia[6].Trim() == "ماموریت") ? "3" : ((vismanfpSolvelia[6] == "مرخصی") ? "2" : "0"));
                    newrow["ADate"] = DateTime.Parse((vismanfpSolvelia[9].Substring(0, 10).Trim()));
                    break;
                case 14:
                    string[] aram_1 = line.Trim().Split('\t');
                    newrow["CardNo"] = Convert.ToInt32(aram_1[2]).ToString();
                    newrow["ATime"] = (aram_1[6].Length >= 16) ? aram_1[6].Trim().Substring(11, 5).Trim() : aram_1[6];
                    // Same year rule as case 11, read from field 6.
                    if (int.Parse(aram_1[6].Substring(0, 4).ToString()) > 2000)
                        newrow["ADate"] = DateTime.Parse(aram_1[6].Substring(0, 10));
                    else
                        newrow["ADate"] = (aram_1[6].Substring(0, 10).Replace("-", "/")).ToString();
                    break;
                case 15:
                    string aram_2 = line.Trim();
                    // Fixed positions: card at 7 (four digits), month at 11, day at 13, hour at
                    // 15, minute at 17. For example 0000000012503150830 gives card 125, 1398/03/15
                    // and 08:30.
                    newrow["CardNo"] = Convert.ToInt32(aram_2.Substring(7, 4)).ToString();
                    newrow["ATime"] = (aram_2.Length >= 16) ? aram_2.Trim().Substring(15, 2) + ":" + aram_2.Trim().Substring(17, 2) : aram_2;
                    // The year is fixed and the Shamsi date is stored as built; only month and day
                    // come from the line.
                    newrow["ADate"] = "1398/" + aram_2.Trim().Substring(11, 2) + "/" + aram_2.Trim().Substring(13, 2);
                    break;
                case 16:
                    string[] tij = line.Split(',');
                    // Only the tab split is used; field 9 splits on spaces into a date at 0 and a
                    // time at 2.
                    tij = line.Split('\t');
                    string[] tija = tij[9].Split(' ');
                    newrow["CardNo"] = int.Parse(tij[2]);
                    newrow["ATime"] = tija[2].Substring(0, 5);
                    newrow["ADate"] = (tija[0]).Replace('-', '/');
                    newrow["Type"] = 0;
                    newrow["cardkhanno"] = 0;
                    break;
                case 17:
                    string[] tij2 = line.Split(',');
                    tij2 = line.Split('\t');
                    newrow["CardNo"] = int.Parse(tij2[2]);
                    newrow["Type"] = 0;
                    newrow["cardkhanno"] = 0;
                    // With more than ten fields the date and time come from field 9 and the date's
                    // dashes become slashes; otherwise they come from field 6 and the date is
                    // taken as written.
                    if (tij2.Length > 9)
                    {
                        string[] tija2 = tij2[9].Split(' ');
                        newrow["ATime"] = tija2[1].Substring(0, 5);
                        newrow["ADate"] = (tija2[0]).Replace('-', '/');
                    }
                    else
                    {
                        string[] tija2 = tij2[6].Split(' ');
                        newrow["ATime"] = tija2[1].Substring(0, 5);
                        newrow["ADate"] = (tija2[0]);
                    }
                    break;
                case 18:
                    string[] hesabaab = line.Split(',');
                    hesabaab = line.Split(',');
                    newrow["CardNo"] = int.Parse(hesabaab[0].Replace("\"", ""));
                    // The time starts at character 1 of field 1, past its first character.
                    newrow["ATime"] = hesabaab[1].Substring(1, 5);
                    newrow["ADate"] = (hesabaab[2]).Replace("\"", "");
                    newrow["Type"] = 0;
                    newrow["cardkhanno"] = 0;
                    break;
                case 20:
                    string[] tor = line.Split(',');
                    // Only the tab split is used; field 6 splits on spaces into a date at 0 and a
                    // time at 2, and field 5 is the type.
                    tor = line.Split('\t');
                    string[] tor2 = tor[6].Split(' ');
                    newrow["CardNo"] = int.Parse(tor[2]);
                    newrow["ATime"] = tor2[2].Substring(0, 5);
                    newrow["ADate"] = (tor2[0]);
                    newrow["Type"] = tor[5];
                    newrow["cardkhanno"] = 0;
                    break;
                default:
                    break;
            }
            return newrow;
        }

        /// <summary>
        /// Checks the same range rules as the load button.
        /// </summary>
        private void BtnReg_Click(object sender, RoutedEventArgs e)
        {
            #region Validation

            if (string.IsNullOrEmpty(dpkBDate.DateString) || string.IsNullOrEmpty(dpkEDate.DateString))
            {
                new PersianMessageBox().Show("لطفا بازه زمانی مورد نظر را انتخاب نمایید.", "یادآوری", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            if (dpkEDate.Date < dpkBDate.Date)
            {
                new PersianMessageBox().Show("تاریخ پایان نباید کمتر از تاریخ شروع باشد.", "خطا", PMBButtons.OK, PMBIcons.Information);
                return;
            }

            #endregion

            this.Cursor = Cursors.Wait;



            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Fills the end date with the last day of the start month only when no end date is set
        /// yet; for example start 1402/07/05 gives 1402/07/30, zero-padded as the date picker writes it.
        /// </summary>
        private void DpkBDate_SelectedDateChange(object sender, SelectionChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(dpkEDate.DateString))
            {
                // The start date's Shamsi year and month give the month length used as the last
                // day.
                int y = PersianDate.GetYear(dpkBDate.Date);
                int m = PersianDate.GetMonth(dpkBDate.Date);
                int d = PersianDate.GetLastDayOfMonth(y, m);

                dpkEDate.DateString = y.ToString() + "/" + m.ToString().PadLeft(2, '0') + "/" + d.ToString().PadLeft(2, '0');
            }
        }

        /// <summary>
        /// Pairs each person's punches in file order. Two consecutive punches on the same date make
        /// one record, and the index skips past the second; a punch with no same-day partner gets
        /// an empty EndTime. For example 08:00, 12:00, 13:00 and then 08:05 the next day give
        /// 08:00–12:00, 13:00–open and 08:05–open. Punches whose card matches no person are left
        /// out.
        /// </summary>
        private List<IOInfo_Tbl> RegisterAttendanceToIOInfoTbl(List<Attendance_Tbl> lst, string bdate, string edate)
        {
            bool existError = false;
            List<IOInfo_Tbl> finalVal = new List<IOInfo_Tbl>();
            try
            {
                foreach (Personnel_Tbl person in PersonnelList)
                {
                    // Matching is by CardNo equal to PersonnelCode; Where keeps file order, and
                    // that order decides the pairs.
                    List<Attendance_Tbl> infAll = lst.Where(r => r.CardNo == person.PersonnelCode).ToList();
                    if (infAll.Count > 0)
                    {
                        for (int i = 0; i < infAll.Count; i++)
                        {
                            int q = i + 1;

                            if (q < infAll.Count)
                            {
                                // Check Date
                                if (infAll[i].Date == infAll[q].Date)
                                {
                                    finalVal.Add(new IOInfo_Tbl { PersonnelID = person.ID, IODate = infAll[i].ADate, BeginTime = infAll[i].ATime, EndTime = infAll[q].ATime });
                                    i++;
                                }
                                else
                                    finalVal.Add(new IOInfo_Tbl { PersonnelID = person.ID, IODate = infAll[i].ADate, BeginTime = infAll[i].ATime, EndTime = "" });
                            }
                            else
                            {
                                finalVal.Add(new IOInfo_Tbl { PersonnelID = person.ID, IODate = infAll[i].ADate, BeginTime = infAll[i].ATime, EndTime = "" });
                            }
                        }
                    }
                    else
                    {
                        // Any person without a punch in the list sets the warning shown after the
                        // loop.
                        existError = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception discards every pair built so far and is reported here; the caller
                // then keeps the stored records.
                tbkStatus.Text = "وضعیت : اطلاعات ثبت نشد!";
                ErrorHandler.ErrorHandleCustomMessage(ex, "عملیات با موفقیت انجام نشد!");
                finalVal = null;
            }

            if (existError)
            {
                new PersianMessageBox().Show("برخی از افراد اطلاعات آنها ثبت نشد. لطفا از صحت شناسه کاربری آنها اطمینان حاصل کنید.", "اخطار", PMBButtons.OK, PMBIcons.Warning);
            }

            return finalVal;
        }

        /// <summary>
        /// Selecting index 1 raises CbxFileType_SelectionChanged, which sets DeviceType. Load is
        /// enabled even with an empty path, which BtnLoad_Click then rejects.
        /// </summary>
        private void BelroroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            dpkBDate.DateString = bd;
            dpkEDate.DateString = ed;
            cbxFileType.SelectedIndex = 1;
            tbxAddress.Text = filePath;
            btnLoad.IsEnabled = true;
        }

        private void CbxFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The Tag number is the case SetData switches on; SetColumns and CheckedDate test it
            // for 9.
            this.DeviceType = int.Parse((this.cbxFileType.SelectedItem as ComboBoxItem).Tag.ToString());
        }
    }
}

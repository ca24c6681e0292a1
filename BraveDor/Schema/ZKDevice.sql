-- The program's data file (ZKDevice.dll, an Access database): one table per Model class.
-- Access SQL, one statement per ';'. Dates are zero-padded yyyy/MM/dd text, times HH:mm text.

CREATE TABLE [Settings_Tbl] ([ID] COUNTER PRIMARY KEY, [DatabaseVersion] LONG, [AppVersion] TEXT(50), [AppColor] TEXT(20), [AppUsername] TEXT(50), [AppPassword] TEXT(50), [DatabaseBackupDate] TEXT(10), [OCT] LONG, [ExpairDate] TEXT(10), [TitleBarColor] TEXT(20), [RegisterZK] YESNO);

INSERT INTO [Settings_Tbl] ([ID], [DatabaseVersion], [AppVersion], [AppColor], [AppUsername], [AppPassword], [OCT], [RegisterZK]) VALUES (1, 1, '3.0.0.0', '#FFFF7C10', 'admin', '1', 0, False);

CREATE TABLE [Personnel_Tbl] ([ID] COUNTER PRIMARY KEY, [PersonnelCode] LONG, [Name] TEXT(50), [Family] TEXT(50), [Gender] TEXT(1), [FatherName] TEXT(50), [NationalCode] TEXT(10), [Birthday] TEXT(10), [MilitaryState] TEXT(1), [Education] TEXT(50), [MarriageState] TEXT(1), [MarriageDate] TEXT(10), [WorkingConditions] YESNO, [WorkCalendarID] LONG);

CREATE TABLE [WorkCalendar_Tbl] ([ID] COUNTER PRIMARY KEY, [CName] TEXT(50));

CREATE TABLE [WorkCalendarDetail_Tbl] ([ID] COUNTER PRIMARY KEY, [WorkCalendarID] LONG, [ShiftTypeID] LONG, [DayNo] LONG);

CREATE TABLE [ShiftType_Tbl] ([ID] COUNTER PRIMARY KEY, [SName] TEXT(50), [FirstEnter] TEXT(5), [FirstExit] TEXT(5), [SecondEnter] TEXT(5), [SecondExit] TEXT(5), [BeforOvertimeBeginTime] TEXT(5), [AfterOvertimeEndTime] TEXT(5), [RestTime] LONG, [IsRestTime] YESNO, [IsHoliday] YESNO);

CREATE TABLE [Calendar_Tbl] ([ID] COUNTER PRIMARY KEY, [DYear] LONG, [DMonth] LONG, [DDay] LONG);

CREATE TABLE [Permission_Tbl] ([ID] COUNTER PRIMARY KEY, [PersonnelID] LONG, [Type] LONG, [LMType] LONG, [BeginDate] TEXT(10), [EndDate] TEXT(10), [BeginTime] TEXT(5), [EndTime] TEXT(5));

CREATE TABLE [IOInfo_Tbl] ([ID] COUNTER PRIMARY KEY, [PersonnelID] LONG, [IODate] TEXT(10), [BeginTime] TEXT(5), [EndTime] TEXT(5), [Aversion] YESNO);

CREATE TABLE [DailyWork_Tbl] ([ID] COUNTER PRIMARY KEY, [PersonnelID] LONG, [WorkDate] TEXT(10), [FirstEnter] TEXT(5), [LastExit] TEXT(5), [IOText] MEMO, [Presence] LONG, [AllPresence] LONG, [Delay] LONG, [Hurry] LONG, [OvertimeAllow] LONG, [OvertimeNotAllow] LONG, [OvertimeHoliday] LONG, [NotAllowExit] LONG, [Mission] LONG, [Leave] LONG, [Status] LONG);

CREATE TABLE [MonthlyWork_Tbl] ([ID] COUNTER PRIMARY KEY, [PersonnelID] LONG, [FirstDate] TEXT(10), [LastDate] TEXT(10), [Presence] LONG, [AllPresence] LONG, [Delay] LONG, [Hurry] LONG, [OvertimeAllow] LONG, [OvertimeNotAllow] LONG, [OvertimeHoliday] LONG, [NotAllowExit] LONG, [Mission] LONG, [Leave] LONG);

CREATE TABLE [Device_Tbl] ([ID] COUNTER PRIMARY KEY, [DType] LONG, [DName] TEXT(50), [DNumber] LONG, [IP] TEXT(50), [Port] LONG, [Pass] TEXT(50));

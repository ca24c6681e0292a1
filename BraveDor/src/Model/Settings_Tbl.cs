/*
 * Maps the single settings row, reading and updating it through AccessDB, and exposes the stored
 * colour text as a WPF brush.
 */
using System.Linq;
using BelroroUtils;
using System.Windows.Media;

namespace BraveDor.Model
{
    public class Settings_Tbl
    {
        public int ID { get; set; }
        public int DatabaseVersion { get; set; }
        public string AppVersion { get; set; }
        public string AppColor { get; set; }
        public SolidColorBrush AppColorBrush
        {
            get
            {
                // Parses AppColor into a new brush on every read, so text ColorConverter cannot
                // read throws here; the setter stores the brush's ToString form, a #AARRGGBB
                // string that parses back to the same colour.
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(AppColor));
            }
            set
            {
                AppColor = value.ToString();
            }
        }
        public string AppUsername { get; set; }
        public string AppPassword { get; set; }
        public string DatabaseBackupDate { get; set; }
        public int OCT { get; set; }
        public string ExpairDate { get; set; }
        public string TitleBarColor { get; set; }
        public bool RegisterZK { get; set; }

        public static Settings_Tbl Select()
        {
            // Only the row with ID 1 is read; FirstOrDefault gives null when it is missing.
            return AccessDB.ExecuteCommand<Settings_Tbl>("SELECT * from Settings_Tbl WHERE ID=1").FirstOrDefault();
        }

        public static bool Update(Settings_Tbl obj)
        {
            return AccessDB.UpdateCommand(obj);
        }
    }
}
